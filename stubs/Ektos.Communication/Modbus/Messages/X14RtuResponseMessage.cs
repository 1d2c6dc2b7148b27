// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): response to
// Modbus function 0x14, Read File Record.
namespace Ektos.Communication.Modbus.Messages
{
  /// <summary>
  /// One sub-response per sub-request, in the order of the request.
  /// </summary>
  public class X14RtuResponseMessage : RtuMessage
  {
    internal X14RtuResponseMessage(X14RtuSubResponse[] subResponses)
    {
      SubResponses = subResponses;
    }

    public X14RtuSubResponse[] SubResponses { get; }
  }
}
