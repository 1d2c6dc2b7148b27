namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Listens for one application event type.
  /// </summary>
  public interface IInformedObject
  {
    ApplicationEventTypes EventType { get; }

    /// <summary>
    /// Called by the distributor when an event of EventType is notified.
    /// </summary>
    void Inform(object sender, InformedEventArgs args);
  }
}
