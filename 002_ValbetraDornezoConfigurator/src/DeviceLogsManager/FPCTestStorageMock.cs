/*
 * Supplies a one-entry FPC test log through IFPCTestStorage; its timestamp is captured once when
 * the type is initialized, so it stays the same on every read.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    internal class FPCTestStorageMock : IFPCTestStorage
    {
        private static readonly DateTime TimeStamp = DateTime.Now;

        private static readonly FPCTestLogEntry[] FPCTest =
        {
            new FPCTestLogEntry(TimeStamp)
        };

        /// <summary>
        /// The header's count follows the array length, so adding entries keeps the two in step.
        /// </summary>
        public FPCTestLogHeader Header => new FPCTestLogHeader(1, Count);
        public IEnumerable<FPCTestLogEntry> Entries => FPCTest;
        public int Count => FPCTest.Length;
    }
}
