namespace Valbetra.Dornezo.Core
{
  using Unity;

  /// <summary>
  /// Holds the one container of the process. The program fills it once at start-up and every
  /// caller resolves its services from it afterwards.
  /// </summary>
  public static class InstanceManager
  {
    /// <summary>
    /// The same container on every call, created on first use.
    /// </summary>
    public static UnityContainer Container { get; } = new UnityContainer();
  }
}
