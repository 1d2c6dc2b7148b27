/*
 * Holds a history log read from the board: a header with two integer sizes, entries that each
 * carry a time stamp and optional typed values, and a storage that pairs the header with the
 * entries. HistoryStorage hands both to LogStorage, which drops null entries, and adds a slot
 * count that is set separately.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    public class HistoryLogHeader
    {
        public HistoryLogHeader(int entrySize, int entryNumber)
        {
            EntrySize = entrySize;
            EntryNumber = entryNumber;
        }

        public int EntrySize { get; }

        public int EntryNumber { get; }
    }

    /// <summary>
    /// One history record. A value the record does not hold stays null.
    /// </summary>
    public class HistoryLogEntry
    {
        public HistoryLogEntry(DateTime timeStamp)
        {
            TimeStamp = timeStamp;
        }

        public DateTime TimeStamp { get; }

        public UIntParam HALByp_F { get; set; }

        public UIntParam HALByp_R { get; set; }

        public UIntParam HALDI1 { get; set; }

        public UIntParam HALDI2 { get; set; }

        public UIntParam BypassActualState { get; set; }

        public FloatParam RamIdxT1 { get; set; }

        public FloatParam RamIdxT2 { get; set; }

        public FloatParam RamIdxT3 { get; set; }

        public FloatParam RamIdxT4 { get; set; }

        public FloatParam RamIdxT5 { get; set; }

        public FloatParam HALPressIN1 { get; set; }

        public FloatParam HALPressIN2 { get; set; }

        public FloatParam HALTaho1 { get; set; }

        public FloatParam HALTaho2 { get; set; }

        public UIntParam RamIdxRh3Corrected { get; set; }

        public UIntParam VOC { get; set; }

        public UIntParam HACCO2Val { get; set; }

        public UIntParam PreheaterDutyCycle { get; set; }
    }

    public interface IHistoryStorage : ILogStorage<HistoryLogHeader, HistoryLogEntry>
    {
        /// <summary>
        /// Number of record slots in the board's buffer.
        /// </summary>
        int MaxCount { get; }
    }

    public class HistoryStorage : LogStorage<HistoryLogHeader, HistoryLogEntry>, IHistoryStorage
    {
        /// <summary>
        /// A null list or null slots leave Count below the number of slots passed in, so Count is
        /// never larger than the slots given.
        /// </summary>
        public HistoryStorage(HistoryLogHeader header, IEnumerable<HistoryLogEntry> entries)
            : base(header, entries)
        {
        }

        /// <summary>
        /// Settable on the class but read-only through IHistoryStorage. It stays 0 until assigned,
        /// and nothing here ties it to Count.
        /// </summary>
        public int MaxCount { get; set; }
    }
}
