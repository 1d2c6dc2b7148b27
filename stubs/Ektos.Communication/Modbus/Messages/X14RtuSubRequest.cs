// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): one sub-request
// of Modbus function 0x14, Read File Record.
namespace Ektos.Communication.Modbus.Messages
{
  using Ektos.Communication.Modbus.DataTypes;

  /// <summary>
  /// Asks for recordLength registers from record recordNumber on, in file fileNumber (reference
  /// type 6, the only one Modbus defines).
  /// </summary>
  public class X14RtuSubRequest
  {
    public X14RtuSubRequest(Word fileNumber, Word recordNumber, Word recordLength)
    {
      FileNumber = fileNumber;
      RecordNumber = recordNumber;
      RecordLength = recordLength;
    }

    internal Word FileNumber { get; }

    internal Word RecordNumber { get; }

    internal Word RecordLength { get; }
  }
}
