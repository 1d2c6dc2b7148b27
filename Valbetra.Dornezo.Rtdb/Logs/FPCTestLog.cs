/*
 * Types for the fire damper test log: a header with entry size and entry count, entries with a
 * time stamp and one result byte per damper, and a storage that passes both to the generic
 * LogStorage base.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    public class FPCTestLogHeader
    {
        public FPCTestLogHeader(int entrySize, int entryNumber)
        {
            EntrySize = entrySize;
            EntryNumber = entryNumber;
        }

        /// <summary>
        /// EntrySize and EntryNumber are stored exactly as given to the constructor.
        /// </summary>
        public int EntrySize { get; }

        public int EntryNumber { get; }
    }

    /// <summary>
    /// One fire damper test: the result of each of the four dampers.
    /// </summary>
    public class FPCTestLogEntry
    {
        public FPCTestLogEntry(DateTime timeStamp)
        {
            TimeStamp = timeStamp;
        }

        public DateTime TimeStamp { get; }

        /// <summary>
        /// The four results have public setters, unlike TimeStamp, so they can be filled in one at
        /// a time after the entry is created.
        /// </summary>
        public byte FPC1 { get; set; }

        public byte FPC2 { get; set; }

        public byte FPC3 { get; set; }

        public byte FPC4 { get; set; }
    }

    public interface IFPCTestStorage : ILogStorage<FPCTestLogHeader, FPCTestLogEntry>
    {
    }

    public class FPCTestStorage : LogStorage<FPCTestLogHeader, FPCTestLogEntry>, IFPCTestStorage
    {
        public FPCTestStorage(FPCTestLogHeader header, IEnumerable<FPCTestLogEntry> entries)
            : base(header, entries)
        {
        }
    }
}
