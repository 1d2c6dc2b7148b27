namespace Valbetra.Dornezo.Core
{
  using System;

  /// <summary>
  /// Raises Informed whenever an event of its type is notified.
  /// </summary>
  public class InformedObject : IInformedObject
  {
    public InformedObject(ApplicationEventTypes eventType)
    {
      EventType = eventType;
    }

    public ApplicationEventTypes EventType { get; }

    public event EventHandler<InformedEventArgs> Informed;

    public void Inform(object sender, InformedEventArgs args)
    {
      Informed?.Invoke(sender, args);
    }
  }
}
