/*
 * Types for the alarm log: an alarm code enum, a header holding Index and Count, immutable entries
 * of time stamp, alarm code and acknowledge flag, and a storage that passes the header and entries
 * to the generic LogStorage base.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>
    /// Alarm codes; the value is the board's alarm number.
    /// </summary>
    public enum AlarmId
    {
        /// <summary>
        /// None is 0, the enum default, so an AlarmId that was never set reads as no alarm.
        /// </summary>
        None = 0,
        E1 = 1,
        E2 = 2,
        E3 = 3,
        E4 = 4,
        E5 = 5,
        E6 = 6,
        E7 = 7,
        E8 = 8,
        E9 = 9,
        E10 = 10,
        E11 = 11,
        E12 = 12,
        E13 = 13,
        E14 = 14,
        E15 = 15,
        E16 = 16
    }

    /// <summary>
    /// Index and Count are set once in the constructor and cannot change afterwards.
    /// </summary>
    public class AlarmLogHeader
    {
        public AlarmLogHeader(int index, int count)
        {
            Index = index;
            Count = count;
        }

        public int Index { get; }

        public int Count { get; }
    }

    public class AlarmLogEntry
    {
        public AlarmLogEntry(DateTime timeStamp, AlarmId id, bool acknowledge)
        {
            TimeStamp = timeStamp;
            Id = id;
            Acknowledge = acknowledge;
        }

        public DateTime TimeStamp { get; }

        public AlarmId Id { get; }

        public bool Acknowledge { get; }
    }

    public interface IAlarmStorage : ILogStorage<AlarmLogHeader, AlarmLogEntry>
    {
    }

    /// <summary>
    /// Adds no members of its own; the interface fixes the header and entry types that alarm log
    /// callers see.
    /// </summary>
    public class AlarmStorage : LogStorage<AlarmLogHeader, AlarmLogEntry>, IAlarmStorage
    {
        public AlarmStorage(AlarmLogHeader header, IEnumerable<AlarmLogEntry> entries)
            : base(header, entries)
        {
        }
    }
}
