namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Result of a fire damper test as the board reports it. 0 means the test was not done.
  /// </summary>
  public enum CommandAcknowledgeTypes
  {
    Ok = 1,
    Alarm = 2,
    NoAccess = 3,
  }
}
