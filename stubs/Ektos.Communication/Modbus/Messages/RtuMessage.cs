// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the common base
// of the Modbus RTU messages and the framing they share.
namespace Ektos.Communication.Modbus.Messages
{
  using System.Collections.Generic;
  using Ektos.Communication.Modbus.DataTypes;

  /// <summary>
  /// An RTU frame is: slave address, function code, data, CRC-16 (low byte first). Register
  /// values and addresses in the data are big-endian (high byte first).
  /// </summary>
  public abstract class RtuMessage
  {
    internal RtuMessage()
    {
    }

    internal static void AddWord(List<byte> pdu, Word word)
    {
      pdu.Add((byte)(word.Value >> 8));
      pdu.Add((byte)word.Value);
    }

    internal static Word ReadWord(byte[] data, int index)
    {
      return new Word((ushort)((data[index] << 8) | data[index + 1]));
    }

    /// <summary>
    /// Puts the slave address before the function code and data, and the CRC after them.
    /// </summary>
    internal static byte[] BuildFrame(byte slaveAddress, List<byte> pdu)
    {
      var frame = new byte[pdu.Count + 3];
      frame[0] = slaveAddress;
      pdu.CopyTo(frame, 1);
      var crc = Crc16.Compute(frame, frame.Length - 2);
      frame[frame.Length - 2] = (byte)crc;
      frame[frame.Length - 1] = (byte)(crc >> 8);
      return frame;
    }
  }
}
