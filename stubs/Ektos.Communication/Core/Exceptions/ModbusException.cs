// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the error the
// message parsers report for a reply that is an exception reply or is not a valid frame.
namespace Ektos.Communication.Core.Exceptions
{
  using System;

  public class ModbusException : Exception
  {
    public ModbusException(string message, byte exceptionCode = 0)
      : base(message)
    {
      ExceptionCode = exceptionCode;
    }

    /// <summary>
    /// The code of a Modbus exception reply (1 illegal function, 2 illegal data address, ...);
    /// 0 when the reply was not a valid frame.
    /// </summary>
    public byte ExceptionCode { get; }
  }
}
