/*
 * Carries the FPC test storage produced by a log read to event handlers; it is set once in the
 * constructor and exposed read-only.
 */
using System;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public class FPCTestLogReadedEventArgs : EventArgs
    {
        public FPCTestLogReadedEventArgs(IFPCTestStorage storage)
        {
            Storage = storage;
        }

        public IFPCTestStorage Storage { get; }
    }
}
