namespace Valbetra.Dornezo.Core
{
  /// <summary>
  /// Takes the observers that application events are passed to.
  /// </summary>
  public interface IActionDistributor
  {
    void RegisterObserver(IObserver observer);
  }
}
