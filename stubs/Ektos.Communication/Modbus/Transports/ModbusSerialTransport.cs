// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): Modbus RTU
// over a serial port.
namespace Ektos.Communication.Modbus.Transports
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using Ektos.Communication.Core;
  using Ektos.Communication.Serial;

  /// <summary>
  /// Owns the port it is given: opens it on Connect or on the first Send, and closes it on
  /// Dispose. Send writes the request frame as it is and returns the reply frame as it came,
  /// without checking it (the message parsers do that).
  /// </summary>
  public class ModbusSerialTransport : ITransport, IDisposable
  {
    /// <summary>
    /// Silence that ends a reply frame. Modbus asks for 3.5 character times (1.75 ms above
    /// 19200 baud); this is longer, so that a reply a USB serial adapter delivers in pieces is
    /// still read whole.
    /// </summary>
    private const int SilenceGapMs = 20;

    private readonly SerialPortWrapper _port;

    public ModbusSerialTransport(SerialPortWrapper port)
    {
      _port = port;
    }

    public bool IsConnected => _port.IsOpen;

    public void Connect()
    {
      if (!_port.IsOpen)
      {
        _port.Open();
      }
    }

    /// <summary>
    /// Throws TimeoutException when no reply starts within the port's ReadTimeout.
    /// </summary>
    public byte[] Send(byte[] request)
    {
      Connect();
      // Drops whatever is left of an earlier, late reply.
      _port.DiscardInBuffer();
      _port.Write(request);

      var reply = new List<byte>();
      var buffer = new byte[256];
      // The first read waits up to ReadTimeout; afterwards only bytes already there are read,
      // until a whole gap passes with nothing new.
      var count = _port.Read(buffer, 0, buffer.Length);
      while (count > 0)
      {
        reply.AddRange(new ArraySegment<byte>(buffer, 0, count));
        Thread.Sleep(SilenceGapMs);
        var waiting = _port.BytesToRead;
        count = waiting == 0 ? 0 : _port.Read(buffer, 0, Math.Min(waiting, buffer.Length));
      }
      return reply.ToArray();
    }

    public void Dispose()
    {
      _port.Close();
    }
  }
}
