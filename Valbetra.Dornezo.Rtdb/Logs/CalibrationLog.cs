/*
 * Types for the calibration log: a header with the entry count, immutable entries of time stamp,
 * inlet and exhaust speed and a status number, and a storage that passes both to the generic
 * LogStorage base.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    public class CalibrationLogHeader
    {
        public CalibrationLogHeader(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    public class CalibrationLogEntry
    {
        public CalibrationLogEntry(DateTime timeStamp, int inletSpeed, int exhaustSpeed, int status)
        {
            TimeStamp = timeStamp;
            InletSpeed = inletSpeed;
            ExhaustSpeed = exhaustSpeed;
            Status = status;
        }

        public DateTime TimeStamp { get; }

        public int InletSpeed { get; }

        public int ExhaustSpeed { get; }

        /// <summary>
        /// Status stays the raw int the entry was built with; no enum here names its values.
        /// </summary>
        public int Status { get; }
    }

    public interface ICalibrationStorage : ILogStorage<CalibrationLogHeader, CalibrationLogEntry>
    {
    }

    public class CalibrationStorage : LogStorage<CalibrationLogHeader, CalibrationLogEntry>, ICalibrationStorage
    {
        public CalibrationStorage(CalibrationLogHeader header, IEnumerable<CalibrationLogEntry> entries)
            : base(header, entries)
        {
        }
    }
}
