using System;
using System.Linq;
using System.Threading;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Configurator.Utils;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Public classes

    #region Log load manager

    /// <summary>
    /// Manager of log loading
    /// </summary>
    internal class LogsManager : ILogsManager
    {
        #region Interface implementation        

        /// <summary>
        /// Start procedure of device alarms reading 
        /// </summary>
        /// <returns>"Accepted" if reading has been started</returns>
        public LogReadRequestResult StartReadAlarms()
        {
            // One flag guards all three log kinds, so only one read of any kind runs at a time.
            // Any start call made before Stop clears the flag returns Rejected.
            if (!isReading)
            {
                isReading = true;
                System.Threading.TimerCallback timerCallback = new System.Threading.TimerCallback(ReadAlarmsFromDevice);
                // The timer fires once after 50 ms. The callback disposes it first, so the
                // 100000000 ms period (about 27.8 hours) never repeats.
                timer = new System.Threading.Timer(timerCallback, null, 50, 100000000);
                return LogReadRequestResult.Accepted;
            }
            else
                return LogReadRequestResult.Rejected;
        }

        /// <summary>
        /// Start procedure of device history reading 
        /// </summary>
        /// <returns>"Accepted" if reading has been started</returns>
        public LogReadRequestResult StartReadHistory()
        {
            if (!isReading)
            {
                isReading = true;
                System.Threading.TimerCallback timerCallback = new System.Threading.TimerCallback(ReadHistoryFromDevice);
                // Same one-shot pattern as StartReadAlarms, sharing the same flag and timer field.
                timer = new System.Threading.Timer(timerCallback, null, 50, 100000000);
                return LogReadRequestResult.Accepted;
            }
            else
                return LogReadRequestResult.Rejected;
        }

        /// <summary>
        /// Start procedure of device Calibration history reading 
        /// </summary>
        /// <returns>"Accepted" if reading has been started</returns>
        public LogReadRequestResult StartReadCalibration()
        {
            if (!isReading)
            {
                isReading = true;
                System.Threading.TimerCallback timerCallback = new System.Threading.TimerCallback(ReadCalibrationFromDevice);
                // Same one-shot pattern as StartReadAlarms, sharing the same flag and timer field.
                timer = new System.Threading.Timer(timerCallback, null, 50, 100000000);
                return LogReadRequestResult.Accepted;
            }
            else
                return LogReadRequestResult.Rejected;           
        }

        /// <summary>
        /// It occurs when alarms have been read
        /// </summary>
        public event AlarmLogReadedEventHandler AlarmLogReaded;

        /// <summary>
        /// It occurs when history log entry have been read
        /// </summary>
        public event HistoryLogReadedEventHandler HistoryLogReaded;

        /// <summary>
        /// It occurs when Calibration log entry have been read
        /// </summary>
        public event CalibrationLogReadedEventHandler CalibrationLogReaded;

        /// <summary>
        /// It occurs for ProgressBar of loading 
        /// </summary>
        public event LoadProgressEventHandelr LoadProgress;

        /// <summary>
        /// Stop logs read from device
        /// </summary>
        public void Stop()
        {
            // Clearing the flag lets the next StartRead call be accepted. The read callbacks also
            // call this once their device read returns.
            isReading = false;
            timer = null;
        }

        /// <summary>
        /// It occurs when FPC test log entry have been read
        /// </summary>
        public event FPCTestLogReadedEventHandler FPCTestLogReaded;
        #endregion

        #region Constructor
        /// <summary>
        /// Standard constructor
        /// </summary>        
        public LogsManager(IDeviceRunner device)
        {
            if (device == null)
                throw new ArgumentNullException("device");

            // Each reader lives as long as the manager, and every read of its kind reuses it.
            this.historyReader = new HistoryReader();
            this.alarmsReader = new AlarmsReader();
            this.calibrReader = new CalibrationReader();
            fpctestReader = new FPCTestReader();

            this.isReading = false;
        }
        #endregion                

        #region Event Initiators
        /// <summary>
        /// Generates AlarmLogReaded event
        /// </summary>     
        /// <param name="arg">arg for event</param>
        private void RaiseAlarmLogReaded(AlarmLogReadedEventArgs arg)
        {
            // The handler list is copied first, so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var del = AlarmLogReaded;
            if (del != null)
                del(this, arg);
        }

        /// <summary>
        /// Generates CalibrationLogReaded event
        /// </summary>     
        /// <param name="arg">arg for event</param>
        private void RaiseCalibrationLogReaded(CalibrationLogReadedEventArgs arg)
        {
            var del = CalibrationLogReaded;
            if (del != null)
                del(this, arg);
        }

        /// <summary>
        /// Generates FPCTestLogReaded event
        /// </summary>     
        /// <param name="arg">arg for event</param>
        private void RaiseFPCTestLogReaded(FPCTestLogReadedEventArgs arg)
        {
            var del = FPCTestLogReaded;
            if (del != null)
                del(this, arg);
        }

        /// <summary>
        /// Generates HistoryLogReaded event
        /// </summary>     
        /// <param name="arg">arg for event</param>
        private void RaiseHistoryLogReaded(HistoryLogReadedEventArgs arg)
        {
            var del = HistoryLogReaded;
            if (del != null)
                del(this, arg);
        }

        /// <summary>
        /// Generates LoadProgress event
        /// </summary>
        /// <param name="progress">Persent of completion of the download process</param>
        private void RaiseLoadProgress(int progress)
        {
            // This is raised from the timer's thread-pool thread. WPF subscribers must marshal to
            // the Dispatcher before touching the UI.
            var del = LoadProgress;
            if (del != null)
                del(progress);
        }
        #endregion

        #region Help methods

        /// <summary>
        /// Read alarms from devices
        /// </summary>
        private void ReadAlarmsFromDevice(object data)
        {
            // Disposing first stops the long timer period from ever invoking this callback a
            // second time.
            var t = timer;
            if (t != null) t.Dispose();

            AlarmStorage logData;
            if (isReading)
            {
                // A fresh ProgressMaster is made for each read. Unsubscribing afterwards leaves no
                // handler attached to it once the read is done.
                var pm = new ProgressMaster();
                pm.ProgressChanged += RaiseLoadProgress;
                alarmsReader.ReadDataFromDevice(pm);
                pm.ProgressChanged -= RaiseLoadProgress;
                // The flag is cleared before parsing, so a new start request can be accepted while
                // this buffer is still being parsed and raised.
                Stop();
            }

            // Parsing and the event happen after the reading block. Subscribers get the parsed
            // buffer from the thread-pool thread.
            var parser = new AlarmsParser();
            logData = parser.ParseData(alarmsReader.GetOutBuffer());

            RaiseAlarmLogReaded(new AlarmLogReadedEventArgs(logData));
        }

        /// <summary>
        /// Read Calibration from devices
        /// </summary>
        private void ReadCalibrationFromDevice(object data)
        {
            // Disposing first stops the long timer period from ever invoking this callback a
            // second time.
            var t = timer;
            if (t != null) t.Dispose();

            CalibrationStorage logData;
            if (isReading)
            {
                var pm = new ProgressMaster();
                pm.ProgressChanged += RaiseLoadProgress;
                calibrReader.ReadDataFromDevice(pm);
                pm.ProgressChanged -= RaiseLoadProgress;
                // The flag is cleared before parsing, so a new start request can be accepted while
                // this buffer is still being parsed and raised.
                Stop();
            }

            var parser = new CalibrationParser();
            logData = parser.ParseData(calibrReader.GetOutBuffer());

            RaiseCalibrationLogReaded(new CalibrationLogReadedEventArgs(logData));
        }

        /// <summary>
        /// Read history from devices
        /// </summary>
        private void ReadHistoryFromDevice(object data)
        {
            // Disposing first stops the long timer period from ever invoking this callback a
            // second time.
            var t = timer;
            if (t != null) t.Dispose();

            HistoryStorage logData;
            if (isReading)
            {
                var pm = new ProgressMaster();
                pm.ProgressChanged += RaiseLoadProgress;
                historyReader.ReadDataFromDevice(pm);
                pm.ProgressChanged -= RaiseLoadProgress;
                // The flag is cleared before parsing, so a new start request can be accepted while
                // this buffer is still being parsed and raised.
                Stop();
            }

            var parser = new HistoryParser();
            logData = parser.ParseData(historyReader.GetOutBuffer());
            RaiseHistoryLogReaded(new HistoryLogReadedEventArgs(logData));
        }
        #endregion

        #region Private data
        private readonly AlarmsReader alarmsReader;
        private readonly CalibrationReader calibrReader;
        private readonly FPCTestReader fpctestReader;
        private readonly HistoryReader historyReader;

        /// <summary>
        /// True from an accepted start until Stop runs. It is shared by the alarm, history and
        /// calibration reads.
        /// </summary>
        private bool isReading;
        /// <summary>
        /// This holds the current one-shot timer and is replaced by each accepted start call.
        /// </summary>
        private System.Threading.Timer timer;

        #endregion
    }

    #endregion

    #endregion
}
