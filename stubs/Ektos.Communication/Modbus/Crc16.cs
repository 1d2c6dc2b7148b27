// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the CRC of
// Modbus RTU frames.
namespace Ektos.Communication.Modbus
{
  /// <summary>
  /// CRC-16/Modbus: polynomial 0xA001 (reflected 0x8005), start value 0xFFFF. In a frame it is
  /// sent low byte first.
  /// </summary>
  internal static class Crc16
  {
    public static ushort Compute(byte[] data, int count)
    {
      ushort crc = 0xFFFF;
      for (var i = 0; i < count; i++)
      {
        crc ^= data[i];
        for (var bit = 0; bit < 8; bit++)
        {
          crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
      }
      return crc;
    }
  }
}
