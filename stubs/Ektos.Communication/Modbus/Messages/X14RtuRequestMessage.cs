// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): request of
// Modbus function 0x14, Read File Record.
namespace Ektos.Communication.Modbus.Messages
{
  using System.Collections.Generic;

  public class X14RtuRequestMessage : RtuMessage
  {
    private const byte ReferenceType = 6;

    private readonly byte _slaveAddress;
    private readonly X14RtuSubRequest[] _subRequests;

    public X14RtuRequestMessage(byte slaveAddress, X14RtuSubRequest[] subRequests)
    {
      _slaveAddress = slaveAddress;
      _subRequests = subRequests;
    }

    /// <summary>
    /// Function code, byte count (7 per sub-request), then per sub-request: reference type,
    /// file number, record number, record length.
    /// </summary>
    public byte[] ToBytes()
    {
      var pdu = new List<byte> { 0x14, (byte)(_subRequests.Length * 7) };
      foreach (var sub in _subRequests)
      {
        pdu.Add(ReferenceType);
        AddWord(pdu, sub.FileNumber);
        AddWord(pdu, sub.RecordNumber);
        AddWord(pdu, sub.RecordLength);
      }
      return BuildFrame(_slaveAddress, pdu);
    }
  }
}
