// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): one sub-response
// of Modbus function 0x14, Read File Record.
namespace Ektos.Communication.Modbus.Messages
{
  using Ektos.Communication.Modbus.DataTypes;

  public class X14RtuSubResponse
  {
    internal X14RtuSubResponse(Word[] registersData)
    {
      RegistersData = registersData;
    }

    /// <summary>
    /// The records read, in record order.
    /// </summary>
    public Word[] RegistersData { get; }
  }
}
