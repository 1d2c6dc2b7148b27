/*
 * Runs a background thread that talks to a Modbus RTU board through one transport. Each pass of
 * the loop waits for the rest of a one-second period. It then sends queued parameter writes, reads
 * back those parameters and any one-off requests, and reads the subscribed parameter set. After
 * that it writes or reads the weekly program, reads a whole log if one was requested, and, while
 * monitoring is on, samples a fixed parameter list. Public methods run on the callers' threads and
 * only set flags or fill queues under synqObj; the worker thread takes them, clears them and
 * reports results through events posted with Dispatcher.BeginInvoke. Each parameter occupies two
 * 16-bit registers starting at its enum value times two, low word first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Exceptions;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Ektos.Communication.Core;
using Ektos.Communication.Modbus;
using Ektos.Communication.Modbus.DataTypes;
using Ektos.Communication.Modbus.Messages;
using NLog;

namespace Valbetra.Dornezo.Configurator.Utils
{
    public class BoardCommunicator : IBoardCommunicator, IObserver
    {
        const int TotalNumberForLoadWeekProgram = 168;
        readonly ITransport transport;
        readonly Thread thread;
        readonly WokTimeContorler wtc;
        readonly PlotTimeContorler ptc;
        /// <summary>
        /// Guards every flag, queue and subscription shared between callers and the worker thread.
        /// </summary>
        readonly object synqObj;
        SubscribParameters subscribParameterSet;
        SubscribParameters subscribParameterWrite;
        bool isCancel;
        readonly byte modbusSlaveAddres;
        readonly Dispatcher dispatcher;
        readonly List<ParameterNames> onceParams;
        readonly List<ParameterRawData> writeParams;
        readonly HistoryParser historyParser = new HistoryParser();
        readonly InformedObject[] infoObjects;
        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        readonly ParameterNames[] monitoringParameters;
        /// <summary>
        /// One slot per entry of monitoringParameters at the same index; a failed read leaves its
        /// slot as it was, so the next sample reuses the older value.
        /// </summary>
        readonly RawData[] monitoringDataBuffer;
        bool isLogBisy;
        LogReader logReader;
        LogKind logKind;
        bool isWeekReadBisy;
        /// <summary>
        /// A pending week program; while it is non-null, further WriteWeekProgram calls are
        /// ignored.
        /// </summary>
        DayProgramCollection writtenProgram;
        /// <summary>
        /// Copied into each history parser just before it parses, so a change takes effect on the
        /// next sample or history log read.
        /// </summary>
        public uint HistoryMask { get; set; } = uint.MaxValue;
        bool isMonitoring;
        /// <summary>
        /// Set by WorkRead from position 18 of the subscription and used as the current date when a
        /// history log is parsed; it stays at its default until such a read succeeds.
        /// </summary>
        DateTime boardDateTime;

        /// <summary>
        /// Creates the worker thread without starting it; DoWork starts it. The thread takes the
        /// creating thread's cultures so formatting on the worker matches the caller.
        /// </summary>
        public BoardCommunicator(ITransport transport, byte modbusSlaveAddres, Dispatcher dispatcher)
        {
            if (transport == null)
                throw new ArgumentNullException(nameof(transport));
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));

            this.transport = transport;
            this.modbusSlaveAddres = modbusSlaveAddres;
            this.dispatcher = dispatcher;
            synqObj = new object();
            // The main loop period is 1000 ms and the monitoring period is 1500 ms; both are in
            // milliseconds.
            wtc = new WokTimeContorler(1000);
            ptc = new PlotTimeContorler(1500);
            thread = new Thread(Work)
                         {
                             IsBackground = true,
                             Name = "BoardCommunicationTherad",
                             CurrentCulture = Thread.CurrentThread.CurrentCulture,
                             CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                         };
            subscribParameterSet = new SubscribParameters(new ParameterNames[0]);
            subscribParameterWrite = new SubscribParameters(new ParameterNames[0]);
            isCancel = false;
            onceParams = new List<ParameterNames>();
            writeParams = new List<ParameterRawData>();
            isMonitoring = false;
            infoObjects = new[] { new InformedObject(ApplicationEventTypes.ApplicationExit) };
            // The application-exit notification sets the same cancel flag as EndWork, so the loop
            // stops at its next check.
            infoObjects[0].Informed += (s, a) => { lock (synqObj) { isCancel = true; } };
            // The order matters to WorkMonitoring: index 0 is combined into one 32-bit value, and
            // indices 1 to 18 are passed to the history parser in this order.
            monitoringParameters = new[]
                                 {
                                     ParameterNames.TDEVC,
                                     ParameterNames.WasFeedC,
                                     ParameterNames.WasCordaC,
                                     ParameterNames.DewC,
                                     ParameterNames.DewK,
                                     ParameterNames.FlowW,
                                     ParameterNames.FeedVaporGrad,
                                     ParameterNames.VaporFeedInside,
                                     ParameterNames.VaporFeedLimit,
                                     ParameterNames.BoilerSuper,
                                     ParameterNames.CustomOut20,
                                     ParameterNames.CustomOut21,
                                     ParameterNames.CustomOut22,
                                     ParameterNames.CustomOut23,
                                     ParameterNames.RTime_T_MM,
                                     ParameterNames.VAlarmStatus,
                                     ParameterNames.AlarmCode,
                                     ParameterNames.ResponseCode,
                                     ParameterNames.CustomOut100,
                                 };
            monitoringDataBuffer = new RawData[monitoringParameters.Length];
            isWeekReadBisy = false;
            writtenProgram = null;
        }

        /// <summary>
        /// Only one log request can exist at a time: Rejected is returned until WorkLogRead
        /// finishes the current one and clears isLogBisy in its finally block, whether it succeeded
        /// or not.
        /// </summary>
        public LogReadRequestResult LoadLog(LogKind targetLogKind)
        {
            lock (synqObj)
            {
                if (isLogBisy)
                    return LogReadRequestResult.Rejected;

                logKind = targetLogKind;
                isLogBisy = true;
                return LogReadRequestResult.Accepted;
            }
        }

        /// <summary>
        /// Only program P11 is accepted; any other number throws before any state changes. A second
        /// call while a read is pending is a no-op and does not produce an extra WeekProgramReaded
        /// event.
        /// </summary>
        public void LoadWeekProgram(WeekProgramNumbers numberOfProgram)
        {
            if (numberOfProgram != WeekProgramNumbers.P11)
                throw new DornezoException("Loading of week programs except #11 not implemented. Only #11 support.");

            lock (synqObj)
            {
                if (isWeekReadBisy)
                    return;
                else
                    isWeekReadBisy = true;
            }
        }

        /// <summary>
        /// Stores a clone of the program and also requests a read. Because the loop runs
        /// WorkWeekProgWrite before WorkWeekProgRead, the WeekProgramReaded event that follows
        /// carries the values read back after the write.
        /// </summary>
        public void WriteWeekProgram(DayProgramCollection prog)
        {
            if (prog == null)
                throw new ArgumentNullException(nameof(prog));

            lock (synqObj)
            {
                if (writtenProgram != null)
                    return;
                writtenProgram = (DayProgramCollection)prog.Clone();
                isWeekReadBisy = true;
            }
        }

        /// <summary>
        /// Starts the worker thread. Thread.Start throws if it is called a second time on the same
        /// thread.
        /// </summary>
        public void DoWork()
        {
            thread.Start();
        }

        /// <summary>
        /// Only sets the flag; the current pass of the loop finishes first, and the call does not
        /// wait for the thread to end.
        /// </summary>
        public void EndWork()
        {
            lock (synqObj)
            {
                isCancel = true;
            }
        }

        /// <summary>
        /// The order of the steps is needed: WorkWrite queues the written names into onceParams, so
        /// WorkReadOnce reads them back in the same pass, and the week write comes before the week
        /// read.
        /// </summary>
        void Work()
        {
            while (true)
            {
                lock (synqObj)
                    if (isCancel)
                        break;
                // Sleeps for the rest of the period since the previous call. For example, if the
                // previous pass took 300 ms, it sleeps 700 ms; if it took 1200 ms, there is no
                // sleep.
                wtc.WhiteIfNeed();
                WorkWrite();
                WorkReadOnce();
                WorkRead();
                WorkWeekProgWrite();
                WorkWeekProgRead();
                WorkLogRead();
                WorkMonitoring();
            }
        }

        /// <summary>
        /// Reads 21 parameters, three per day. ReadParameterFromRtdb throws on any bad reply, so
        /// one failure skips the rest and raises WeekProgramReaded with null. The busy flag is
        /// checked under the lock, but the reads run outside it.
        /// </summary>
        void WorkWeekProgRead()
        {
            lock (synqObj)
            {
                if (!isWeekReadBisy)
                    return;
            }
            try
            {
                var prog = DayProgramCollection.CreateEmpty();
                var pnd1Mon = ReadParameterFromRtdb(ParameterNames.ParamP11_Mon); // P11_Mon
                var pnd2Mon = ReadParameterFromRtdb(ParameterNames.ParamP12_Mon); // P12_Mon
                var sttTMon = ReadParameterFromRtdb(ParameterNames.ParamS1_Mon); // S1_Mon
                var pnd1Tue = ReadParameterFromRtdb(ParameterNames.ParamP11_Tue); // P11_Tue
                var pnd2Tue = ReadParameterFromRtdb(ParameterNames.ParamP12_Tue); // P12_Tue
                var sttTTue = ReadParameterFromRtdb(ParameterNames.ParamS1_Tue); // S1_Tue
                var pnd1Wed = ReadParameterFromRtdb(ParameterNames.ParamP11_Wed); // P11_Wed
                var pnd2Wed = ReadParameterFromRtdb(ParameterNames.ParamP12_Wed); // P12_Wed
                var sttTWed = ReadParameterFromRtdb(ParameterNames.ParamS1_Wed); // S1_Wed
                var pnd1Thu = ReadParameterFromRtdb(ParameterNames.ParamP11_Thu); // P11_Thu
                var pnd2Thu = ReadParameterFromRtdb(ParameterNames.ParamP12_Thu); // P12_Thu
                var sttTThu = ReadParameterFromRtdb(ParameterNames.ParamS1_Thu); // S1_Thu
                var pnd1Fri = ReadParameterFromRtdb(ParameterNames.ParamP11_Fri); // P11_Fri
                var pnd2Fri = ReadParameterFromRtdb(ParameterNames.ParamP12_Fri); // P12_Fri
                var sttTFri = ReadParameterFromRtdb(ParameterNames.ParamS1_Fri); // S1_Fri
                var pnd1Sat = ReadParameterFromRtdb(ParameterNames.ParamP11_Sat); // P11_Sat
                var pnd2Sat = ReadParameterFromRtdb(ParameterNames.ParamP12_Sat); // P12_Sat
                var sttTSat = ReadParameterFromRtdb(ParameterNames.ParamS1_Sat); // S1_Sat
                var pnd1Sun = ReadParameterFromRtdb(ParameterNames.ParamP11_Sun); // P11_Sun
                var pnd2Sun = ReadParameterFromRtdb(ParameterNames.ParamP12_Sun); // P12_Sun
                var sttTSun = ReadParameterFromRtdb(ParameterNames.ParamS1_Sun); // S1_Sun

                // Each day's program is rebuilt from its two P1 values and its S1 value, in that
                // argument order.
                prog[DayOfWeek.Monday] = DayProgramUtility.Convert(pnd1Mon, pnd2Mon, sttTMon);
                prog[DayOfWeek.Tuesday] = DayProgramUtility.Convert(pnd1Tue, pnd2Tue, sttTTue);
                prog[DayOfWeek.Wednesday] = DayProgramUtility.Convert(pnd1Wed, pnd2Wed, sttTWed);
                prog[DayOfWeek.Thursday] = DayProgramUtility.Convert(pnd1Thu, pnd2Thu, sttTThu);
                prog[DayOfWeek.Friday] = DayProgramUtility.Convert(pnd1Fri, pnd2Fri, sttTFri);
                prog[DayOfWeek.Saturday] = DayProgramUtility.Convert(pnd1Sat, pnd2Sat, sttTSat);
                prog[DayOfWeek.Sunday] = DayProgramUtility.Convert(pnd1Sun, pnd2Sun, sttTSun);

                RaiseWeekProgramReaded(prog);
            }
            catch (Exception)
            {
                RaiseWeekProgramReaded(null);
            }
            finally
            {
                lock (synqObj)
                    isWeekReadBisy = false;
            }
        }

        /// <summary>
        /// Takes and clears the pending program under the lock, so a new WriteWeekProgram can be
        /// queued while this one is being sent. The days are turned into separate parameter writes;
        /// a failed write is logged and the remaining ones are still sent.
        /// </summary>
        void WorkWeekProgWrite()
        {
            DayProgramCollection writtenProg;
            lock (synqObj)
            {
                if (writtenProgram == null)
                    return;
                writtenProg = writtenProgram;
                writtenProgram = null;
            }
            var parameters = new List<ParameterRawData>();
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Monday], DayOfWeek.Monday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Tuesday], DayOfWeek.Tuesday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Wednesday], DayOfWeek.Wednesday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Thursday], DayOfWeek.Thursday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Friday], DayOfWeek.Friday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Saturday], DayOfWeek.Saturday));
            parameters.AddRange(DayProgramUtility.Convert(writtenProg[DayOfWeek.Sunday], DayOfWeek.Sunday));

            foreach (var item in parameters)
            {
                try
                {
                    WriteParameterToRtdb(item);
                }
                catch (Exception ex)
                {
                    logger.Fatal("Week program value not write to RTBD", ex);
                }
            }
        }

        /// <summary>
        /// Skips the pass unless monitoring is on and the plot timer has passed its period. It
        /// reads each monitoring parameter, decodes the buffer into one HistoryLogEntry and raises
        /// SealReaded.
        /// </summary>
        void WorkMonitoring()
        {
            lock (synqObj)
                if (!isMonitoring)
                    return;
            // With a 1000 ms loop and a 1500 ms period, sampling happens on about every second
            // pass. For example, ready at t=0, not ready at t=1000 (1000 ≤ 1500), ready at t=2000.
            if (!ptc.IsReady())
                return;
            for (var i = 0; i < monitoringParameters.Length; i++)
            {
                var item = monitoringParameters[i];
                try
                {
                    // Function 0x03, read holding registers: two registers starting at enum value
                    // × 2. For example, an enum value of 5 reads registers 10 and 11.
                    var requestBuf = new X03RtuRequestMessage(modbusSlaveAddres, new Word((int)item * 2), new Word(2)).ToBytes();
                    var parceRequestResult = MessageParser.TryParseToX03RtuResponse(transport.Send(requestBuf));
                    if (!parceRequestResult.IsException)
                    {
                        var resp = (X03RtuResponseMessage)parceRequestResult.Message;
                        // The first register returned is the low word and the second is the high
                        // word.
                        ushort lowData = (ushort)resp.RegistersData[0];
                        ushort highData = (ushort)resp.RegistersData[1];
                        monitoringDataBuffer[i] = new RawData(highData, lowData);
                    }
                    else
                        logger.Warn("Board answer parsing error.", parceRequestResult.Exception);
                }
                catch (Exception ex)
                {
                    logger.Error("Board ansver parsing error.", ex);
                }
            }
            // Index 0 becomes one value, high word shifted left 16 and OR-ed with the low word.
            // For example, high 0x0001 and low 0x0002 give 0x00010002 = 65538.
            ushort alarmLow = monitoringDataBuffer[0].Low;
            int rawDataValue = monitoringDataBuffer[0].High << 16 | alarmLow;
            historyParser.HistoryMask = HistoryMask;
            // Only slots 0 to 17 are filled from buffer indices 1 to 18 and passed on; the last
            // two slots are not used.
            var readData = new RawData[20];
            for (int i = 1; i < 19; i++)
            {
                readData[i - 1] = monitoringDataBuffer[i];
            }
            HistoryLogEntry he = historyParser.ParseEntry(rawDataValue, readData[0], readData[1], readData[2],
                                                          readData[3], readData[4], readData[5], readData[6], readData[7], readData[8], readData[9],
                                                          readData[10], readData[11], readData[12], readData[13], readData[14], readData[15], readData[16], readData[17]);
            // Raised on every sample, even when some reads failed in this pass, using the values
            // kept in the buffer.
            RaiseSealReaded(he);
        }

        /// <summary>
        /// Takes a snapshot of the write queue and clears it under the lock. It also adds every
        /// name to onceParams, even if its write later fails, so the same pass reads back what the
        /// board now holds.
        /// </summary>
        void WorkWrite()
        {
            ParameterRawData[] parToWrite;
            lock (synqObj)
            {
                if (writeParams.Count == 0)
                    return;
                parToWrite = writeParams.ToArray();
                writeParams.Clear();
                foreach (var el in parToWrite)
                {
                    onceParams.Add(el.Name);
                }
            }
            for (int i = 0; i < parToWrite.Length; i++)
            {
                try
                {
                    WriteParameterToRtdb(parToWrite[i]);
                }
                catch (Exception ex)
                {
                    logger.Fatal("Parameter value not write to RTBD", ex);
                }
            }
        }

        /// <summary>
        /// Function 0x10, write multiple registers: two registers at enum value × 2, low word
        /// first. The reply must echo the same start address and a count of 2, or a
        /// DornezoException is thrown; a parse failure rethrows the parser's exception. Callers
        /// catch and log both.
        /// </summary>
        void WriteParameterToRtdb(ParameterRawData prd)
        {
            int position = (int)prd.Name * 2;
            RawData data = prd.Data;
            var wordData = new[] { new Word(data.Low), new Word(data.High) };

            var requestWriteBuf = new X10RtuRequestMessage(modbusSlaveAddres, new Word(position), new Word(2), wordData)
                                                                            .ToBytes();
            var parceResult = MessageParser.TryParseToX10RtuResponse(transport.Send(requestWriteBuf));
            if (!parceResult.IsException)
            {
                var resp = (X10RtuResponseMessage)parceResult.Message;
                if ((int)resp.StartingAddress != position || (int)resp.OuantityOfRegisters != 2)
                    throw new DornezoException("Parameter value was not write to DB.");
            }
            else
                throw parceResult.Exception;
        }

        /// <summary>
        /// Entries whose read fails are logged and left at their default in results, but the whole
        /// array, with the same positions as parset, is still sent through ParamsDataReaded.
        /// </summary>
        void WorkReadOnce()
        {
            ParameterNames[] parset;
            lock (synqObj)
            {
                if (onceParams.Count == 0)
                    return;
                parset = onceParams.ToArray();
                onceParams.Clear();
            }
            var results = new ParameterRawData[parset.Length];
            for (int i = 0; i < parset.Length; i++)
            {
                var item = parset[i];
                try
                {
                    var requestBuf = new X03RtuRequestMessage(modbusSlaveAddres, new Word((int)item * 2), new Word(2)).ToBytes();
                    var parceRequestResult = MessageParser.TryParseToX03RtuResponse(transport.Send(requestBuf));
                    if (!parceRequestResult.IsException)
                    {
                        var resp = (X03RtuResponseMessage)parceRequestResult.Message;
                        ushort lowData = (ushort)resp.RegistersData[0];
                        ushort highData = (ushort)resp.RegistersData[1];
                        results[i] = new ParameterRawData(item, new RawData(highData, lowData));
                    }
                    else
                        logger.Warn("Board ansver parsing error.", parceRequestResult.Exception);
                }
                catch (Exception ex)
                {
                    logger.Error("Board ansver parsing error.", ex);
                }
            }
            OnParamsDataReaded(results);
        }

        /// <summary>
        /// Only the reference is taken under the lock; ParamsRead replaces the set as a whole
        /// rather than changing it.
        /// </summary>
        void WorkRead()
        {
            SubscribParameters subscriber;
            lock (synqObj)
                subscriber = subscribParameterSet;
            if ((subscriber != null) && (subscriber.Length > 0))
            {
                var results = new ParameterRawData[subscriber.Length];
                for (int i = 0; i < subscriber.Length; i++)
                {
                    var item = subscriber[i];
                    try
                    {
                        results[i] = ReadParameterFromRtdb(item);
                        // Position 18 of the subscription is treated as the board's Unix
                        // timestamp. This depends on the caller putting that parameter at that
                        // index.
                        if (i == 18)
                            boardDateTime = DateTimeConverter.UnixTimeStampToDateTime(results[i].Data.RawValue);
                        // Logs each parameter name at Info level on every pass.
                        logger.Info(item.ToString());
                    }
                    catch (Exception ex)
                    {
                        logger.Warn("Error with read parameter", ex);
                    }
                }
              OnParamsDataReaded(results);
            }
        }
        /// <summary>
        /// Uses the throwing parser, so any bad reply propagates to the caller instead of being
        /// logged here.
        /// </summary>
        ParameterRawData ReadParameterFromRtdb(ParameterNames pn)
        {
            var requestBuf = new X03RtuRequestMessage(modbusSlaveAddres, new Word((int)pn * 2), new Word(2)).ToBytes();
            var respone = MessageParser.ParseToX03RtuResponse(transport.Send(requestBuf));
            ushort lowData = (ushort)respone.RegistersData[0];
            ushort highData = (ushort)respone.RegistersData[1];

            ParameterRawData prd = new ParameterRawData(pn, new RawData(highData, lowData)); 
            return prd;
        }
        /// <summary>
        /// Runs a whole log read in one pass. It picks a reader for the requested kind, reads
        /// through the transport with progress reporting, parses the buffer with the matching
        /// parser and posts the kind-specific event.
        /// </summary>
        void WorkLogRead()
        {
            if (!isLogBisy)
                return;
            // The reader is chosen outside the try block; an unknown LogKind throws
            // ArgumentOutOfRangeException here.
            if (logReader == null)
            {
                switch (logKind)
                {
                    case LogKind.Alarm:
                        logReader = new AlarmsReader();
                        break;
                    case LogKind.History:
                        logReader = new HistoryReader();
                        break;
                    case LogKind.Calibration:
                        logReader = new CalibrationReader();
                        break;
                    case LogKind.FPCTest:
                        logReader = new FPCTestReader();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            try
            {
                var pm = new ProgressMaster();
                // Progress from the reader is posted to LoadProgress while the read runs, and the
                // handler is removed after a successful read.
                pm.ProgressChanged += RaiseLoadProgress;
                logReader.SetDevice(transport);
                logReader.ReadDataFromDevice(pm);
                pm.ProgressChanged -= RaiseLoadProgress;

                switch (logKind)
                {
                    case LogKind.Alarm:
                        var alarmsParser = new AlarmsParser();
                        Word[] alarmsInternall = logReader.GetOutBuffer();
                        var als = alarmsParser.ParseData(alarmsInternall);
                        var alHandler = AlarmLogReaded;
                        if (alHandler != null)
                        {
                            // The handler is copied into a local first, so the posted action uses
                            // the subscribers present at this moment.
                            dispatcher.BeginInvoke(new Action(() => alHandler.Invoke(this, new AlarmLogReadedEventArgs(als))));
                        }
                        break;
                    case LogKind.History:
                        // This local parser is separate from the monitoring field. It gets the
                        // current mask, and boardDateTime as its current date.
                        var historyParser = new HistoryParser();
                        historyParser.HistoryMask = HistoryMask;
                        Word[] historyParserInternall = logReader.GetOutBuffer();
                        historyParser.DateCurrent = boardDateTime;
                        var hls = historyParser.ParseData(historyParserInternall);
                        var hlHadler = HistoryLogReaded;
                        if (hlHadler != null)
                        {
                            dispatcher.BeginInvoke(new Action(() => hlHadler.Invoke(this, new HistoryLogReadedEventArgs(hls))));
                        }
                        break;
                    case LogKind.Calibration:
                        var clParser = new CalibrationParser();
                        Word[] clInternall = logReader.GetOutBuffer();
                        var cls = clParser.ParseData(clInternall);
                        var clHandler = CalibrationLogReaded;
                        if (clHandler != null)
                        {
                            dispatcher.BeginInvoke(new Action(() =>
                            clHandler.Invoke(this, new CalibrationLogReadedEventArgs(cls))));
                        }
                        break;
                    case LogKind.FPCTest:
                        var fpcTestParser = new FPCTestParser();
                        Word[] fpcTestParserInternall = logReader.GetOutBuffer();
                        var fpct = fpcTestParser.ParseData(fpcTestParserInternall);
                        var fpcHandler = FPCTestLogReaded;
                        if (fpcHandler != null)
                        {
                            dispatcher.BeginInvoke(new Action(() =>
                            fpcHandler.Invoke(this, new FPCTestLogReadedEventArgs(fpct))));
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Log data not read", ex);
            }
            finally
            {

                // Cleared in finally, so a failed read still frees the way for the next LoadLog
                // call.
                lock (synqObj)
                {
                    logReader = null;
                    isLogBisy = false;
                }
            }
        }

        /// <summary>
        /// Replaces the whole periodic subscription. An empty set, or null, stops periodic reads.
        /// </summary>
        public void ParamsRead(SubscribParameters prmSet)
        {

            lock (synqObj)
            {
                subscribParameterSet = prmSet;
            }

        }

        /// <summary>
        /// Appends to the one-off queue; a name added twice is read twice in the next pass.
        /// </summary>
        public void ParamsOnceRead(IEnumerable<ParameterNames> prms)
        {
            lock (synqObj)
            {

                onceParams.AddRange(prms);
            }
        }

        /// <summary>
        /// Queued writes are sent at the start of the next pass and then read back.
        /// </summary>
        public void ParamsWrite(IEnumerable<ParameterRawData> writeData)
        {
            lock (synqObj)
            {
                writeParams.AddRange(writeData);
            }
        }

        public void StartMonitoring()
        {
            lock (synqObj)
                isMonitoring = true;
        }

        /// <summary>
        /// Resetting the plot timer makes the first check after the next StartMonitoring ready at
        /// once.
        /// </summary>
        public void StopMonitoring()
        {
            lock (synqObj)
            {
                isMonitoring = false;
                ptc.Stop();
            }
        }

        public bool IsMonitoring
        {
            get
            {
                lock (synqObj)
                    return isMonitoring;
            }
        }
        public IEnumerable<IInformedObject> InformedObjects => infoObjects;

        /// <summary>
        /// Paces the main loop to a fixed period in milliseconds.
        /// </summary>
        internal class WokTimeContorler
        {
            readonly Stopwatch sw;
            readonly int timerange;

            public WokTimeContorler(int timerange)
            {
                this.timerange = timerange;
                this.sw = new Stopwatch();
            }

            /// <summary>
            /// The first call does not sleep because the stopwatch is not yet running. Each call
            /// then restarts timing, so the period covers one whole pass.
            /// </summary>
            public void WhiteIfNeed()
            {
                if (sw.IsRunning)
                {
                    sw.Stop();
                    long elapsed = sw.ElapsedMilliseconds;
                    if (elapsed < timerange)
                    {
                        Thread.Sleep((int)(timerange - elapsed));
                    }
                }
                sw.Reset();
                sw.Start();
            }
        }

        /// <summary>
        /// Throttles monitoring samples to one per period in milliseconds, measured from the last
        /// ready result.
        /// </summary>
        sealed class PlotTimeContorler
        {
            readonly Stopwatch sw;
            readonly int timerange;

            public PlotTimeContorler(int timerange)
            {
                this.timerange = timerange;
                this.sw = new Stopwatch();
            }

            /// <summary>
            /// The stopwatch is stopped and started again without a reset on a not-ready result, so
            /// elapsed time keeps adding up. It is reset only when ready is returned.
            /// </summary>
            public bool IsReady()
            {
                if (!sw.IsRunning)
                {
                    sw.Start();
                    return true;
                }
                else
                {
                    sw.Stop();
                    if (sw.ElapsedMilliseconds <= timerange)
                    {
                        sw.Start();
                        return false;
                    }
                    else
                    {
                        sw.Reset();
                        sw.Start();
                        return true;
                    }
                }
            }

            /// <summary>
            /// Leaves the stopwatch at zero and not running, so the next IsReady call returns true.
            /// </summary>
            public void Stop()
            {
                sw.Reset();
                sw.Stop();
            }
        }

        /// <summary>
        /// Each Raise helper copies the handler to a local and posts it with BeginInvoke, so the
        /// worker thread does not wait for subscribers.
        /// </summary>
        void RaiseSealReaded(HistoryLogEntry entry)
        {
            var handler = SealReaded;
            if (handler != null) dispatcher.BeginInvoke(new Action(() => handler.Invoke(entry)));
        }

        void RaiseWeekProgramReaded(DayProgramCollection wpc)
        {
            var hand = WeekProgramReaded;
            if (hand != null) dispatcher.BeginInvoke(new Action(() => hand.Invoke(wpc)));
        }

        void OnParamsDataReaded(IEnumerable<ParameterRawData> prd)
        {
            var hand = ParamsDataReaded;
            // ToArray runs on the dispatcher thread when the action executes and passes
            // subscribers a new array.
            if (hand != null) dispatcher.BeginInvoke(new Action(() => hand.Invoke(prd.ToArray())));
        }

        void RaiseLoadProgress(int progress)
        {
            var hand = LoadProgress;
            if (hand != null) dispatcher.BeginInvoke(new Action(() => hand.Invoke(progress)));
        }

        public event AlarmLogReadedEventHandler AlarmLogReaded;
        public event HistoryLogReadedEventHandler HistoryLogReaded;
        public event CalibrationLogReadedEventHandler CalibrationLogReaded;
        public event FPCTestLogReadedEventHandler FPCTestLogReaded;
        public event Action<DayProgramCollection> WeekProgramReaded;
        public event LoadProgressEventHandelr LoadProgress;
        public event Action<HistoryLogEntry> SealReaded;
        public event Action<ParameterRawData[]> ParamsDataReaded;
    }

    /// <summary>
    /// An ordered, read-only list of parameter names for periodic reads; position matters, because
    /// WorkRead reads index 18 as the board time.
    /// </summary>
    public class SubscribParameters : Core.Containers.ReadOnlyArray<ParameterNames>
    {
        public SubscribParameters(IEnumerable<ParameterNames> elements)
            : base(elements)
        {
        }
    }
}
