// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): response to
// Modbus function 0x03, Read Holding Registers.
namespace Ektos.Communication.Modbus.Messages
{
  using Ektos.Communication.Modbus.DataTypes;

  public class X03RtuResponseMessage : RtuMessage
  {
    internal X03RtuResponseMessage(Word[] registersData)
    {
      RegistersData = registersData;
    }

    /// <summary>
    /// The registers read, in address order.
    /// </summary>
    public Word[] RegistersData { get; }
  }
}
