// Stand-in for Ektos.Communication (an outside Modbus library that can't be had): the state of
// the serial line, as the port wrapper reports it.
namespace Ektos.Communication.Core
{
  /// <summary>
  /// Two view models handle the same StateChanged event, one by the names OK/Missing/Off, the
  /// other by Opened/Opening/Closed, and each throws on a name it does not list. So each state
  /// has one name from each set, sharing one value:
  /// Opened = OK (port open), Closed = Missing (port closed, or it could not be opened),
  /// Opening = Off (port not open yet: being opened, or lost after a failure and waiting to be
  /// reopened by the next request).
  /// </summary>
  public enum HardwarePeripheryState
  {
    Closed = 0,
    Missing = Closed,
    Opening = 1,
    Off = Opening,
    Opened = 2,
    OK = Opened
  }
}
