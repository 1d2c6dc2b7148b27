/*
 * Handles all Modbus RTU traffic with one board on a single background thread, while callers on
 * other threads only set flags or queue requests under a shared lock. Public methods record
 * parameter writes, one-shot reads, a subscribed read set, week program reads and writes, log
 * downloads and monitoring, and Work drains them in a fixed order once per pass. Each pass lasts
 * at least one second. Every parameter occupies two 16-bit holding registers starting at twice its
 * enum value; reads use function 03 and writes use function 16. Results reach subscribers through
 * events posted to the given Dispatcher, so handlers run on that dispatcher's thread. Nothing is
 * sent until DoWork starts the thread, and EndWork or the application-terminated notification
 * stops it at the start of the next pass.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Exceptions;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Ektos.Communication.Core;
using Ektos.Communication.Core.Exceptions;
using Ektos.Communication.Modbus;
using Ektos.Communication.Modbus.DataTypes;
using Ektos.Communication.Modbus.Messages;
using Ektos.Communication.Serial;
using NLog;


namespace Valbetra.Dornezo.Configurator.Utils
{
    public class BoardCommunicator
        : IBoardCommunicator
        , IObserver
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Modbus slave address put into every request this class builds.
        /// </summary>
        private readonly byte _modbusSlaveAddres;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Observed objects exposed through InformedObjects; the single entry sets the cancel flag
        /// when the application terminates.
        /// </summary>
        private readonly InformedObject[] _infoObjects;
        private readonly ITransport _transport;
        /// <summary>
        /// One-shot read queue, filled by ParamsOnceRead and by WorkWrite for read-back of written
        /// values, and drained by WorkReadOnce.
        /// </summary>
        private readonly List<ParameterNames> _onceParams;
        /// <summary>
        /// Pending writes; WorkWrite drains all of them on the next pass.
        /// </summary>
        private readonly List<ParameterRawData> _writeParams;
        /// <summary>
        /// Guards the flags, queues and subscription shared between caller threads and the worker
        /// thread.
        /// </summary>
        private readonly object _synqObj;
        /// <summary>
        /// Reused by WorkMonitoring for every entry; log downloads create their own parser.
        /// </summary>
        private readonly HistoryParser _historyParser = new HistoryParser();
        private readonly ParameterNames[] _monitoringParameters;
        private readonly PlotTimeContorler _ptc;
        /// <summary>
        /// One slot per monitoring parameter, kept between passes, so a failed read leaves the slot
        /// holding the value from the last successful read.
        /// </summary>
        private readonly RawData[] _monitoringDataBuffer;
        private readonly Thread _thread;
        private readonly WokTimeContorler _wtc;
        /// <summary>
        /// Set by EndWork or the termination notification, and checked only at the top of each
        /// pass.
        /// </summary>
        private bool _isCancel;
        /// <summary>
        /// True from an accepted LoadLog until WorkLogRead finishes, so only one log download runs
        /// at a time.
        /// </summary>
        private bool _isLogBisy;
        private bool _isMonitoring;
        /// <summary>
        /// Requests a week program read; WriteWeekProgram also sets it so that a written program is
        /// read back.
        /// </summary>
        private bool _isWeekReadBisy;
        /// <summary>
        /// Last RealTimeClock value seen by WorkRead, used as the reference date when parsing a
        /// downloaded history log; it stays default until the clock has been read through a
        /// subscription.
        /// </summary>
        private DateTime _boardDateTime;
        /// <summary>
        /// Pending program copy; a non-null value means a write is queued, and further
        /// WriteWeekProgram calls are ignored.
        /// </summary>
        private DayProgramCollection _writtenProgram;
        private LogKind _logKind;
        private LogReader _logReader;
        /// <summary>
        /// Current subscription, replaced as a whole by ParamsRead and read again on every pass.
        /// </summary>
        private SubscribParameters _subscribParameterSet;
        private SubscribParameters _subscribParameterWrite;

        /// <summary>
        /// Bit mask passed to both history parsers; by default all 32 bits are set.
        /// </summary>
        public uint HistoryMask { get; set; } = UInt32.MaxValue;

        public BoardCommunicator(ITransport transport,
                                 byte modbusSlaveAddres,
                                 Dispatcher dispatcher)
        {
            if (transport == null) throw new ArgumentNullException(nameof(transport));
            if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));

            _transport = transport;
            _modbusSlaveAddres = modbusSlaveAddres;
            _dispatcher = dispatcher;

            _synqObj = new object();

            // Paces the worker loop so each pass takes at least 1000 ms.
            _wtc = new WokTimeContorler(1000);
            // Limits monitoring reads to one per 1500 ms window; with 1000 ms passes that is about
            // every second pass.
            _ptc = new PlotTimeContorler(1500);

            // The thread is created here but only started by DoWork; as a background thread it
            // does not keep the process alive, and it takes the creating thread's cultures.
            _thread = new Thread(Work)
                      {
                          IsBackground = true,
                          Name = "BoardCommunicationTherad",
                          CurrentCulture = Thread.CurrentThread.CurrentCulture,
                          CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                      };
            // An empty subscription, so WorkRead does nothing until ParamsRead supplies a set.
            _subscribParameterSet = new SubscribParameters(new ParameterNames[] {});
            _subscribParameterWrite = new SubscribParameters(new ParameterNames[] { });
            _isCancel = false;
            _onceParams = new List<ParameterNames>();
            _writeParams = new List<ParameterRawData>();
            _isMonitoring = false;

            _infoObjects = new[] { new InformedObject(ApplicationEventTypes.AppTerminated) };
            // The handler runs on whichever thread informs the object, hence the lock around the
            // flag.
            _infoObjects[0].Informed += (s, a) =>
                                        {
                                            lock (_synqObj)
                                            {
                                                _isCancel = true;
                                            }
                                        };
            // Order matters: index 0 must be RealTimeClock, which WorkMonitoring turns into the
            // sequence number, and indexes 1 to 18 are passed by position to ParseEntry.
            _monitoringParameters = new[]
                                    {
                                        ParameterNames.RealTimeClock,
                                        ParameterNames.ControlActual1,
                                        ParameterNames.ControlActual2,
                                        ParameterNames.RangeTempActual1,
                                        ParameterNames.RangeTempActual2,
                                        ParameterNames.DataForTIUStatus,
                                        ParameterNames.UValveActualStep,
                                        ParameterNames.LeftUValveActualStep,
                                        ParameterNames.RightUValveActualStep,
                                        ParameterNames.UValveActualPosition,
                                        ParameterNames.SPTempActual1,
                                        ParameterNames.SPTempActual2,
                                        ParameterNames.ActiveSPTemp1,
                                        ParameterNames.ActiveSPTemp2,
                                        ParameterNames.Pressure,
                                        ParameterNames.ValveStatus,
                                        ParameterNames.ValveDesignType,
                                        ParameterNames.EMPGain,
                                        ParameterNames.PressureRaw
                                    };
            _monitoringDataBuffer = new RawData[_monitoringParameters.Length];
            _isWeekReadBisy = false;
            _writtenProgram = null;
        }

        /// <summary>
        /// Accepts a log download only when none is running; a later pass of WorkLogRead serves it,
        /// and after Rejected the caller must ask again once the current download ends.
        /// </summary>
        public LogReadRequestResult LoadLog(LogKind targetLogKind)
        {
            lock (_synqObj)
            {
                if (_isLogBisy)
                {
                    return LogReadRequestResult.Rejected;
                }

                _logKind = targetLogKind;
                _isLogBisy = true;
                return LogReadRequestResult.Accepted;
            }
        }

        /// <summary>
        /// Only program P11 is supported, and any other number throws before any state changes. A
        /// request made while a read is already pending is silently merged into it.
        /// </summary>
        public void LoadWeekProgram(WeekProgramNumbers numberOfProgram)
        {
            if (numberOfProgram != WeekProgramNumbers.P11)
            {
                throw new DornezoException("Loading of week programs except #11 not implemented. Only #11 support.");
            }

            lock (_synqObj)
            {
                if (_isWeekReadBisy)
                {
                    return;
                }
                _isWeekReadBisy = true;
            }
        }

        /// <summary>
        /// Stores a clone, so later changes by the caller do not affect what is sent. While an
        /// earlier write is still pending, the call is ignored without error. Setting the read flag
        /// makes the worker read the program back right after writing it, because WorkWeekProgWrite
        /// runs before WorkWeekProgRead in the same pass; the read-back arrives through
        /// WeekProgramReaded.
        /// </summary>
        public void WriteWeekProgram(DayProgramCollection prog)
        {
            if (prog == null)
            {
                throw new ArgumentNullException(nameof(prog));
            }
            lock (_synqObj)
            {
                if (_writtenProgram != null)
                {
                    return;
                }
                _writtenProgram = (DayProgramCollection)prog.Clone();
                _isWeekReadBisy = true;
            }
        }

        /// <summary>
        /// Starts the worker; a second call throws from Thread.Start.
        /// </summary>
        public void DoWork()
        {
            _thread.Start();
        }

        /// <summary>
        /// Only requests cancellation; the current pass, including any sleeps in it, finishes
        /// first, and the thread is not joined.
        /// </summary>
        public void EndWork()
        {
            lock (_synqObj)
            {
                _isCancel = true;
            }
        }

        /// <summary>
        /// Log events are raised only after a successful read and parse, through the dispatcher.
        /// </summary>
        public event AlarmLogReadedEventHandler AlarmLogReaded;

        public event HistoryLogReadedEventHandler HistoryLogReaded;

        public event CalibrationLogReadedEventHandler CalibrationLogReaded;

        public event FPCTestLogReadedEventHandler FPCTestLogReaded;

        /// <summary>
        /// Raised with null when any part of the week program read fails.
        /// </summary>
        public event Action<DayProgramCollection> WeekProgramReaded;

        public event LoadProgressEventHandelr LoadProgress;

        /// <summary>
        /// Raised once per monitoring pass with an entry built from live values.
        /// </summary>
        public event Action<HistoryLogEntry> SealReaded;

        public event Action<ParameterRawData[]> ParamsDataReaded;

        /// <summary>
        /// Replaces the whole subscription; the set is read on every pass until it is replaced, and
        /// a null or empty set stops periodic reading.
        /// </summary>
        public void ParamsRead(SubscribParameters prmSet)
        {
            lock (_synqObj)
            {
                _subscribParameterSet = prmSet;
            }
        }

        /// <summary>
        /// Appends to the one-shot queue; duplicates are kept and read twice.
        /// </summary>
        public void ParamsOnceRead(IEnumerable<ParameterNames> prms)
        {
            lock (_synqObj)
            {
                _onceParams.AddRange(prms);
            }
        }

        /// <summary>
        /// Appends writes; each written parameter is also read back once in the same pass.
        /// </summary>
        public void ParamsWrite(IEnumerable<ParameterRawData> writeData)
        {
            lock (_synqObj)
            {
                _writeParams.AddRange(writeData);
            }
        }

        public void StartMonitoring()
        {
            lock (_synqObj)
            {
                _isMonitoring = true;
            }
        }

        /// <summary>
        /// Resetting the plot timer makes the first monitoring pass after the next StartMonitoring
        /// run at once.
        /// </summary>
        public void StopMonitoring()
        {
            lock (_synqObj)
            {
                _isMonitoring = false;
                _ptc.Stop();
            }
        }

        public bool IsMonitoring
        {
            get
            {
                lock (_synqObj)
                {
                    return _isMonitoring;
                }
            }
        }

        public IEnumerable<IInformedObject> InformedObjects => _infoObjects;

        /// <summary>
        /// The sequence is copied on the dispatcher thread when the event runs; entries for failed
        /// reads are null.
        /// </summary>
        private void OnParamsDataReaded(IEnumerable<ParameterRawData> prd)
        {
            // The handler is captured before the check, so a concurrent unsubscribe cannot null it
            // between the test and the call.
            var handler = ParamsDataReaded;
            if (handler != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => handler.Invoke(prd.ToArray())));
            }
        }

        private void RaiseLoadProgress(int progress)
        {
            var handler = LoadProgress;
            if (handler != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => handler.Invoke(progress)));
            }
        }

        private void RaiseSealReaded(HistoryLogEntry entry)
        {
            var handler = SealReaded;
            if (handler != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => handler.Invoke(entry)));
            }
        }

        private void RaiseWeekProgramReaded(DayProgramCollection wpc)
        {
            var handler = WeekProgramReaded;
            if (handler != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => handler.Invoke(wpc)));
            }
        }

        /// <summary>
        /// Reads one parameter with a function 03 request for two registers starting at twice its
        /// enum value; for example, a parameter whose value is 10 occupies registers 20 and 21.
        /// Unlike the monitoring and one-shot paths, it uses the throwing parser, so transport or
        /// protocol errors propagate to the caller.
        /// </summary>
        private ParameterRawData ReadParameterFromRtdb(ParameterNames pn)
        {
            // Read message parameters preparing
            var startRegister = new Word((int)pn * 2);
            var quantity = new Word(2);
            // Create request
            var request = new X03RtuRequestMessage(_modbusSlaveAddres, startRegister, quantity);
            // Repeack request to byte massive
            var oa = request.ToBytes();
            // Send request, and receive response as raw bytes.
            var ri = _transport.Send(oa);
            // Parse raw bytes to response message
            var response = MessageParser.ParseToX03RtuResponse(ri);
            // The first register becomes the second RawData argument, mirroring
            // WriteParameterToRtdb, which sends Low in the first register and High in the second.
            var rawData1 = (ushort)response.RegistersData[0];
            var rawData2 = (ushort)response.RegistersData[1];

            return new ParameterRawData(pn, new RawData(rawData2, rawData1));
        }

        /// <summary>
        /// Each pass first checks cancellation, then waits out the rest of the 1000 ms slot, then
        /// runs every task once. The order is relied on: writes queue read-backs that WorkReadOnce
        /// serves in the same pass, WorkRead refreshes the board clock used later by history
        /// parsing, and a week program write comes before its read-back.
        /// </summary>
        private void Work()
        {
            while (true)
            {
                lock (_synqObj)
                {
                    if (_isCancel)
                    {
                        break;
                    }
                }

                _wtc.WhiteIfNeed();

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
        /// Runs on the worker thread once LoadLog has set the busy flag.
        /// </summary>
        private void WorkLogRead()
        {
            if (!_isLogBisy) return;

            if (_logReader == null)
            {
                // The reader type follows the requested kind; an unknown kind throws.
                switch (_logKind)
                {
                    case LogKind.Alarm:
                        _logReader = new AlarmsReader();
                        break;
                    case LogKind.History:
                        _logReader = new HistoryReader();
                        break;
                    case LogKind.Calibration:
                        _logReader = new CalibrationReader();
                        break;
                    case LogKind.FPCTest:
                        _logReader = new FPCTestReader();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            try
            {
                var pm = new ProgressMaster();
                // Progress reported by the reader is forwarded to LoadProgress on the dispatcher.
                pm.ProgressChanged += RaiseLoadProgress;

                _logReader.SetDevice(_transport);
                _logReader.ReadDataFromDevice(pm);

                pm.ProgressChanged -= RaiseLoadProgress;

                // Parsing uses the same kind that chose the reader, so each branch parses the
                // reader's buffer and raises its own event.
                switch (_logKind)
                {
                    case LogKind.Alarm:
                        var ap = new AlarmsParser();
                        var data1 = _logReader.GetOutBuffer();
                        var entryA = ap.ParseData(data1);

                        var ahandler = AlarmLogReaded;
                        if (ahandler != null)
                        {
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action(() => ahandler.Invoke(this, new AlarmLogReadedEventArgs(entryA))));
                        }

                        break;
                    case LogKind.History:
                        var hp = new HistoryParser();
                        hp.HistoryMask = HistoryMask;
                        var data2 = _logReader.GetOutBuffer();
                        // The reference date is the board clock last read through a subscription,
                        // as kept by WorkRead.
                        hp.DateCurrent = _boardDateTime;
                        var entryH = hp.ParseData(data2);

                        var hhadler = HistoryLogReaded;
                        if (hhadler != null)
                        {
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action(() => hhadler.Invoke(this, new HistoryLogReadedEventArgs(entryH))));
                        }
                        break;
                    case LogKind.Calibration:
                        var clp = new CalibrationParser();
                        var data3 = _logReader.GetOutBuffer();
                        var entryC = clp.ParseData(data3);

                        var chandler = CalibrationLogReaded;
                        if (chandler != null)
                        {
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action(() => chandler.Invoke(this, new CalibrationLogReadedEventArgs(entryC))));
                        }
                        break;
                    case LogKind.FPCTest:
                        var fp = new FPCTestParser();
                        var data4 = _logReader.GetOutBuffer();
                        var entryF = fp.ParseData(data4);

                        var fhandler = FPCTestLogReaded;
                        if (fhandler != null)
                        {
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action(() => fhandler.Invoke(this, new FPCTestLogReadedEventArgs(entryF))));
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is only logged; no completion event fires, so
                // subscribers get nothing for that request.
                Logger.Error("Log data not read", ex);
            }
            finally
            {
                // Clearing the reader and the flag lets LoadLog accept the next request, even
                // after a failure.
                lock (_synqObj)
                {
                    _logReader = null;
                    _isLogBisy = false;
                }
            }
        }

        /// <summary>
        /// Runs only while monitoring is on and the plot timer reports that its window has passed.
        /// It reads all monitoring parameters one by one, then builds one history-style entry from
        /// them and raises SealReaded.
        /// </summary>
        private void WorkMonitoring()
        {
            lock (_synqObj)
            {
                if (!_isMonitoring)
                {
                    return;
                }
            }

            if (!_ptc.IsReady())
            {
                return;
            }

            // Read messages from rtbd...

            for (int i = 0; i < _monitoringParameters.Length; i++)
            {
                var pn = _monitoringParameters[i];
                try
                {
                    // The same two-register function 03 request as ReadParameterFromRtdb, but with
                    // the non-throwing parser, so one bad answer only skips that slot.
                    var bytes = new X03RtuRequestMessage(_modbusSlaveAddres, new Word((int)pn * 2), new Word(2)).ToBytes();
                    var rb = _transport.Send(bytes);
                    var pr = MessageParser.TryParseToX03RtuResponse(rb);

                    if (!pr.IsException)
                    {
                        var response = (X03RtuResponseMessage)pr.Message;
                        var rawData1 = (ushort)response.RegistersData[0];
                        var rawData2 = (ushort)response.RegistersData[1];
                        _monitoringDataBuffer[i] = new RawData(rawData2, rawData1);
                    }
                    else
                    {
                        Logger.Warn("Board answer parsing error.", pr.Exception);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Board ansver parsing error.", ex);
                }
            }

            // Slot 0 holds RealTimeClock, and its two halves are joined into one 32-bit number;
            // for example, High 0x0001 and Low 0x0002 give 0x00010002.
            var seqnum1 = _monitoringDataBuffer[0].Low;
            var seqnum = (_monitoringDataBuffer[0].High << 16) | seqnum1;
            _historyParser.HistoryMask = HistoryMask;


            // Slots 1 to 18 shift down by one, so dataForTIU[0] is ControlActual1 and
            // dataForTIU[17] is PressureRaw; the last two elements of the 20-slot array are not
            // passed.
            var dataForTIU = new RawData[20];
            for (int j = 1; j < _monitoringDataBuffer.Length; j++)
            {
                dataForTIU[j - 1] = _monitoringDataBuffer[j];
            }
            var entry = _historyParser.ParseEntry(
                seqnum,
                dataForTIU[0],
                dataForTIU[1],
                dataForTIU[2],
                dataForTIU[3],
                dataForTIU[4],
                dataForTIU[5],
                dataForTIU[6],
                dataForTIU[7],
                dataForTIU[8],
                dataForTIU[9],
                dataForTIU[10],
                dataForTIU[11],
                dataForTIU[12],
                dataForTIU[13],
                dataForTIU[14],
                dataForTIU[15],
                dataForTIU[16],
                dataForTIU[17]);

            RaiseSealReaded(entry);
        }

        /// <summary>
        /// Takes the subscription reference under the lock and reads the board outside it, so a
        /// concurrent ParamsRead takes effect only on the next pass.
        /// </summary>
        private void WorkRead()
        {
            SubscribParameters sp;
            lock (_synqObj)
            {
                sp = _subscribParameterSet;
            }

            if (sp == null || sp.Length == 0)
            {
                return;
            }

            var pdv = new ParameterRawData[sp.Length];
            // A failed read is logged and leaves a null in that slot; the array still goes out
            // with every position, so index i always matches sp[i].
            for (int i = 0; i < sp.Length; i++)
            {
                var pn = sp[i];
                try
                {
                    pdv[i] = ReadParameterFromRtdb(pn);

                    // Keeps the board clock for history log parsing.
                    if (pn == ParameterNames.RealTimeClock)
                    {
                        _boardDateTime = DateTimeConverter.UnixTimeStampToDateTime(pdv[i].Data.RawValue);
                    }
                    Logger.Info(pn.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Warn("Error with read parameter", ex);
                }
            }
            OnParamsDataReaded(pdv);
        }

        /// <summary>
        /// Copies and clears the queue under the lock, then talks to the board without holding it,
        /// so callers can keep queuing in the meantime.
        /// </summary>
        private void WorkReadOnce()
        {
            ParameterNames[] parameters;
            lock (_synqObj)
            {
                if (_onceParams.Count == 0)
                {
                    return;
                }
                // Create local request parameters copy
                parameters = _onceParams.ToArray();
                // Clear read queue
                _onceParams.Clear();
            }

            // Results keep queue order, and failed entries stay null.
            var ret = new ParameterRawData[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var pn = parameters[i];
                                
                try
                {
                    // Read message parameters preparing
                    var startRegister = new Word((int)pn * 2);
                    var quantity = new Word(2);

                    // Create request
                    var request = new X03RtuRequestMessage(_modbusSlaveAddres, startRegister, quantity);

                    // Repeack request to byte massive
                    var oa = request.ToBytes();
                    // Send request, and receive response as raw bytes.
                    var ri = _transport.Send(oa);
                    // Parse raw bytes to response message
                    var pr = MessageParser.TryParseToX03RtuResponse(ri);

                    if (!pr.IsException)
                    {
                        var response = (X03RtuResponseMessage)pr.Message;
                        var rawData1 = (ushort)response.RegistersData[0];
                        var rawData2 = (ushort)response.RegistersData[1];

                        ret[i] = new ParameterRawData(pn, new RawData(rawData2, rawData1));
                    }
                    else
                    {
                        Logger.Warn("Board ansver parsing error.", pr.Exception);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Board ansver parsing error.", ex);
                }
            }

            OnParamsDataReaded(ret);
        }

        /// <summary>
        /// Reads the 21 start parameters, three per day, and turns each day's three values into one
        /// day program.
        /// </summary>
        private void WorkWeekProgRead()
        {
            lock (_synqObj)
            {
                if (!_isWeekReadBisy)
                {
                    return;
                }
            }

            try
            {
                var wpc = DayProgramCollection.CreateEmpty();

                var raw_pn_MS = ReadParameterFromRtdb(ParameterNames.TPMSStart);
                var raw_pn_MT = ReadParameterFromRtdb(ParameterNames.TPMTStart);
                var raw_pn_MU = ReadParameterFromRtdb(ParameterNames.TPMUStart);
                var raw_pn_TS = ReadParameterFromRtdb(ParameterNames.TPTSStart);
                var raw_pn_TT = ReadParameterFromRtdb(ParameterNames.TPTTStart);
                var raw_pn_TU = ReadParameterFromRtdb(ParameterNames.TPTUStart);
                var raw_pn_WS = ReadParameterFromRtdb(ParameterNames.TPWSStart);
                var raw_pn_WT = ReadParameterFromRtdb(ParameterNames.TPWTStart);
                var raw_pn_WU = ReadParameterFromRtdb(ParameterNames.TPWUStart);
                var raw_pn_HS = ReadParameterFromRtdb(ParameterNames.TPHSStart);
                var raw_pn_HT = ReadParameterFromRtdb(ParameterNames.TPHTStart);
                var raw_pn_HU = ReadParameterFromRtdb(ParameterNames.TPHUStart);
                var raw_pn_FS = ReadParameterFromRtdb(ParameterNames.TPFSStart);
                var raw_pn_FT = ReadParameterFromRtdb(ParameterNames.TPFTStart);
                var raw_pn_FU = ReadParameterFromRtdb(ParameterNames.TPFUStart);
                var raw_pn_ZS = ReadParameterFromRtdb(ParameterNames.TPZSStart);
                var raw_pn_ZT = ReadParameterFromRtdb(ParameterNames.TPZTStart);
                var raw_pn_ZU = ReadParameterFromRtdb(ParameterNames.TPZUStart);
                var raw_pn_NS = ReadParameterFromRtdb(ParameterNames.TPNSStart);
                var raw_pn_NT = ReadParameterFromRtdb(ParameterNames.TPNTStart);
                var raw_pn_NU = ReadParameterFromRtdb(ParameterNames.TPNUStart);

                wpc[DayOfWeek.Monday] = DayProgramUtility.Convert(raw_pn_MS, raw_pn_MT, raw_pn_MU);
                wpc[DayOfWeek.Tuesday] = DayProgramUtility.Convert(raw_pn_TS, raw_pn_TT, raw_pn_TU);
                wpc[DayOfWeek.Wednesday] = DayProgramUtility.Convert(raw_pn_WS, raw_pn_WT, raw_pn_WU);
                wpc[DayOfWeek.Thursday] = DayProgramUtility.Convert(raw_pn_HS, raw_pn_HT, raw_pn_HU);
                wpc[DayOfWeek.Friday] = DayProgramUtility.Convert(raw_pn_FS, raw_pn_FT, raw_pn_FU);
                wpc[DayOfWeek.Saturday] = DayProgramUtility.Convert(raw_pn_ZS, raw_pn_ZT, raw_pn_ZU);
                wpc[DayOfWeek.Sunday] = DayProgramUtility.Convert(raw_pn_NS, raw_pn_NT, raw_pn_NU);

                RaiseWeekProgramReaded(wpc);
            }
            catch (Exception)
            {
                // A failure on any of the 21 reads discards the whole program and raises
                // WeekProgramReaded with null, so subscribers must handle null.
                RaiseWeekProgramReaded(null);
            }
            finally
            {
                // The flag is cleared in every outcome, so a new LoadWeekProgram is accepted
                // afterwards.
                lock (_synqObj)
                {
                    _isWeekReadBisy = false;
                }
            }
        }

        /// <summary>
        /// Takes and clears the pending program under the lock, so WriteWeekProgram can accept a
        /// new program while this one is being sent.
        /// </summary>
        private void WorkWeekProgWrite()
        {
            DayProgramCollection wr;
            lock (_synqObj)
            {
                if (_writtenProgram == null)
                {
                    return;
                }
                wr = _writtenProgram;
                _writtenProgram = null;
            }

            // Each day is expanded into its parameter writes, in Monday-to-Sunday order.
            var writeList = new List<ParameterRawData>();
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Monday], DayOfWeek.Monday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Tuesday], DayOfWeek.Tuesday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Wednesday], DayOfWeek.Wednesday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Thursday], DayOfWeek.Thursday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Friday], DayOfWeek.Friday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Saturday], DayOfWeek.Saturday));
            writeList.AddRange(DayProgramUtility.Convert(wr[DayOfWeek.Sunday], DayOfWeek.Sunday));

            // A failed write is logged and skipped; the remaining values are still sent and
            // nothing is retried, so the board may hold a partly written program, which the
            // read-back that follows will show.
            foreach (var pr in writeList)
            {
                try
                {
                    WriteParameterToRtdb(pr);
                }
                catch (Exception e)
                {
                    Logger.Fatal("Week program value not write to RTBD", e);
                }
            }
        }

        /// <summary>
        /// Sends queued writes. If the batch holds DIParameter402 and it is written with a nonzero
        /// value, the batch is split: everything up to and including that parameter is sent, the
        /// worker sleeps 10 s, and the rest is sent afterwards.
        /// </summary>
        private void WorkWrite()
        {
            var isDefroset = false;

            ParameterRawData[] writeParams;
            lock (_synqObj)
            {
                if (_writeParams.Count == 0)
                {
                    return;
                }
                // Create local request parameters copy
                writeParams = _writeParams.ToArray();
                // Clear read queue
                _writeParams.Clear();

                // Every written name is queued for read-back, so WorkReadOnce, which runs next in
                // the same pass, reports the values the board holds, whether or not the write
                // succeeded.
                foreach (var pr in writeParams)
                {
                    _onceParams.Add(pr.Name);
                }

                if ((writeParams.Any(p => p.Name == ParameterNames.DIParameter402)))
                {
                    isDefroset = true;
                }
            }

            var i = 0;
            // i is declared outside the loop so that the second loop resumes where this one
            // stopped.
            for (i = 0; i < writeParams.Length; i++)
            {
                try
                {
                    WriteParameterToRtdb(writeParams[i]);

                    if (writeParams[i].Name == ParameterNames.DIParameter402)
                    {
                        if (writeParams[i].Data.RawValue != 0)
                        {
                            // break skips the loop's own increment, so i is moved past
                            // DIParameter402 here. For example, with [A, DIParameter402=1, B], the
                            // first loop writes A and DIParameter402 and leaves i at 2, and B is
                            // written after the pause.
                            i++;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed write, DIParameter402 included, is logged and the loop goes on to
                    // the next entry.
                    Logger.Fatal("Parameter value not write to RTBD. Parameter name " + writeParams[i].Name + " " + e.Message, e);
                }
            }

            if (isDefroset)
            {
                // The whole worker thread blocks here, so no other task, monitoring read or
                // cancellation check runs during these 10 s.
                System.Threading.Thread.Sleep(10000);
                
                for (; i < writeParams.Length; i++)
                {
                    try
                    {
                        WriteParameterToRtdb(writeParams[i]);
                    }
                    catch (Exception e)
                    {
                        Logger.Fatal(
                            "Parameter value not write to RTBD. Parameter name " + writeParams[i].Name + " " +
                            e.Message, e);
                    }
                }    
            }


        }

        /// <summary>
        /// Writes one parameter with function 16 into the same two registers the reads use, Low
        /// first and then High, and checks the echoed start address and register count. A mismatch
        /// throws DornezoException, and a protocol error rethrows the parser's exception, so
        /// callers must catch.
        /// </summary>
        private void WriteParameterToRtdb(ParameterRawData prd)
        {
            var pn = (int)prd.Name;
            var data = prd.Data;


            // Write message parameters preparing

            var startRegister = new Word(pn * 2);
            var quantity = new Word(2);

            Word[] not_need_in_name_sherlock = new Word[2];
            not_need_in_name_sherlock[0] = new Word(data.Low);
            not_need_in_name_sherlock[1] = new Word(data.High);

            // Create request
            var request = new X10RtuRequestMessage(_modbusSlaveAddres,
                                                   startRegister,
                                                   quantity,
                                                   not_need_in_name_sherlock);

            // Repeack request to byte massive
            var oa = request.ToBytes();
            // Send request, and receive response as raw bytes.
            var ri = _transport.Send(oa);
            // Parse raw bytes to response message
            var pr = MessageParser.TryParseToX10RtuResponse(ri);

            if (!pr.IsException)
            {
                var response = (X10RtuResponseMessage)pr.Message;
                // For example, a parameter whose value is 10 must echo start address 20 and
                // quantity 2.
                if ((int)response.StartingAddress != pn * 2 || (int)response.OuantityOfRegisters != 2)
                {
                    throw new DornezoException("Parameter value was not write to DB.");
                }
            }
            else
            {
                throw pr.Exception;
            }
        }

        /// <summary>
        /// Keeps each worker pass at least the given length, measured from the previous call.
        /// </summary>
        internal class WokTimeContorler
        {
            private readonly int _timerange;
            private readonly Stopwatch _sw;

            public WokTimeContorler(int timerange)
            {
                _timerange = timerange;
                _sw = new Stopwatch();
            }

            /// <summary>
            /// The first call only starts timing. Later calls sleep for whatever is left of the
            /// range: with 1000 ms and 300 ms spent since the previous call, it sleeps 700 ms, and
            /// after 1200 ms it does not sleep. Timing restarts after the sleep, so the next
            /// measurement covers only the work done in the pass.
            /// </summary>
            public void WhiteIfNeed()
            {
                if (_sw.IsRunning)
                {
                    _sw.Stop();
                    var timeToWait = _sw.ElapsedMilliseconds;
                    if (timeToWait < _timerange)
                    {
                        Thread.Sleep((int)(_timerange - timeToWait));
                    }
                }
                _sw.Reset();
                _sw.Start();
            }
        }

        /// <summary>
        /// Decides whether enough time has passed for another monitoring read.
        /// </summary>
        private sealed class PlotTimeContorler
        {
            private readonly int _timerange;
            private readonly Stopwatch _sw;

            public PlotTimeContorler(int timerange)
            {
                _timerange = timerange;
                _sw = new Stopwatch();
            }

            /// <summary>
            /// When the stopwatch is stopped, it starts timing and returns true at once. Otherwise
            /// it pauses the stopwatch to read it: within the range it resumes without a reset and
            /// returns false, so time keeps adding up; past the range it restarts from zero and
            /// returns true. With 1500 ms and 1000 ms passes, it returns true at 0, false at 1000
            /// and true at 2000.
            /// </summary>
            public bool IsReady()
            {
                if (!_sw.IsRunning)
                {
                    _sw.Start();
                    return true;
                }

                _sw.Stop();
                if (_sw.ElapsedMilliseconds <= _timerange)
                {
                    _sw.Start();
                    return false;
                }
                _sw.Reset();
                _sw.Start();
                return true;
            }

            /// <summary>
            /// Reset leaves the stopwatch stopped at zero elapsed, so the next IsReady starts fresh
            /// and returns true.
            /// </summary>
            public void Stop()
            {
                _sw.Reset();
                _sw.Stop();
            }
        }
    }
}
