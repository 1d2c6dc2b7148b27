using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Incapsulates bord commination process(...)
    /// </summary>
    public interface IBoardCommunicator
    {
        /// <summary>
        /// Do something in special thread
        /// </summary>
        void DoWork();

        /// <summary>
        /// End "DoWork" implementation
        /// </summary>
        void EndWork();

        /// <summary>
        /// Write param values in to board
        /// </summary>        
        void ParamsWrite(IEnumerable<ParameterRawData> writeData);

        /// <summary>
        /// Start params reading for polling process
        /// </summary>
        /// <param name="prmSet">parameters to read</param>        
        void ParamsRead(SubscribParameters prmSet);

        /// <summary>
        /// Start read params once
        /// </summary>
        /// <param name="prms">parameters to read</param>
        void ParamsOnceRead(IEnumerable<ParameterNames> prms);

        /// <summary>
        /// Indicates, that parameters are being polled from board
        /// </summary>
        bool IsMonitoring { get; }

        /// <summary>
        /// What parameters will be read in the next request
        /// </summary>
        uint HistoryMask { get; set; }

        /// <summary>
        /// Start param value monitoring cycle
        /// </summary>
        void StartMonitoring();

        /// <summary>
        /// Stop param value monitoring cycle
        /// </summary>
        void StopMonitoring();

        /// <summary>
        /// Load week program from board
        /// </summary>
        /// <param name="numberOfProgram">Week program number</param>
        void LoadWeekProgram(WeekProgramNumbers numberOfProgram);

        /// <summary>
        /// Write week program to board
        /// </summary>
        /// <param name="prog">Week program to write</param>
        void WriteWeekProgram(DayProgramCollection prog);

        /// <summary>
        /// Load data from board
        /// </summary>
        /// <param name="logKind">What data to load</param>
        /// <returns>Whether the read request has been accepted</returns>
        LogReadRequestResult LoadLog(LogKind logKind);

        /// <summary>
        /// Occurs every time period of bord monitoring
        /// </summary>
        event System.Action<ParameterRawData[]> ParamsDataReaded;

        /// <summary>
        /// Occurs when week program data arrive
        /// </summary>
        event Action<DayProgramCollection> WeekProgramReaded;

        /// <summary>
        /// It occurs when alarms have been read
        /// </summary>
        event AlarmLogReadedEventHandler AlarmLogReaded;

        /// <summary>
        /// It occurs when Calibration have been read
        /// </summary>
        event CalibrationLogReadedEventHandler CalibrationLogReaded;

        /// <summary>
        /// It occurs when history log entry have been read
        /// </summary>
        event HistoryLogReadedEventHandler HistoryLogReaded;

        /// <summary>
        /// It occurs when FPCTest log entry have been read
        /// </summary>
        event FPCTestLogReadedEventHandler FPCTestLogReaded;

        /// <summary>
        /// It occurs for ProgressBar of loading 
        /// </summary>
        event LoadProgressEventHandelr LoadProgress;

        /// <summary>
        /// Occurs every time when new seal data is readed
        /// </summary>
        event Action<Rtdb.Logs.HistoryLogEntry> SealReaded;
    }
}
