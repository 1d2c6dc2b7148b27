// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): response to
// Modbus function 0x10, Write Multiple Registers.
namespace Ektos.Communication.Modbus.Messages
{
  using Ektos.Communication.Modbus.DataTypes;

  /// <summary>
  /// The device echoes the starting address and the count of the registers it wrote.
  /// </summary>
  public class X10RtuResponseMessage : RtuMessage
  {
    internal X10RtuResponseMessage(Word startingAddress, Word quantityOfRegisters)
    {
      StartingAddress = startingAddress;
      OuantityOfRegisters = quantityOfRegisters;
    }

    public Word StartingAddress { get; }

    public Word OuantityOfRegisters { get; }
  }
}
