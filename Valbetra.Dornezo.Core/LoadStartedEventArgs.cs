namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Tells what a starting load reads or writes.
  /// </summary>
  public class LoadStartedEventArgs : InformedEventArgs
  {
    public LoadStartedEventArgs(TargetLoadTypes target)
    {
      Target = target;
    }

    public TargetLoadTypes Target { get; }
  }
}
