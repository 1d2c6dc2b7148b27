/*
 * Supplies a fixed calibration log of four entries through ICalibrationStorage, with no device
 * read behind it.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public class CalibrationStorageMock : ICalibrationStorage
    {
        public CalibrationLogHeader Header => new CalibrationLogHeader(5);
        /// <summary>
        /// A new array is built on every access, so each read stamps the entries with the current
        /// time; Count must be kept equal to this array's length by hand.
        /// </summary>
        public IEnumerable<CalibrationLogEntry> Entries => new[]
        {
            new CalibrationLogEntry(DateTime.Now, 50, 45, 0),
            new CalibrationLogEntry(DateTime.Now, 60, 15, 1),
            new CalibrationLogEntry(DateTime.Now, 1, 0, 0),
            new CalibrationLogEntry(DateTime.Now, 150, 1452, 1)
        };
        public int Count => 4;
    }
}
