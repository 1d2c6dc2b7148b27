// Stands in for the unit's controller board (the device itself, not a library): a Modbus RTU
// slave that answers request frames from an in-memory register map and in-memory log files,
// for the tests of the configurator's communicator (demo runs use DemoBoradCommunicator).
namespace ControllerBoard
{
  using System;
  using System.Collections.Generic;
  using Ektos.Communication.Core;

  /// <summary>
  /// Answers functions 0x03 (read holding registers), 0x10 (write multiple registers) and 0x14
  /// (read file record, reference type 6). The board holds only the registers set through the
  /// indexer and the files loaded with LoadFile; a read or write that touches anything else gets
  /// the exception reply "illegal data address" (2), another function "illegal function" (1), a
  /// malformed request "illegal data value" (3). A frame with a bad CRC or for another slave
  /// address gets no answer, like a real slave: Send returns an empty array, which the parsers
  /// report as IsException (a serial transport would throw a timeout instead, which
  /// LogReader resends up to five times).
  /// Registers are plain 16-bit values; what a register means is the caller's business.
  /// Send may run on the communicator's thread while a test sets registers, so both lock.
  /// </summary>
  public class BoardStandIn : ITransport
  {
    private const byte IllegalFunction = 1;
    private const byte IllegalDataAddress = 2;
    private const byte IllegalDataValue = 3;
    private const byte ReferenceType = 6;

    private readonly Dictionary<int, ushort> _registers = new Dictionary<int, ushort>();
    private readonly Dictionary<int, ushort[]> _files = new Dictionary<int, ushort[]>();
    private readonly object _sync = new object();

    public BoardStandIn(byte slaveAddress = 1)
    {
      SlaveAddress = slaveAddress;
    }

    public byte SlaveAddress { get; }

    /// <summary>
    /// The holding register at address. Setting it makes the board hold it; reading one the
    /// board does not hold throws KeyNotFoundException.
    /// </summary>
    public ushort this[int address]
    {
      get
      {
        lock (_sync)
        {
          return _registers[address];
        }
      }
      set
      {
        lock (_sync)
        {
          _registers[address] = value;
        }
      }
    }

    /// <summary>
    /// Gives the board the log file fileNumber (the number on the wire), one register per
    /// record: records[0] is record 0.
    /// </summary>
    public void LoadFile(int fileNumber, ushort[] records)
    {
      lock (_sync)
      {
        _files[fileNumber] = records;
      }
    }

    public bool IsConnected { get; private set; }

    public void Connect()
    {
      IsConnected = true;
    }

    public byte[] Send(byte[] request)
    {
      IsConnected = true;
      if (request.Length < 4 || !CrcMatches(request) || request[0] != SlaveAddress)
      {
        return new byte[0];
      }

      lock (_sync)
      {
        switch (request[1])
        {
          case 0x03:
            return ReadHoldingRegisters(request);
          case 0x10:
            return WriteMultipleRegisters(request);
          case 0x14:
            return ReadFileRecord(request);
          default:
            return ExceptionReply(request[1], IllegalFunction);
        }
      }
    }

    /// <summary>
    /// Request: address, 0x03, start, quantity, CRC. Reply: address, 0x03, byte count,
    /// registers, CRC.
    /// </summary>
    private byte[] ReadHoldingRegisters(byte[] request)
    {
      if (request.Length != 8)
      {
        return ExceptionReply(0x03, IllegalDataValue);
      }
      var start = ReadUInt16(request, 2);
      var quantity = ReadUInt16(request, 4);
      if (quantity < 1 || quantity > 125)
      {
        return ExceptionReply(0x03, IllegalDataValue);
      }
      if (!HoldsAll(start, quantity))
      {
        return ExceptionReply(0x03, IllegalDataAddress);
      }

      var reply = new List<byte> { SlaveAddress, 0x03, (byte)(quantity * 2) };
      for (var i = 0; i < quantity; i++)
      {
        AddUInt16(reply, _registers[start + i]);
      }
      return WithCrc(reply);
    }

