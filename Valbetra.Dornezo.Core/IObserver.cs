namespace Valbetra.Dornezo.Core
{
  using System.Collections.Generic;

  /// <summary>
  /// An object that receives application events through its informed objects.
  /// </summary>
  public interface IObserver
  {
    /// <summary>
    /// One informed object per event type the observer listens for. May be null.
    /// </summary>
    IEnumerable<IInformedObject> InformedObjects { get; }
  }
}
