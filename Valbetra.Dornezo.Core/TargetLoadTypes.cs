namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// What a load reads from or writes to the board. The names the loads are started with share
  /// their value with the names the progress dialog shows a text for.
  /// </summary>
  public enum TargetLoadTypes
  {
    AlarmsLog = 0,
    Alarms = AlarmsLog,

    CalibLog = 1,
    CalibrationData = CalibLog,

    HistoryLog = 2,
    DiagramValues = HistoryLog,

    /// <summary>
    /// The fire damper test log has no text of its own and shows the general one.
    /// </summary>
    Database = 3,
    FPCTest = Database,

    /// <summary>
    /// The week program read and write show the week program text.
    /// </summary>
    NewDBLoadExceptLogs = 4,
    WEEKPROGRAM = NewDBLoadExceptLogs,

    DateTimeCorrectionAndSynch = 5,
  }
}