    /// <summary>
    /// Request: address, 0x10, start, quantity, byte count, values, CRC. Reply: address, 0x10,
    /// start, quantity, CRC.
    /// </summary>
    private byte[] WriteMultipleRegisters(byte[] request)
    {
      if (request.Length < 9)
      {
        return ExceptionReply(0x10, IllegalDataValue);
      }
      var start = ReadUInt16(request, 2);
      var quantity = ReadUInt16(request, 4);
      var byteCount = request[6];
      if (quantity < 1 || quantity > 123 || byteCount != quantity * 2 || request.Length != 9 + byteCount)
      {
        return ExceptionReply(0x10, IllegalDataValue);
      }
      if (!HoldsAll(start, quantity))
      {
        return ExceptionReply(0x10, IllegalDataAddress);
      }

      for (var i = 0; i < quantity; i++)
      {
        _registers[start + i] = ReadUInt16(request, 7 + i * 2);
      }
      var reply = new List<byte> { SlaveAddress, 0x10 };
      AddUInt16(reply, start);
      AddUInt16(reply, quantity);
      return WithCrc(reply);
    }

    /// <summary>
    /// Request: address, 0x14, byte count, then per sub-request (7 bytes): reference type, file,
    /// record, length; CRC. Reply: address, 0x14, data length, then per sub-request: its length
    /// (1 + 2 per record), reference type, records; CRC.
    /// </summary>
    private byte[] ReadFileRecord(byte[] request)
    {
      var byteCount = request.Length > 2 ? request[2] : 0;
      if (byteCount < 7 || byteCount % 7 != 0 || request.Length != 5 + byteCount)
      {
        return ExceptionReply(0x14, IllegalDataValue);
      }

      var data = new List<byte>();
      for (var index = 3; index < 3 + byteCount; index += 7)
      {
        var file = ReadUInt16(request, index + 1);
        var record = ReadUInt16(request, index + 3);
        var length = ReadUInt16(request, index + 5);
        ushort[] records;
        if (request[index] != ReferenceType
            || !_files.TryGetValue(file, out records)
            || record + length > records.Length)
        {
          return ExceptionReply(0x14, IllegalDataAddress);
        }
        data.Add((byte)(1 + length * 2));
        data.Add(ReferenceType);
        for (var i = 0; i < length; i++)
        {
          AddUInt16(data, records[record + i]);
        }
      }
      if (data.Count > 245)
      {
        return ExceptionReply(0x14, IllegalDataValue);
      }

      var reply = new List<byte> { SlaveAddress, 0x14, (byte)data.Count };
      reply.AddRange(data);
      return WithCrc(reply);
    }

    private bool HoldsAll(int start, int quantity)
    {
      for (var i = 0; i < quantity; i++)
      {
        if (!_registers.ContainsKey(start + i))
        {
          return false;
        }
      }
      return true;
    }

    private byte[] ExceptionReply(byte function, byte code)
    {
      return WithCrc(new List<byte> { SlaveAddress, (byte)(function | 0x80), code });
    }

    private static ushort ReadUInt16(byte[] data, int index)
    {
      return (ushort)((data[index] << 8) | data[index + 1]);
    }

    private static void AddUInt16(List<byte> data, int value)
    {
      data.Add((byte)(value >> 8));
      data.Add((byte)value);
    }

    private static bool CrcMatches(byte[] frame)
    {
      var crc = Crc(frame, frame.Length - 2);
      return frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8);
    }

    private static byte[] WithCrc(List<byte> frame)
    {
      var crc = Crc(frame.ToArray(), frame.Count);
      frame.Add((byte)crc);
      frame.Add((byte)(crc >> 8));
      return frame.ToArray();
    }

    /// <summary>
    /// CRC-16/Modbus (reflected polynomial 0xA001, start 0xFFFF), sent low byte first.
    /// </summary>
    private static ushort Crc(byte[] data, int count)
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
