using System.Collections.Generic;
using System.Linq;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>
    /// Keeps the header and the entries as given. Missing entries (a null list or empty slots)
    /// are left out.
    /// </summary>
    public abstract class LogStorage<THeader, TEntry> : ILogStorage<THeader, TEntry>
        where TEntry : class
    {
        private readonly TEntry[] _entries;

        protected LogStorage(THeader header, IEnumerable<TEntry> entries)
        {
            Header = header;
            _entries = entries == null ? new TEntry[0] : entries.Where(e => e != null).ToArray();
        }

        public THeader Header { get; }

        public IEnumerable<TEntry> Entries => _entries;

        public int Count => _entries.Length;
    }
}
