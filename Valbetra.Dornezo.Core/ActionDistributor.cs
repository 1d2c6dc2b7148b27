namespace Valbetra.Dornezo.Core
{
  using System.Collections.Generic;

  /// <summary>
  /// Passes each notified event to the informed objects of that event type of every registered
  /// observer, in registration order, on the caller's thread.
  /// </summary>
  public class ActionDistributor : IActionDistributor, INotifier
  {
    private readonly List<IObserver> _observers = new List<IObserver>();

    private readonly object _sync = new object();

    public void RegisterObserver(IObserver observer)
    {
      lock (_sync)
      {
        _observers.Add(observer);
      }
    }

    public void Notify(ApplicationEventTypes eventType, InformedEventArgs args)
    {
      // Notify may come from a worker thread while an observer is being registered, so the
      // handlers run on a copy of the list.
      IObserver[] observers;
      lock (_sync)
      {
        observers = _observers.ToArray();
      }

      foreach (var observer in observers)
      {
        // The informed objects are read now, not at registration. Some observers leave them null.
        var informedObjects = observer.InformedObjects;
        if (informedObjects == null)
        {
          continue;
        }

        foreach (var informedObject in informedObjects)
        {
          if (informedObject.EventType == eventType)
          {
            informedObject.Inform(this, args);
          }
        }
      }
    }
  }
}
