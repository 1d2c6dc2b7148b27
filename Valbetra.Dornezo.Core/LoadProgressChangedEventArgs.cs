namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Progress of a running load in percent (0-100).
  /// </summary>
  public class LoadProgressChangedEventArgs : InformedEventArgs
  {
    public LoadProgressChangedEventArgs(int progress)
    {
      Progress = progress;
    }

    public int Progress { get; }
  }
}
