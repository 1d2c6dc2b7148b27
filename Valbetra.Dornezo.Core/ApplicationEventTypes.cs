namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Application events passed through the action distributor. The sender and the listeners of
  /// one event may call it by different names; such names share one value, so that what is sent
  /// reaches everyone listening.
  /// </summary>
  public enum ApplicationEventTypes
  {
    /// <summary>
    /// A load from or to the board starts (log, week program). Shows the progress dialog and
    /// blocks the log load commands until the load stops.
    /// </summary>
    LoadStart = 0,
    LoadStarted = LoadStart,
    LogReadingStarted = LoadStart,
    SynchronizationStarted = LoadStart,

    /// <summary>
    /// The running load has ended. Hides the progress dialog and unblocks the load commands.
    /// </summary>
    LoadStop = 1,
    LoadFinished = LoadStop,
    LogReadingFinished = LoadStop,
    SynchronizationFinished = LoadStop,

    /// <summary>
    /// Progress of the running load, with LoadProgressChangedEventArgs.
    /// </summary>
    LoadProgressChanged = 2,
    LogReadingProgressChanged = LoadProgressChanged,
    SynchronizationProgressChanged = LoadProgressChanged,

    /// <summary>
    /// The program has started in demo mode.
    /// </summary>
    FirmwareImportCompleted = 3,
    IncorrectSerailNumber = FirmwareImportCompleted,

    SessionStarted = 4,

    SessionStopped = 5,

    ApplicationInitialized = 6,

    RtdbReadingLocal = 7,

    AppTerminated = 8,
  }
}
