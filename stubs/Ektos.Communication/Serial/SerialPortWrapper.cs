// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): a serial port
// wrapper around System.IO.Ports.SerialPort that reports the state of the line.
namespace Ektos.Communication.Serial
{
  using System;
  using System.IO;
  using System.IO.Ports;
  using Ektos.Communication.Core;

  /// <summary>
  /// Settings are taken when the port is opened. The defaults suit the board: 115200 baud,
  /// 8 data bits, even parity, one stop bit (the Modbus RTU default framing), and one-second
  /// read and write timeouts.
  /// StateChanged is raised on the thread that opens, uses or closes the port:
  /// Opening before an open, then Opened, or Missing when the open fails; Off when the port
  /// fails while in use (it is then closed, and the next open reports again); Closed on Close.
  /// A timeout is not a failure of the port and changes no state.
  /// </summary>
  public class SerialPortWrapper
  {
    private SerialPort _port;

    public string PortName { get; set; }

    public int BaudRate { get; set; } = 115200;

    public int ReadTimeout { get; set; } = 1000;

    public int WriteTimeout { get; set; } = 1000;

    public event Action<HardwarePeripheryState> StateChanged;

    public bool IsOpen => _port != null && _port.IsOpen;

    public int BytesToRead => Use(() => _port.BytesToRead);

    public void Open()
    {
      RaiseStateChanged(HardwarePeripheryState.Opening);
      _port = new SerialPort(PortName, BaudRate, Parity.Even, 8, StopBits.One)
              {
                ReadTimeout = ReadTimeout,
                WriteTimeout = WriteTimeout
              };
      try
      {
        _port.Open();
      }
      catch (Exception)
      {
        _port.Dispose();
        _port = null;
        RaiseStateChanged(HardwarePeripheryState.Missing);
        throw;
      }
      RaiseStateChanged(HardwarePeripheryState.Opened);
    }

    public void Close()
    {
      if (_port == null)
      {
        return;
      }
      _port.Dispose();
      _port = null;
      RaiseStateChanged(HardwarePeripheryState.Closed);
    }

    public void DiscardInBuffer()
    {
      Use(() => { _port.DiscardInBuffer(); return 0; });
    }

    public void Write(byte[] data)
    {
      Use(() => { _port.Write(data, 0, data.Length); return 0; });
    }

    /// <summary>
    /// Waits up to ReadTimeout for at least one byte; throws TimeoutException when none comes.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count)
    {
      return Use(() => _port.Read(buffer, offset, count));
    }

    /// <summary>
    /// Runs one operation on the open port. An I/O failure closes the port and reports Off
    /// before the error goes on to the caller.
    /// </summary>
    private T Use<T>(Func<T> operation)
    {
      try
      {
        return operation();
      }
      catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
      {
        if (_port != null)
        {
          _port.Dispose();
          _port = null;
        }
        RaiseStateChanged(HardwarePeripheryState.Off);
        throw;
      }
    }

    private void RaiseStateChanged(HardwarePeripheryState state)
    {
      StateChanged?.Invoke(state);
    }
  }
}
