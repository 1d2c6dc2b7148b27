// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): request of
// Modbus function 0x03, Read Holding Registers.
namespace Ektos.Communication.Modbus.Messages
{
  using System.Collections.Generic;
  using Ektos.Communication.Modbus.DataTypes;

  public class X03RtuRequestMessage : RtuMessage
  {
    private readonly byte _slaveAddress;
    private readonly Word _startingAddress;
    private readonly Word _quantityOfRegisters;

    public X03RtuRequestMessage(byte slaveAddress, Word startingAddress, Word quantityOfRegisters)
    {
      _slaveAddress = slaveAddress;
      _startingAddress = startingAddress;
      _quantityOfRegisters = quantityOfRegisters;
    }

    public byte[] ToBytes()
    {
      var pdu = new List<byte> { 0x03 };
      AddWord(pdu, _startingAddress);
      AddWord(pdu, _quantityOfRegisters);
      return BuildFrame(_slaveAddress, pdu);
    }
  }
}
