// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the outcome of
// parsing a reply frame without throwing.
namespace Ektos.Communication.Modbus.Messages
{
  using System;

  /// <summary>
  /// Either Message holds the parsed response (IsParseSuccess), or Exception says why there is
  /// none (IsException): a Modbus exception reply (a ModbusException carrying its code), or bytes
  /// that are not a valid reply to the function (a ModbusException with code 0).
  /// </summary>
  public class ParseResult<T>
    where T : RtuMessage
  {
    internal ParseResult(T message, Exception exception)
    {
      Message = message;
      Exception = exception;
    }

    public T Message { get; }

    public Exception Exception { get; }

    public bool IsParseSuccess => Message != null;

    public bool IsException => Exception != null;
  }
}
