// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the transport
// contract the configurator's communicator and log readers talk through.
namespace Ektos.Communication.Core
{
  /// <summary>
  /// One synchronous request/reply exchange with a device. Send opens the line itself when it
  /// is not open yet, so Connect is needed only by callers that want it open beforehand.
  /// </summary>
  public interface ITransport
  {
    bool IsConnected { get; }

    void Connect();

    /// <summary>
    /// Sends one whole frame and returns the whole reply frame. The serial transport throws
    /// TimeoutException when no reply comes in time.
    /// </summary>
    byte[] Send(byte[] request);
  }
}
