/*
 * Turns raw Modbus register dumps from the device's log areas into storage objects for alarm,
 * calibration and FPC test logs, and also supplies fixed mock storages and event-argument wrappers
 * for them. Each parser takes a header from the first words, then walks fixed-size records from a
 * byte or word offset. The Unix timestamps in those records become DateTime values. The reader
 * classes only fix the address window each log is read from, and the matching parser's ParseData
 * decodes the words read from that window. Null input yields null, and exceptions raised inside
 * each parser's try block are caught and also yield null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Logs;
using Ektos.Communication.Modbus.DataTypes;
using NLog;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>
    /// Hands a parsed alarm storage to event handlers; the reference is set once in the constructor
    /// and exposed read-only.
    /// </summary>
    public class AlarmLogReadedEventArgs : EventArgs
    {
        private readonly IAlarmStorage storage;

        public AlarmLogReadedEventArgs(IAlarmStorage storage)
        {
            this.storage = storage;
        }

        public IAlarmStorage Storage
        {
            get { return storage; }
        }
    }

    /// <summary>
    /// Same wrapper as for alarms, carrying a calibration storage.
    /// </summary>
    public class CalibrationLogReadedEventArgs : EventArgs
    {
        private readonly ICalibrationStorage storage;

        public CalibrationLogReadedEventArgs(ICalibrationStorage storage)
        {
            this.storage = storage;
        }

        public ICalibrationStorage Storage
        {
            get { return storage; }
        }
    }

    /// <summary>
    /// Same wrapper, carrying an FPC test storage.
    /// </summary>
    public class FPCTestLogReadedEventArgs : EventArgs
    {
        private readonly IFPCTestStorage storage;

        public FPCTestLogReadedEventArgs(IFPCTestStorage storage)
        {
            this.storage = storage;
        }

        public IFPCTestStorage Storage
        {
            get { return storage; }
        }
    }

    /// <summary>
    /// Same wrapper, carrying a history storage.
    /// </summary>
    public class HistoryLogReadedEventArgs : EventArgs
    {
        private readonly IHistoryStorage storage;

        public HistoryLogReadedEventArgs(IHistoryStorage storage)
        {
            this.storage = storage;
        }

        public IHistoryStorage Storage
        {
            get { return storage; }
        }
    }

    public class AlarmsParser
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Decodes one status value: the low four bits give the alarm id (0 to 15) and bit 4 gives
        /// the on/off state, so 0x13 yields id 3, state true; higher bits are ignored.
        /// </summary>
        public AlarmLogEntry ParseEntry(int timeStamp, ushort value)
        {
            int alarmId = value & 0xF; // 00001111
            bool state = Convert.ToBoolean(value >> 4 & 1); // 00010000
            return new AlarmLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp), (AlarmId) alarmId, state);
        }

        /// <summary>
        /// Header layout: words 0-1 hold the write index, words 2-3 the record count, and records
        /// of 5 bytes (4-byte timestamp, 1 status byte) start at byte 8.
        /// </summary>
        public AlarmStorage ParseData(Word[] inputBuffer)
        {
            if (inputBuffer == null)
            {
                return null;
            }

            AlarmLogEntry[] items;
            AlarmLogHeader header;

            try
            {
                // Lays each 16-bit word out as two bytes in BitConverter order (low byte first on
                // a little-endian machine), so records that straddle word boundaries can be read
                // with byte offsets.
                byte[] resp = new byte[inputBuffer.Length*2];
                for (int i = 0; i < inputBuffer.Length; i++)
                {
                    Array.Copy(BitConverter.GetBytes((ushort)inputBuffer[i]), 0, resp, i * 2, 2);
                }

                int ptr = 0;
                int index = (int) inputBuffer[ptr] + (0xFFFF*(int) inputBuffer[ptr + 1]);
                ptr += 2;
                int count = (int) inputBuffer[ptr] + (0xFFFF*(int) inputBuffer[ptr + 1]);

                // Records start right after the four header words, whichever branch below runs.
                ptr = 8;

                // A zero count means an empty log: header and items stay null, but a storage
                // object is still returned.
                if (count != 0)
                {
                    int calculatedIndex;

                    // At a count of 100 the array is sized from the buffer, so 512 bytes gives
                    // (512-8)/5 = 100 slots. Slots index and up are filled first, then the loop
                    // below continues from the same ptr for slots 0 to index-1.
                    if (count == 100)
                    {
                        calculatedIndex = (resp.Length - 8)/5;
                        items = new AlarmLogEntry[calculatedIndex];

                        for (int i = index; i < calculatedIndex; i++)
                        {
                            int timeStamp = BitConverter.ToInt32(resp, ptr);
                            ptr += 4;
                            // Only one byte is passed as the status, so ParseEntry never sees bits
                            // above 7.
                            items[i] = ParseEntry(timeStamp, resp[ptr++]);
                        }
                    }
                    else
                    {
                        // For any count other than 100 the array holds exactly index entries, read
                        // in order from byte 8; e.g. index 37 reads bytes 8 to 192.
                        calculatedIndex = index;
                        items = new AlarmLogEntry[calculatedIndex];
                    }

                    header = new AlarmLogHeader(index, count);
                    // In the count-100 case this second pass fills slots 0 to index-1 from the
                    // bytes that follow the first pass.
                    for (int i = 0; i < index; i++)
                    {
                        int timeStamp = BitConverter.ToInt32(resp, ptr);
                        ptr += 4;
                        items[i] = ParseEntry(timeStamp, resp[ptr++]);
                    }
                }
                else
                {
                    items = null;
                    header = null;
                }
            }
            catch(Exception ex)
            {
                // Any exception, such as reading past the byte array when the header values exceed
                // the buffer, is logged and yields null rather than a partial storage.
                logger.Error("Alarm parsing error", ex);
                return null;
            }

            return new AlarmStorage(header, items);
        }
    }

    /// <summary>
    /// Fixes the alarm log window for LogReader; the two bounds are 0x200 addresses apart.
    /// </summary>
    class AlarmsReader : LogReader
    {
        private const int StartAddress = 0x3EE00;
        private const int EndAddress = 0x3F000;

        public AlarmsReader() 
            : base(StartAddress, EndAddress)
        {
        }
    }

    /// <summary>
    /// Fixed set of sixteen alarms for use without a device, with ids 1 to 16 and only the first
    /// two active.
    /// </summary>
    public class AlarmStorageMock : IAlarmStorage
    {
        /// <summary>
        /// Captured once when the type initializes, so every mock entry's time is measured back
        /// from the same instant, 5 to 90 minutes earlier.
        /// </summary>
        private static readonly DateTime TimeStamp = DateTime.Now;
        private static readonly AlarmLogEntry[] Alarms = new AlarmLogEntry[]
        {
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,5,0), (AlarmId)1, true),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,10,0), (AlarmId)2, true),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,15,0), (AlarmId)3, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,20,0), (AlarmId)4, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,25,0), (AlarmId)5, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,30,0), (AlarmId)6, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,35,0), (AlarmId)7, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,40,0), (AlarmId)8, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,45,0), (AlarmId)9, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,50,0), (AlarmId)10, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,0,55,0), (AlarmId)11, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,1,0,0), (AlarmId)12, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,1,5,0), (AlarmId)13, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,1,10,0), (AlarmId)14, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,1,20,0), (AlarmId)15, false),
                new AlarmLogEntry(TimeStamp - new TimeSpan(0,1,30,0), (AlarmId)16, false)
        };

        public AlarmLogHeader Header
        {
            // The header reports index 1 and a count equal to the sixteen entries.
            get { return new AlarmLogHeader(1, Count); }
        }

        public IEnumerable<AlarmLogEntry> Entries
        {
            get { return Alarms; }
        }

        public int Count
        {
            get { return Alarms.Length; }
        }
    }

    /// <summary>
    /// Decodes the calibration log, whose first byte is the entry count and whose records are 9
    /// bytes each.
    /// </summary>
    class CalibrationParser
    {
        public CalibrationLogEntry ParseEntry(int timeStamp, ushort intelSpeed, ushort exhaustSpeed, ushort status)
        {
            return new CalibrationLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp), intelSpeed, exhaustSpeed, status);
        }

        public CalibrationStorage ParseData(Word[] inputBuffer)
        {
            if (inputBuffer == null)
            {
                return null;
            }

            // Words become bytes in BitConverter order, as in the alarm parser.
            byte[] resp = new byte[inputBuffer.Length * 2];

            CalibrationLogHeader header;
            CalibrationLogEntry[] items;

            try
            {
                for (int i = 0; i < inputBuffer.Length; i++)
                {
                    Array.Copy(BitConverter.GetBytes((ushort)inputBuffer[i]), 0, resp, i * 2, 2);
                }

                int ptr = 0;
                // Byte 0 is both the header value and the number of records to read.
                int index = (int)resp[ptr++];

                // Both 0 and 0xFF are treated as "no entries" and return null rather than an empty
                // storage.
                if (index == 0xFF || index == 0)
                {
                    return null;
                }

                header = new CalibrationLogHeader(index);
                items = new CalibrationLogEntry[index];

                // Each record is a 4-byte timestamp, two 2-byte speeds and a 1-byte status,
                // starting at byte 1; with index 3 the records occupy bytes 1 to 27.
                for (int i = 0; i < index; i++)
                {
                    int timeStamp = BitConverter.ToInt32(resp, ptr);
                    ptr += 4;

                    ushort intelSpeed = BitConverter.ToUInt16(resp, ptr);
                    ptr += 2;

                    ushort exhaustSpeed = BitConverter.ToUInt16(resp, ptr);
                    ptr += 2;

                    items[i] = ParseEntry(timeStamp, intelSpeed, exhaustSpeed, resp[ptr++]);
                }
            }
            catch
            {
                // A count larger than the buffer holds makes BitConverter throw; that, like any
                // other exception, yields null without logging.
                return null;
            }

            return new CalibrationStorage(header, items);
        }
    }

    /// <summary>
    /// Fixes the calibration log window for LogReader.
    /// </summary>
    class CalibrationReader : LogReader
    {
        private const int StartAddress = 0x3EC00;
        private const int EndAddress = 0x3EDFF;

        public CalibrationReader()
            : base(StartAddress, EndAddress)
        {
        }
    }

    /// <summary>
    /// Each access to Entries builds a new four-entry array stamped with the current time, while
    /// the header reports 5.
    /// </summary>
    public class CalibrationStorageMock : ICalibrationStorage
    {
        public CalibrationLogHeader Header
        {
            get { return new CalibrationLogHeader(5); }
        }

        public IEnumerable<CalibrationLogEntry> Entries
        {
            get { return new CalibrationLogEntry[]
                        {
                            new CalibrationLogEntry(DateTime.Now, 50, 45, 0),
                            new CalibrationLogEntry(DateTime.Now, 60, 15, 1),
                            new CalibrationLogEntry(DateTime.Now, 1, 0, 0),
                            new CalibrationLogEntry(DateTime.Now, 150, 1452, 1)
                        }; }
        }

        public int Count
        {
            get { return 4; }
        }
    }

    /// <summary>
    /// Decodes the FPC test log directly from 16-bit words, without the byte copy used by the other
    /// parsers.
    /// </summary>
    public class FPCTestParser
    {
        public DateTime DateCurrent { get; set; }

        /// <summary>
        /// Each FPC state comes from two adjacent bits: both set gives 1, only the lower bit gives
        /// 2, otherwise 0. FPC1 and FPC3 use bits 0-1 of their word, FPC2 and FPC4 bits 8-9; e.g.
        /// valuel 0x0103 gives FPC1 = 1, FPC2 = 2.
        /// </summary>
        public FPCTestLogEntry ParseEntry(int timeStamp, uint valuel, uint valueh)
        {
            return new FPCTestLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
                   {
                       FPC1 = ((valuel & 0x03) == 0x03 ? (byte)1 : (valuel & 0x01) == 0x01 ? (byte)2 : (byte)0),
                       FPC2 = ((valuel & 0x300) == 0x300 ? (byte)1 : (valuel & 0x100) == 0x100 ? (byte)2 : (byte)0),
                       FPC3 = ((valueh & 0x03) == 0x03 ? (byte)1 : (valueh & 0x01) == 0x01 ? (byte)2 : (byte)0),
                       FPC4 = ((valueh & 0x300) == 0x300 ? (byte)1 : (valueh & 0x100) == 0x100 ? (byte)2 : (byte)0)
                   };
        }

        /// <summary>
        /// Returns seconds between dateTime and the Unix epoch, with the epoch converted to local
        /// time first.
        /// </summary>
        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        }

        public FPCTestStorage ParseData(Word[] inputBuffer)
        {
            if (inputBuffer == null)
            {
                return null;
            }

            // Entries stamped before this threshold are dropped below.
            double dateCurrent = DateTimeToUnixTimestamp(new DateTime(2015, 1, 1, 0, 0, 0)); //ожидаемая минимальная дата

            // Only the low bytes of the first two words are used as header values; they are read
            // before the try block, so a buffer shorter than two words throws to the caller.
            var numberOfOctetsToRead = inputBuffer[0].Value & 0xFF;         
            var numberOfOctetsToHeader = inputBuffer[1].Value & 0xFF;         

            try 
            {
                var items = new List<FPCTestLogEntry>();
                var header = new FPCTestLogHeader(numberOfOctetsToRead, numberOfOctetsToHeader);
               
                // Record size in words is octets / 2; e.g. 8 octets per record and 258 words give
                // (258-2)/4 = 64 records. A record size of 0 or 1 octet divides by zero, which the
                // catch below reports.
                var numberOfEvents = (inputBuffer.Length-2) / (numberOfOctetsToRead / 2); 
                for (int idx = 0; idx < numberOfEvents; idx++)
                {
                    // Records start at word 2, after the two header words.
                    var ptr = 2 + idx * (numberOfOctetsToRead / 2);

                    // Stops when fewer than the four words a record needs remain.
                    if(ptr + 4 > inputBuffer.Length)
                        break;

                    var timeStampLow = inputBuffer[ptr].Value;

                    // The high word is shifted above the low word to rebuild the 32-bit timestamp.
                    var timeStampEntry = inputBuffer[ptr + 1].Value << 16 | timeStampLow;

                    // A timestamp of -1 or one before the threshold is skipped, so the result can
                    // hold fewer entries than numberOfEvents.
                    if (timeStampEntry != -1 &&
                        timeStampEntry >= dateCurrent)
                        items.Add(
                            ParseEntry(
                                timeStampEntry,
                                (uint)(inputBuffer[ptr + 2].Value),
                                (uint)(inputBuffer[ptr + 3].Value)));
                }
                return new FPCTestStorage(header, items);
            }
            catch (Exception ex)
            {
                // Unlike the other parsers, a failure here is also shown to the user in a message
                // box before returning null.
                NLog.LogManager.GetCurrentClassLogger().Error("FPC test log parse error", ex);
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse + ex.Message,
                    Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
                return null;
            }

        }
    }

    /// <summary>
    /// Fixes the FPC test log window for LogReader.
    /// </summary>
    class FPCTestReader : LogReader
    {
        private const int StartAddress = 0x3CA00;
        private const int EndAddress = 0x3CC00;

        public FPCTestReader()
            : base(StartAddress, EndAddress)
        {
        }
    }

    /// <summary>
    /// Mock with a single empty entry, whose header reports 0x01 and a count of one.
    /// </summary>
    class FPCTestStorageMock : IFPCTestStorage
    {
        private static readonly DateTime TimeStamp = DateTime.Now;
       
        private static readonly FPCTestLogEntry[] FPCTest = new FPCTestLogEntry[]
        {
                new FPCTestLogEntry(TimeStamp)
        };

        public FPCTestLogHeader Header
        {
            get { return new FPCTestLogHeader(0x01, Count); }
        }

        public IEnumerable<FPCTestLogEntry> Entries
        {
            get { return FPCTest; }
        }

        public int Count
        {
            get { return FPCTest.Length; }
        }
    }
}
