namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>
    /// Log load manager
    /// </summary>
    public interface ILogsManager
    {
        /// <summary>
        /// Start procedure of device alarms reading 
        /// </summary>        
        LogReadRequestResult StartReadAlarms();

        /// <summary>
        /// Start procedure of device history reading 
        /// </summary>
        LogReadRequestResult StartReadHistory();

        /// <summary>
        /// Start procedure of device Calibration history reading 
        /// </summary>
        LogReadRequestResult StartReadCalibration();

        /// <summary>
        /// It occurs when alarms have been read
        /// </summary>
        event AlarmLogReadedEventHandler AlarmLogReaded;

        /// <summary>
        /// It occurs when history log entry have been read
        /// </summary>
        event HistoryLogReadedEventHandler HistoryLogReaded;

        /// <summary>
        /// It occurs when Calibration log entry have been read
        /// </summary>
        event CalibrationLogReadedEventHandler CalibrationLogReaded;

        /// <summary>
        /// It occurs for ProgressBar of loading 
        /// </summary>
        event LoadProgressEventHandelr LoadProgress;

        /// <summary>
        /// Stop logs read from device
        /// </summary>
        void Stop();
    }
}
