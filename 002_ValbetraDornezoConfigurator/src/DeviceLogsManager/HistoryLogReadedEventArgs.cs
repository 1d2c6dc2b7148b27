/*
 * Carries the history storage produced by a log read to event handlers; it is set once in the
 * constructor and exposed read-only.
 */
using System;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public class HistoryLogReadedEventArgs : EventArgs
    {
        public HistoryLogReadedEventArgs(IHistoryStorage storage)
        {
            Storage = storage;
        }

        public IHistoryStorage Storage { get; }
    }
}
