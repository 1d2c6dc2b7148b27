namespace Valbetra.Dornezo.Core.Containers
{
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// A fixed copy of a sequence, read by index.
  /// </summary>
  public class ReadOnlyArray<T>
  {
    private readonly T[] _items;

    public ReadOnlyArray(IEnumerable<T> items)
    {
      _items = items.ToArray();
    }

    public int Length => _items.Length;

    public T this[int index] => _items[index];
  }
}
