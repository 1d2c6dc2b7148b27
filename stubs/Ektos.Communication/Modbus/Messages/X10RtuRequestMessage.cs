// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): request of
// Modbus function 0x10, Write Multiple Registers.
namespace Ektos.Communication.Modbus.Messages
{
  using System.Collections.Generic;
  using Ektos.Communication.Modbus.DataTypes;

  public class X10RtuRequestMessage : RtuMessage
  {
    private readonly byte _slaveAddress;
    private readonly Word _startingAddress;
    private readonly Word _quantityOfRegisters;
    private readonly Word[] _registersData;

    /// <summary>
    /// registersData holds the values for the registers from startingAddress on, in address
    /// order; quantityOfRegisters is sent as given.
    /// </summary>
    public X10RtuRequestMessage(byte slaveAddress, Word startingAddress, Word quantityOfRegisters, Word[] registersData)
    {
      _slaveAddress = slaveAddress;
      _startingAddress = startingAddress;
      _quantityOfRegisters = quantityOfRegisters;
      _registersData = registersData;
    }

    public byte[] ToBytes()
    {
      var pdu = new List<byte> { 0x10 };
      AddWord(pdu, _startingAddress);
      AddWord(pdu, _quantityOfRegisters);
      pdu.Add((byte)(_registersData.Length * 2));
      foreach (var word in _registersData)
      {
        AddWord(pdu, word);
      }
      return BuildFrame(_slaveAddress, pdu);
    }
  }
}
