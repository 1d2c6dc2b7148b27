namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Sends an application event to everyone listening for it.
  /// </summary>
  public interface INotifier
  {
    void Notify(ApplicationEventTypes eventType, InformedEventArgs args);
  }
}
