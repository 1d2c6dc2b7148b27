// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): parsing of the
// reply frames of Modbus functions 0x03, 0x10 and 0x14.
namespace Ektos.Communication.Modbus.Messages
{
  using System;
  using System.Collections.Generic;
  using Ektos.Communication.Core.Exceptions;
  using Ektos.Communication.Modbus.DataTypes;

  /// <summary>
  /// The TryParse methods never throw: a reply that is too short, fails its CRC, has another
  /// function code or data that do not fit the function gives IsException with a ModbusException
  /// of code 0; an exception reply (function code | 0x80) gives IsException with a
  /// ModbusException carrying the reply's exception code. The slave address is not checked.
  /// </summary>
  public static class MessageParser
  {
    private const byte ReferenceType = 6;

    /// <summary>
    /// Throws the ModbusException that TryParseToX03RtuResponse would report.
    /// </summary>
    public static X03RtuResponseMessage ParseToX03RtuResponse(byte[] frame)
    {
      var result = TryParseToX03RtuResponse(frame);
      if (result.IsException)
      {
        throw result.Exception;
      }
      return result.Message;
    }

    /// <summary>
    /// Data: byte count, then the registers.
    /// </summary>
    public static ParseResult<X03RtuResponseMessage> TryParseToX03RtuResponse(byte[] frame)
    {
      return Parse(frame, 0x03, data =>
                                {
                                  if (data.Length < 1 || data[0] != data.Length - 1 || data[0] % 2 != 0)
                                  {
                                    return null;
                                  }
                                  return new X03RtuResponseMessage(ReadWords(data, 1, data[0] / 2));
                                });
    }

    /// <summary>
    /// Data: starting address, quantity of registers.
    /// </summary>
    public static ParseResult<X10RtuResponseMessage> TryParseToX10RtuResponse(byte[] frame)
    {
      return Parse(frame, 0x10, data =>
                                {
                                  if (data.Length != 4)
                                  {
                                    return null;
                                  }
                                  return new X10RtuResponseMessage(RtuMessage.ReadWord(data, 0), RtuMessage.ReadWord(data, 2));
                                });
    }

    /// <summary>
    /// Data: response data length, then per sub-response: its length (1 + 2 per register),
    /// reference type 6, the registers.
    /// </summary>
    public static ParseResult<X14RtuResponseMessage> TryParseToX14RtuResponse(byte[] frame)
    {
      return Parse(frame, 0x14, data =>
                                {
                                  if (data.Length < 1 || data[0] != data.Length - 1)
                                  {
                                    return null;
                                  }
                                  var subResponses = new List<X14RtuSubResponse>();
                                  var index = 1;
                                  while (index < data.Length)
                                  {
                                    var length = data[index];
                                    if (length % 2 != 1 || index + 1 + length > data.Length || data[index + 1] != ReferenceType)
                                    {
                                      return null;
                                    }
                                    subResponses.Add(new X14RtuSubResponse(ReadWords(data, index + 2, length / 2)));
                                    index += 1 + length;
                                  }
                                  return new X14RtuResponseMessage(subResponses.ToArray());
                                });
    }

    /// <summary>
    /// Checks length, CRC and function code, then hands the data between the function code and
    /// the CRC to parseData, which returns null when they do not fit.
    /// </summary>
    private static ParseResult<T> Parse<T>(byte[] frame, byte functionCode, Func<byte[], T> parseData)
      where T : RtuMessage
    {
      if (frame == null || frame.Length < 5)
      {
        return Failed<T>("The reply is too short for a Modbus RTU frame.");
      }
      var crc = Crc16.Compute(frame, frame.Length - 2);
      if (frame[frame.Length - 2] != (byte)crc || frame[frame.Length - 1] != (byte)(crc >> 8))
      {
        return Failed<T>("The reply fails its CRC check.");
      }
      if (frame[1] == (functionCode | 0x80) && frame.Length == 5)
      {
        return new ParseResult<T>(null,
                                  new ModbusException(
                                    $"The device answered function 0x{functionCode:X2} with exception code {frame[2]}.",
                                    frame[2]));
      }
      if (frame[1] != functionCode)
      {
        return Failed<T>($"The reply is not a reply to function 0x{functionCode:X2} (function byte 0x{frame[1]:X2}).");
      }

      var data = new byte[frame.Length - 4];
      Array.Copy(frame, 2, data, 0, data.Length);
      var message = parseData(data);
      if (message == null)
      {
        return Failed<T>($"The reply's data do not fit function 0x{functionCode:X2}.");
      }
      return new ParseResult<T>(message, null);
    }

    private static ParseResult<T> Failed<T>(string reason)
      where T : RtuMessage
    {
      return new ParseResult<T>(null, new ModbusException(reason));
    }

    private static Word[] ReadWords(byte[] data, int index, int count)
    {
      var words = new Word[count];
      for (var i = 0; i < count; i++)
      {
        words[i] = RtuMessage.ReadWord(data, index + i * 2);
      }
      return words;
    }
  }
}
