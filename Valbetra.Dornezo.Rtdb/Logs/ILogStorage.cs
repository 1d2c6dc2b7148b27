using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>
    /// A log read from the board: its header and its entries.
    /// </summary>
    public interface ILogStorage<THeader, TEntry>
    {
        THeader Header { get; }

        IEnumerable<TEntry> Entries { get; }

        int Count { get; }
    }
}
