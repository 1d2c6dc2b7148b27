namespace Valbetra.Dornezo.Core.Containers
{
  /// <summary>
  /// Two values kept together.
  /// </summary>
  public class Pair<T1, T2>
  {
    public T1 First { get; set; }

    public T2 Second { get; set; }
  }
}
