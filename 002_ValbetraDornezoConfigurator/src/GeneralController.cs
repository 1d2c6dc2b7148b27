/*
 * Connects a configurator's view models to a board communicator and a shared real-time database,
 * so user actions become parameter writes and board data flows back to the views. The constructor
 * resolves the database and builds a DataManager over it. Init then does the following: it picks a
 * serial Modbus communicator or a demo one, hands the DataManager to the view models, turns UI
 * events into reads and writes, and routes DataManager and communicator events to view updates.
 * Log and week-program loads report start, progress and stop through the INotifier resolved from
 * the container. Init must run before any view event fires, because the handlers use the
 * communicator it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Models.Boards;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Ektos.Communication.Modbus.Transports;
using Ektos.Communication.Serial;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using NLog;
using Settings = Valbetra.Dornezo.Configurator.Properties.Settings;
using MB = Ektos.Communication.Modbus;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>
    ///     Class controller with central objects allocation and logic.
    /// </summary>
    public class GeneralController
    {
        /// <summary>
        /// Model layer over _rtdb. The view models listed in Init receive this same instance, and
        /// its Changed events drive the handlers wired there.
        /// </summary>
        private readonly DataManager _dataManager;
        private readonly IConfiguratorViewModel _confVm;
        /// <summary>
        /// BoardCmnParamsDataReaded stores every value read from the board here. The DataManager is
        /// built over this same instance.
        /// </summary>
        private readonly RealTimeDataBase _rtdb;
        /// <summary>
        /// Not readonly, and null until Init runs InitBoardMode or InitDemoMode. The event lambdas
        /// in Init read this field when they fire, not when they are subscribed.
        /// </summary>
        private IBoardCommunicator _boardCmn;

        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="cvm">Conf vm.</param>
        public GeneralController(IConfiguratorViewModel cvm)
        {
            // Fails fast on a missing view model, before the container is touched.
            if (cvm == null)
            {
                throw new ArgumentNullException("cvm");
            }

            _confVm = cvm;

            _rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            _dataManager = new DataManager(_rtdb);
        }

        /// <summary>
        /// Starts a session: resets the DataManager, records account and mode, creates the
        /// communicator for the mode, connects the views, and then starts polling. The mode switch
        /// comes first because every later subscription to _boardCmn needs the communicator. An
        /// unknown mode throws before any handler is attached. In Board and FactoryReset modes,
        /// device must be non-null because its Port is read.
        /// </summary>
        public void Init(AppWorkMode mode,Account curAccount, DeviceDescriptor device)
        {
            _dataManager.Init();
            _dataManager.AppInfo.Account = curAccount;
            _dataManager.AppInfo.Mode = mode;

            // Board and FactoryReset share the serial setup. Only Demo marks the board info view
            // as demo, which the SystemID handler checks later.
            switch (mode)
            {
                case AppWorkMode.Board:
                case AppWorkMode.FactoryReset:
                    InitBoardMode(device.Port);
                    break;
                case AppWorkMode.Demo:
                    InitDemoMode();
                    _confVm.MainTabViewModel.BoardInfoViewModal.DemoMode = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }

            // Fallback when no device is given. It equals the threshold below, so the list updates
            // are skipped.
            var fwVersion = "277";
            if (device != null)
            {
                // Removing the dots turns the dotted version into one integer. For example,
                // "2.7.6" becomes "276", and since 276 < 277 the list updates run.
                fwVersion = device.FirmwareVersion.Replace(".", "");
            }

            int convertedFWVersion = 0;
            // The TryParse result is not checked. An unparsable version leaves 0, which is below
            // 277, so the lists are updated as for old firmware.
            Int32.TryParse(fwVersion, out convertedFWVersion);
            if (convertedFWVersion < 277)
            {
                // The list updates for firmware below 277 run before SetDepending hands the
                // DataManager to these view models.
                _confVm.SettingsViewModel.UpdateList();
                _confVm.TestsViewModel.UpdateList();
            }
            // depending configuration
            _confVm.SettingsViewModel.WeekProgramEditorViewModel.SetDepending(_dataManager);
            // Every view model in this block gets the same DataManager, so they all observe one
            // set of parameter values.
            _confVm.DatabaseViewModel.SetDepending(_dataManager);
            _confVm.AlarmsBarViewModel.SetDepending(_dataManager);
            _confVm.MainTabViewModel.DiagramViewModel.SetDepending(_dataManager);
            _confVm.MainTabViewModel.BoardInfoViewModal.SetDepending(_dataManager);
            _confVm.SettingsViewModel.SetDepending(_dataManager);
            _confVm.SettingsViewModel.NetworkSettingsViewModel.SetDepending(_dataManager);
            _confVm.SettingsViewModel.Afterheat.SetDepending(_dataManager);
            _confVm.SettingsViewModel.FireDumper.SetDepending(_dataManager);
            _confVm.SettingsViewModel.Bypass.SetDepending(_dataManager);
            if (convertedFWVersion < 277)
            {
                // Runs before House.SetDepending below, keeping the same order as the earlier
                // settings and tests list updates.
                _confVm.SettingsViewModel.House.Updatelist();
            }

            _confVm.SettingsViewModel.House.SetDepending(_dataManager);
            _confVm.SettingsViewModel.ExternalOverride.SetDepending(_dataManager);            
            _confVm.SettingsViewModel.AutoSetpoint.SetDepending(_dataManager);
            _confVm.SettingsViewModel.Defrost.SetDepending(_dataManager);
            _confVm.SettingsViewModel.Defrost.SetDepending(_dataManager);
            _confVm.SettingsViewModel.NightMode.SetDepending(_dataManager);
            _confVm.SettingsViewModel.ComfortTemperature.SetDepending(_dataManager);
            _confVm.PlotViewModel.SetDepending(_dataManager);
            _confVm.TestsViewModel.SetDepending(_dataManager);
            _confVm.TestsViewModel.Bypass.SetDepending(_dataManager);
            _confVm.TestsViewModel.Preheater.SetDepending(_dataManager);
            _confVm.TestsViewModel.FireDamper.SetDepending(_dataManager);
            _confVm.ManualCalibrationViewModel.SetDepending(_dataManager);
            _confVm.CalibrationViewModel.SetDepending(_dataManager);
            _confVm.GeneralInformationViewModel.SetDepending(_dataManager);

            #region init events handling

            // A database read requests every value of ParameterNames once and then recomputes the
            // exhaust flow on the calibration page. The values read reach the database through
            // BoardCmnParamsDataReaded.
            _confVm.DatabaseViewModel.ReadRequest += () =>
                {
                    _boardCmn.ParamsOnceRead((ParameterNames[])(Enum.GetValues(typeof(ParameterNames))));
                    _confVm.CalibrationViewModel.ChangeExFlow();
                };

            // Write requests from the database, settings and upgrade pages pass their parameter
            // sets to the communicator unchanged.
            _confVm.DatabaseViewModel.WriteRequest += wps => _boardCmn.ParamsWrite(wps);

            _confVm.SettingsViewModel.WriteRequest += wps => _boardCmn.ParamsWrite(wps);

            _confVm.SoftwareUpgradeViewModel.WriteRequest += wps => _boardCmn.ParamsWrite(wps);

            // The upgrade page does not read from the communicator directly. It triggers the
            // database page's own read.
            _confVm.SoftwareUpgradeViewModel.ReadRequest += () => _confVm.DatabaseViewModel.ReadParams();

            // The current account's role is copied to the pages that use it. This class sets it
            // once here and never updates it.
            _confVm.GeneralInformationViewModel.Role = curAccount.Role;
            _confVm.SettingsViewModel.House.Role = curAccount.Role;
            _confVm.ManualCalibrationViewModel.Role = curAccount.Role;
            _confVm.TestsViewModel.Preheater.Role = curAccount.Role;

            // Reads only the two bench airflow values, SUT first and then EUT.
            _confVm.ManualCalibrationViewModel.RequestReadCurrentBoardSpeed +=
                () =>
                    _boardCmn.ParamsOnceRead(ParameterNames.BenchCurrentSUTAirFlow,
                        ParameterNames.BenchCurrentEUTAirFlow);

            // Entering manual calibration writes the Commission command to ConfigurationControl.
            // Exit below writes the same command.
            _confVm.ManualCalibrationViewModel.Enter += () => _boardCmn.ParamsWrite(new ParameterRawData(
                ParameterNames.ConfigurationControl, RtdbDataConverter.ToRaw((uint)BoardCommandsEnum.Commission)));

            // Leaving writes the Commission command again and then rewrites the house settings
            // taken from the house view, so the command goes out before those values.
            _confVm.ManualCalibrationViewModel.Exit +=
                () =>
                {
                    _boardCmn.ParamsWrite(new ParameterRawData(
                        ParameterNames.ConfigurationControl, RtdbDataConverter.ToRaw((uint)BoardCommandsEnum.Commission)));
                    _boardCmn.ParamsWrite(_confVm.SettingsViewModel.House.GetRtdbData());
                };

            // The shown flows are written as a pair in one call, exhaust first and then supply.
            _confVm.ManualCalibrationViewModel.FlowChanged += (ex, sup) => _boardCmn.ParamsWrite(new[]
                {
                    new ParameterRawData(ParameterNames.Exhaust_Flow_Shown, RtdbDataConverter.ToRaw(ex)),
                    new ParameterRawData(ParameterNames.Supply_Flow_Shown, RtdbDataConverter.ToRaw(sup))
                });

            // The alarm chosen in the alarms bar is converted and written to AcknowledgeAlarm.
            _confVm.AlarmsBarViewModel.AcknowledjeLastActiveAlarmRequest +=
                alarm => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.AcknowledgeAlarm,
                    RtdbDataConverter.ToRaw(alarm)));

            // The arguments arrive as (exhaust, supply), but the array writes the supply speed
            // first. Both are cast to uint before conversion.
            _confVm.ManualCalibrationViewModel.SpeedChanged +=
                (ex, sup) => _boardCmn.ParamsWrite(new[]
                    {
                        new ParameterRawData(
                            ParameterNames.ReferenceSupplyFanSpeed, RtdbDataConverter.ToRaw((uint)sup)),
                        new ParameterRawData(
                            ParameterNames.ReferenceExhaustFanSpeed, RtdbDataConverter.ToRaw((uint)ex))
                    });

            // Exhaust goes to the EUT bench flow and supply to the SUT bench flow, the same
            // pairing the RequestReadCurrentBoardSpeed read uses.
            _confVm.ManualCalibrationViewModel.RefValsChanged +=
                (ex, sup) => _boardCmn.ParamsWrite(new[]
                    {
                        new ParameterRawData(ParameterNames.BenchCurrentEUTAirFlow,
                            RtdbDataConverter.ToRaw((uint)ex)),
                        new ParameterRawData(ParameterNames.BenchCurrentSUTAirFlow,
                            RtdbDataConverter.ToRaw((uint)sup))
                    });

            // The arguments are (step, speed). The speed is written before the step number, in the
            // same call.
            _confVm.CalibrationViewModel.RequestWriteData += (n, s) => _boardCmn.ParamsWrite(new[]
                {
                    new ParameterRawData(ParameterNames.CalibrationFanSpeed, RtdbDataConverter.ToRaw(s)),
                    new ParameterRawData(ParameterNames.CalibrationStepN, RtdbDataConverter.ToRaw(n))
                });

            // Starts calibration in several steps. It clears both fan-speed OK flags and sets
            // supply calibration to 1 with exhaust at 0. After 2 s it sets exhaust calibration to
            // 1, then waits 2.5 s more. These sleeps block the thread that raised the event for
            // 4.5 s in total.
            _confVm.CalibrationViewModel.InitStart += () =>
                {
                    _boardCmn.ParamsWrite(new[]
                        {
                            new ParameterRawData(ParameterNames.CalibrationExhaust, RtdbDataConverter.ToRaw(0)),
                            new ParameterRawData(ParameterNames.CalibrationSupply, RtdbDataConverter.ToRaw(1)),
                            new ParameterRawData(ParameterNames.CalExFanSpeed_OK, RtdbDataConverter.ToRaw(0)),
                            new ParameterRawData(ParameterNames.CalSupFanSpeed_OK, RtdbDataConverter.ToRaw(0))
                        });
                    Thread.Sleep(2000);
                    _boardCmn.ParamsWrite(new ParameterRawData(
                        ParameterNames.CalibrationExhaust, RtdbDataConverter.ToRaw(1)));
                    Thread.Sleep(2500);
                };

            // Writes 1 to SeekExOffsetUCalibration, then blocks the raising thread for 2.5 s
            // before returning.
            _confVm.CalibrationViewModel.WeekStart += () =>
                {
                    _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.SeekExOffsetUCalibration, RtdbDataConverter.ToRaw(1)));
                    Thread.Sleep(2500);
                };

            // The selected record's time is converted to a Unix timestamp and written to
            // SelectedLogRecordTime.
            _confVm.AlarmLogViewModel.AcknowledgeSelected += time =>
                {
                    _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.SelectedLogRecordTime,
                        RtdbDataConverter.ToRaw(time.ConvertToUnixTimestamp())));
                };

            // Erasing writes the value 2 to RequestLogOperation.
            _confVm.AlarmLogViewModel.EraseSelected += () => _boardCmn.ParamsWrite(new ParameterRawData(
                ParameterNames.RequestLogOperation, RtdbDataConverter.ToRaw(2)));

            // Before applying the new mode, the handler checks the board's current state. In
            // Installer, Fireplace or Summer state it first writes the Commission, Temperature or
            // SummerFrostProtk command and waits 1.5 s. In any other state it writes the new mode
            // at once. For example, in Summer state there are two writes 1.5 s apart, and the
            // second carries ms cast to uint.
            _confVm.MainTabViewModel.BoardInfoViewModal.ModeChanged += ms =>
                {
                    if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Installer)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint) BoardCommandsEnum.Commission)));
                        Thread.Sleep(1500);
                    }
                    else if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Fireplace)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint) BoardCommandsEnum.Temperature)));
                        Thread.Sleep(1500);
                    }
                    else if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Summer)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint) BoardCommandsEnum.SummerFrostProtk)));
                        Thread.Sleep(1500);                        
                    }

                    _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                        RtdbDataConverter.ToRaw((uint) ms)));
                };

            // Same state-dependent sequence as ModeChanged, used for mode changes made from the
            // diagram.
            _confVm.MainTabViewModel.DiagramViewModel.TakeMode += ms =>
                {
                    if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Installer)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint)BoardCommandsEnum.Commission)));
                        Thread.Sleep(1500);
                    }
                    else if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Fireplace)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint)BoardCommandsEnum.Temperature)));
                        Thread.Sleep(1500);
                    }
                    else if (_dataManager.CurrentBLState.Value == BoardBusinessLogicStates.Summer)
                    {
                        _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                            RtdbDataConverter.ToRaw((uint)BoardCommandsEnum.SummerFrostProtk)));
                        Thread.Sleep(1500);
                    }

                    _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.ConfigurationControl,
                        RtdbDataConverter.ToRaw((uint)ms)));
                };

            // The chosen date and time are converted and written to the Clock parameter.
            _confVm.MainTabViewModel.BoardInfoViewModal.DateTimeChanged +=
                dt => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.Clock,
                    RtdbDataConverter.ToRaw(dt)));

            // The week program number is cast to uint before conversion.
            _confVm.MainTabViewModel.BoardInfoViewModal.WeekProgramChanged +=
                wp => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.WeekProgram,
                    RtdbDataConverter.ToRaw((uint)wp)));

            // Unlike the neighboring handlers, this value produces its own raw data through
            // GetParamData instead of RtdbDataConverter.
            _confVm.MainTabViewModel.BoardInfoViewModal.FanSpeedMaxInDemandTempChanged +=
                value => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.MaxInDemandTimerSpeedId,
                    value.GetParamData()));
            // The regular and summer bypass limits go to separate parameters, Bypass_TMax and
            // SummerBypass_TMax.
            _confVm.MainTabViewModel.BoardInfoViewModal.BypassTMaxChanged +=
                value => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.Bypass_TMax,
                    RtdbDataConverter.ToRaw(value)));
            _confVm.MainTabViewModel.BoardInfoViewModal.BypassSummerTMaxChanged +=
                value => _boardCmn.ParamsWrite(new ParameterRawData(ParameterNames.SummerBypass_TMax,
                    RtdbDataConverter.ToRaw(value)));

            // One maximum speed value is written to both SummerSpeed and FPCMaxDutyCycle in a
            // single call.
            _confVm.MainTabViewModel.BoardInfoViewModal.MaxSpeedChanged +=
                dt => _boardCmn.ParamsWrite(new []{
                    new ParameterRawData(ParameterNames.SummerSpeed,
                    RtdbDataConverter.ToRaw(dt)),
                    new ParameterRawData(ParameterNames.FPCMaxDutyCycle,
                    RtdbDataConverter.ToRaw(dt))
                });

            // Resetting writes 1 to Reset_Filter_Timers.
            _confVm.MainTabViewModel.BoardInfoViewModal.ResetFilterTime +=
                () => _boardCmn.ParamsWrite(new ParameterRawData(
                    ParameterNames.Reset_Filter_Timers, RtdbDataConverter.ToRaw(1)));
            // A reset clears the put-in-operation date: 0 reads back as "not put in operation".
            _confVm.MainTabViewModel.BoardInfoViewModal.ExploitationDateTimeReset +=
                () => _boardCmn.ParamsWrite(new ParameterRawData(
                    ParameterNames.StartExploitationDateStamp, RtdbDataConverter.ToRaw(0)));

            // Save and restore requests from the diagram, settings and board info pages are
            // forwarded as they are. Restoring defaults is simply a write of the supplied values.
            _confVm.MainTabViewModel.DiagramViewModel.SaveRequest += 
                prd => _boardCmn.ParamsWrite(prd);

            _confVm.SettingsViewModel.SaveRequest += prd => _boardCmn.ParamsWrite(prd);
            _confVm.BoardInfoViewModal.SaveRequest += prd => _boardCmn.ParamsWrite(prd);
            _confVm.SettingsViewModel.RestoreToDefaults += prd => _boardCmn.ParamsWrite(prd);

            // Load requests read the listed parameters once. The values come back through
            // BoardCmnParamsDataReaded like any other read.
            _confVm.SettingsViewModel.LoadRequest += pns => _boardCmn.ParamsOnceRead(pns);
            _confVm.BoardInfoViewModal.LoadRequest += pns => _boardCmn.ParamsOnceRead(pns);

            // The week program 11 save and load use named methods because both are gated by the
            // WP11SettingIgnore setting.
            _confVm.SettingsViewModel.SaveWp11Request += OnSettingsViewModelOnSaveRequest;
            _confVm.SettingsViewModel.LoadWp11Request += OnSettingsViewModelOnLoadRequest;
            // The week program editor follows the house page's housing kind.
            _confVm.SettingsViewModel.House.HousingKindChanged += _confVm.SettingsViewModel.BoardInfoViewModal.UpdateProgramm11BySocial;
            // The test pages read on demand and write the chosen test type unchanged.
            _confVm.TestsViewModel.LoadRequest += pns => _boardCmn.ParamsOnceRead(pns);
            _confVm.TestsViewModel.Bypass.SetTestType += prd => _boardCmn.ParamsWrite(prd);            
            _confVm.TestsViewModel.Preheater.SetTestType += prd => _boardCmn.ParamsWrite(prd);
            _confVm.TestsViewModel.FireDamper.SetTestType += prd => _boardCmn.ParamsWrite(prd);
            // Toggling watch starts or stops live monitoring through OnPlotWatchChanged.
            _confVm.PlotViewModel.WatchChanged += OnPlotWatchChanged;
            _confVm.PlotViewModel.SaveRequest += prd => _boardCmn.ParamsWrite(prd);
            _confVm.PlotViewModel.LoadRequest += pns => _boardCmn.ParamsOnceRead(pns);
            _confVm.PlotViewModel.RestoreToDefaults += prd => _boardCmn.ParamsWrite(prd);
            _confVm.DemandModeViewModel.WriteParameters += prd => _boardCmn.ParamsWrite(prd);

            // In demo mode only manual calibration is shown. Otherwise the chained assignment
            // shows automatic calibration exactly when SystemID reports the Servoflow component,
            // and manual calibration in the other case. For example, with Servoflow present,
            // CalibrationViewModel becomes visible and ManualCalibrationViewModel is hidden.
            _dataManager.SystemID.Changed += () =>
            {
                if (_confVm.MainTabViewModel.BoardInfoViewModal.DemoMode)
                {
                    _confVm.ManualCalibrationViewModel.IsVisible = true;
                    _confVm.CalibrationViewModel.IsVisible = false;
                }
                else
                {
                    _confVm.ManualCalibrationViewModel.IsVisible = !(_confVm.CalibrationViewModel.IsVisible =
                        _dataManager.SystemID.CheckComponent(BoardComponents.Servoflow));
                }
                // The upgrade page gets the SystemID on every change, in demo and board mode
                // alike.
                _confVm.SoftwareUpgradeViewModel.SystemID = _dataManager.SystemID;
            };

            // The firmware version reaches the upgrade page both as formatted text and as the raw
            // uint.
            _dataManager.FirmwareVer.Changed += () =>
            {
                _confVm.SoftwareUpgradeViewModel.FirmwareVersion = _dataManager.FirmwareVer.Value.GetFirmvareVersion();
                _confVm.SoftwareUpgradeViewModel.UintFirmwareVersion = _dataManager.FirmwareVer.Value;
            };

            _dataManager.HAC1FirmwareVersion.Changed += () =>
            {
                _confVm.SoftwareUpgradeViewModel.HAC1Version = _dataManager.HAC1FirmwareVersion.Value.GetHAC1FirmvareVersion();

            };

            // HAC1 presence for the upgrade page is taken from the Components value through
            // CheckComponent.
            _dataManager.Components.Changed += () =>
            {
                _confVm.SoftwareUpgradeViewModel.HAC1IsPresent = _dataManager.Components.CheckComponent(BoardComponents.Hac1);
            };

            // A change in Hac1Components refreshes the main firmware fields in the same way as the
            // FirmwareVer handler.
            _dataManager.Hac1Components.Changed += () =>
            {
                _confVm.SoftwareUpgradeViewModel.FirmwareVersion = _dataManager.FirmwareVer.Value.GetFirmvareVersion();
                _confVm.SoftwareUpgradeViewModel.UintFirmwareVersion = _dataManager.FirmwareVer.Value;

            };

            // Keeps the communicator's history mask in step with HistoryRecordMask whenever that
            // value changes.
            _dataManager.HistoryRecordMask.Changed += () =>
            {
                _boardCmn.HistoryMask = _dataManager.HistoryRecordMask.Value;
            };

            // These subscriptions need _boardCmn, so they come after the mode switch. Progress and
            // log-read events feed the load notifications and the views.
            _boardCmn.LoadProgress += readerLogsManager_LoadProgress;
            _boardCmn.AlarmLogReaded += ReaderLogsManagerAlarmLogReaded;
            _boardCmn.CalibrationLogReaded += ReaderLogsManagerCalibrationLogReaded;
            _boardCmn.HistoryLogReaded += ReaderLogsManagerHistoryLogReaded;
            _boardCmn.FPCTestLogReaded += ReaderLogsManagerFPCTestLogReaded;
            _boardCmn.SealReaded += OnSealReaded;
            _boardCmn.WeekProgramReaded += OnBoardCmnOnWeekProgramReaded;

            _confVm.AlarmLogViewModel.LoadRequestCommand += AlarmLogViewModelLoadRequestCommand;
            _confVm.PlotViewModel.LoadRequestCommand += PlotViewModelLoadRequestCommand;
            // Before the calibration log is loaded, FPC_Duty_Cycle is read once and the raising
            // thread waits 1.2 s.
            _confVm.CalibrationViewModel.LoadRequestCommand += args =>
                {
                    _boardCmn.ParamsOnceRead(ParameterNames.FPC_Duty_Cycle);
                    Thread.Sleep(1200);
                    CalibrationViewModelLoadRequestCommand(args);
                };
            _confVm.SettingsViewModel.FireDumper.LoadRequestCommand += FPCTestLogViewModelLoadRequestCommand;
            #endregion

            // Startup order: register the polled list, request one read of every parameter,
            // request week program 11, then start the communicator with DoWork.
            SubscribeToPoll();
            _boardCmn.ParamsOnceRead((ParameterNames[])Enum.GetValues(typeof(ParameterNames)));
            RequestLoadWeekProgram();
            _boardCmn.DoWork();
            // The session with the board (or the demo) is open from here on.
            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.SessionStarted, new InformedEventArgs());
        }

        /// <summary>
        /// Each log load sets RequestResult from LoadLog. OnLoadLogStarted announces a start only
        /// if the request was accepted, and the matching read event later sends LoadStop.
        /// </summary>
        private void AlarmLogViewModelLoadRequestCommand(LoadRequestCommandEventArgs args)
        {
            args.RequestResult = _boardCmn.LoadLog(LogKind.Alarm);

            OnLoadLogStarted(args, TargetLoadTypes.Alarms);
        }

        /// <summary>
        /// Stores each raw value read from the board into the database, in array order. An empty
        /// array changes nothing.
        /// </summary>
        private void BoardCmnParamsDataReaded(ParameterRawData[] parameterRawDatas)
        {
            foreach (var raw in parameterRawDatas)
            {
                _rtdb.SetNewData(raw);
            }
        }

        /// <summary>
        /// Loads the calibration log and announces it as CalibrationData.
        /// </summary>
        private void CalibrationViewModelLoadRequestCommand(LoadRequestCommandEventArgs args)
        {
            args.RequestResult = _boardCmn.LoadLog(LogKind.Calibration);

            OnLoadLogStarted(args, TargetLoadTypes.CalibrationData);
        }

        /// <summary>
        /// Loads the FPC test log for the fire damper page and announces it as FPCTest.
        /// </summary>
        private void FPCTestLogViewModelLoadRequestCommand(LoadRequestCommandEventArgs args)
        {
            args.RequestResult = _boardCmn.LoadLog(LogKind.FPCTest);

            OnLoadLogStarted(args, TargetLoadTypes.FPCTest);
        }

        /// <summary>
        /// Builds the serial path in three layers: a port wrapper for the named port, a Modbus
        /// transport over it, and a BoardCommunicator created with the constant 1 and the view's
        /// Dispatcher.
        /// </summary>
        private void InitBoardMode(string portName)
        {
            var serialPort = new SerialPortWrapper
            {
                PortName = portName
            };
            // Both status views follow the port's state changes.
            serialPort.StateChanged += _confVm.GeneralInformationViewModel.UpdateTransportState;
            serialPort.StateChanged += _confVm.BoardInfoViewModal.UpdateTransportState;

            var boardCommunicator = new BoardCommunicator
            (
                new ModbusSerialTransport(serialPort), 1, _confVm.Dispatcher
            );
            _boardCmn = boardCommunicator;
            
            // Values read in board mode reach the database only through this handler. Without it
            // they would not be stored.
            _boardCmn.ParamsDataReaded += BoardCmnParamsDataReaded;
            // The status bar shows the board name the session reads; the demo sets its own.
            _dataManager.BoardName.Changed += () => { _confVm.GeneralInformationViewModel.BoardName = _dataManager.BoardName.Value; };

            // Registers the communicator as an observer on the container's action distributor.
            var ad = InstanceManager.Container.Resolve<IActionDistributor>() as ActionDistributor;
            ad.RegisterObserver(boardCommunicator);
        }

        /// <summary>
        /// Demo mode uses the demo communicator with the same data handler, a board name from
        /// resources and an empty serial number. The board-mode BoardName handler is not attached
        /// here.
        /// </summary>
        private void InitDemoMode()
        {
            _boardCmn = new DemoBoradCommunicator();
            _boardCmn.ParamsDataReaded += BoardCmnParamsDataReaded;

            _confVm.GeneralInformationViewModel.BoardName = Resources.General_DemoName;
            _confVm.GeneralInformationViewModel.BoardSerialNumber = string.Empty;
        }

        /// <summary>
        /// A null week program leaves the editor untouched, but LoadStop is still sent, so the load
        /// started in RequestLoadWeekProgram or the save path is closed.
        /// </summary>
        private void OnBoardCmnOnWeekProgramReaded(DayProgramCollection wp)
        {
            if (wp != null)
            {
                _confVm.SettingsViewModel.BoardInfoViewModal.UpdateWeekProgramEditorDataFromBoard(wp);                
            }
            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
        }

        /// <summary>
        /// Only an Accepted result raises LoadStart with the given target. Any other result sends
        /// no notification.
        /// </summary>
        private static void OnLoadLogStarted(LoadRequestCommandEventArgs args, TargetLoadTypes target)
        {
            if (args.RequestResult == LogReadRequestResult.Accepted)
            {
                InstanceManager.Container.Resolve<INotifier>()
                    .Notify(ApplicationEventTypes.LoadStart, new LoadStartedEventArgs(target));
            }
        }

        /// <summary>
        /// Toggles live monitoring: stops it if it is running, and otherwise clears both charts and
        /// starts it, so each watch begins with empty charts.
        /// </summary>
        private void OnPlotWatchChanged()
        {
            if (_boardCmn.IsMonitoring)
            {
                _boardCmn.StopMonitoring();
            }
            else
            {
                _confVm.PlotViewModel.Chart.Clear();
                _confVm.PlotViewModel.ChartLive.Clear();
                _boardCmn.StartMonitoring();
            }
        }

        /// <summary>
        /// Each seal record from the communicator is added to the plot.
        /// </summary>
        private void OnSealReaded(HistoryLogEntry obj)
        {
            _confVm.PlotViewModel.UpdateChart(obj);
        }

        /// <summary>
        /// A reload goes through the same gated path as the startup load.
        /// </summary>
        private void OnSettingsViewModelOnLoadRequest()
        {
            RequestLoadWeekProgram();
        }

        /// <summary>
        /// When WP11SettingIgnore is false, announces a week-program load and writes program 11 as
        /// built by the editor. When it is true, nothing is written or announced.
        /// </summary>
        private void OnSettingsViewModelOnSaveRequest()
        {
            if (!Settings.Default.WP11SettingIgnore)
            {
                InstanceManager.Container.Resolve<INotifier>()
                    .Notify(ApplicationEventTypes.LoadStart, new LoadStartedEventArgs(TargetLoadTypes.WEEKPROGRAM));
                _boardCmn.WriteWeekProgram(_confVm.SettingsViewModel.BoardInfoViewModal.WeekProgramEditorViewModel.GetWeek11Program());
            }
        }

        /// <summary>
        /// Loads the history log for the plot and announces it as DiagramValues.
        /// </summary>
        private void PlotViewModelLoadRequestCommand(LoadRequestCommandEventArgs args)
        {
            args.RequestResult = _boardCmn.LoadLog(LogKind.History);

            OnLoadLogStarted(args, TargetLoadTypes.DiagramValues);
        }

        /// <summary>
        /// Forwards the communicator's progress value unchanged to the notifier.
        /// </summary>
        private void readerLogsManager_LoadProgress(int progress)
        {
            InstanceManager.Container.Resolve<INotifier>()
                .Notify(ApplicationEventTypes.LoadProgressChanged, new LoadProgressChangedEventArgs(progress));
        }

        /// <summary>
        /// Each log-read handler hands the storage to its view and then sends LoadStop, ending the
        /// load announced in OnLoadLogStarted.
        /// </summary>
        private void ReaderLogsManagerAlarmLogReaded(object sender, DeviceLogsManager.AlarmLogReadedEventArgs arg)
        {
            _confVm.AlarmLogViewModel.UpdateLogData(arg.Storage);

            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
        }

        /// <summary>
        /// Calibration storage goes to the calibration page before LoadStop.
        /// </summary>
        private void ReaderLogsManagerCalibrationLogReaded(object sender, DeviceLogsManager.CalibrationLogReadedEventArgs arg)
        {
            _confVm.CalibrationViewModel.UpdateLogData(arg.Storage);

            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
        }

        /// <summary>
        /// FPC test storage goes to the fire damper page before LoadStop.
        /// </summary>
        private void ReaderLogsManagerFPCTestLogReaded(object sender, DeviceLogsManager.FPCTestLogReadedEventArgs arg)
        {
            _confVm.SettingsViewModel.FireDumper.UpdateLogData(arg.Storage);

            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
        }

        /// <summary>
        /// History storage goes to the plot before LoadStop.
        /// </summary>
        private void ReaderLogsManagerHistoryLogReaded(object sender, DeviceLogsManager.HistoryLogReadedEventArgs arg)
        {
            _confVm.PlotViewModel.UpdateLogData(arg.Storage);

            InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
        }

        /// <summary>
        /// Skipped when WP11SettingIgnore is true. Otherwise LoadStart is sent before the request,
        /// and OnBoardCmnOnWeekProgramReaded sends the matching LoadStop.
        /// </summary>
        private void RequestLoadWeekProgram()
        {
            if (!Settings.Default.WP11SettingIgnore)
            {
                InstanceManager.Container.Resolve<INotifier>()
                    .Notify(ApplicationEventTypes.LoadStart, new LoadStartedEventArgs(TargetLoadTypes.WEEKPROGRAM));            
                _boardCmn.LoadWeekProgram(WeekProgramNumbers.P11);
            }
        }

        /// <summary>
        /// Registers the parameters the communicator reads periodically: a fixed list plus the
        /// names in the PeriodicallyReadingParameters setting.
        /// </summary>
        private void SubscribeToPoll()
        {
            var subscribeList = new List<ParameterNames>
            {
                ParameterNames.OpMode,
                ParameterNames.Alarms_1,
                ParameterNames.Alarms_2,
                ParameterNames.Alarms_3,
                ParameterNames.Alarms_4,
                ParameterNames.Alarms_5,
                ParameterNames.Options,
                ParameterNames.EnableOptions,
                ParameterNames.OptionStatus,
                ParameterNames.OptionStatus3,
                ParameterNames.BoardVariant,
                ParameterNames.MajorFirmwareVersion,
                ParameterNames.MinorFirmwareVersion,
                ParameterNames.BuildFirmwareVersion,
                ParameterNames.SystemID,
                ParameterNames.Components,
                ParameterNames.Hac1Components,
                ParameterNames.HistoryRecordMask,
                ParameterNames.Hac1FirmwareVersion,
                ParameterNames.CurrentDateTime,
                ParameterNames.WeekProgram,
                ParameterNames.WeekProgramDay,
                ParameterNames.Away,
                ParameterNames.Exhaust_Filter_Timer,
                ParameterNames.Supply_Filter_Timer,
                ParameterNames.FPC_On_Date,
                ParameterNames.FPC_Off_Date,
                ParameterNames.StdAlarmLogCount,
                ParameterNames.FPCAlarmCount,
                ParameterNames.Bypass_TMax,
                ParameterNames.T_Supply_Fahrenheit,
                ParameterNames.T_Install,
                ParameterNames.LastActiveAlarm,
                ParameterNames.SummerSetPoint_CON,
                ParameterNames.CalibrationSupply,
                ParameterNames.HistoryLogCount,
                ParameterNames.FPCTestLogCount,
                ParameterNames.CalibrationStepN,
                ParameterNames.FPC_Duty_Cycle,
                ParameterNames.CalSupOffsetU_OK,
                ParameterNames.CalExOffsetU_OK,
                ParameterNames.CalExFanSpeed_OK,
                ParameterNames.Supply_Flow_Shown,
                ParameterNames.Exhaust_Flow_Shown,
                ParameterNames.Hf1MajorFirmwareVersion,
                ParameterNames.Hf1MinorFirmwareVersion,
                ParameterNames.Hf1BuildFirmwareVersion,
                ParameterNames.Hf1BoardVariant,
                ParameterNames.FanSpeed,
                ParameterNames.Humidity,
                ParameterNames.T_Room,
                ParameterNames.NightModeState,
                ParameterNames.DefrostState,
                ParameterNames.ExternalOverrideState,
                ParameterNames.AutoSetpointState,
                ParameterNames.HouseType,
                ParameterNames.SummerBypass_TMax,
                ParameterNames.Exhaust_Fan_Speed,
                ParameterNames.Supply_Fan_Speed,
                ParameterNames.FPC_element,
                // What the board changes on its own and the main, tests and calibration tabs
                // show through their DataManager handlers.
                ParameterNames.RamIdxT1,
                ParameterNames.RamIdxT2,
                ParameterNames.RamIdxT3,
                ParameterNames.RamIdxT4,
                ParameterNames.RamIdxT5,
                ParameterNames.CO2,
                ParameterNames.HACCO2Val,
                ParameterNames.VOC,
                ParameterNames.IDxUnitMode,
                ParameterNames.CurrentBLState,
                ParameterNames.IsHeatRecovery,
                ParameterNames.BypassActualState,
                ParameterNames.ActiveComponets,
                ParameterNames.FilterRemainingTime,
                ParameterNames.FilterValue,
                ParameterNames.FilterTimer,
                ParameterNames.FilterDirtinessDegree,
                ParameterNames.FilterAlarm,
                ParameterNames.WeeklyServoIsBad,
                ParameterNames.ParamsWrite_MonitoringAlarm,
                ParameterNames.WorkTime,
                ParameterNames.WorkTimeUnsafe,
                ParameterNames.StartExploitationDateStamp,
                ParameterNames.RamIdxHygrostatSignal,
                ParameterNames.HALLeft,
                ParameterNames.HALRight,
                ParameterNames.RamBypassTestTimeout,
                ParameterNames.prmPreheaterTestType,
                ParameterNames.RamPreheaterTestTimeout,
                ParameterNames.PreheaterDutyCycle,
                ParameterNames.FpcTestType,
                ParameterNames.FpcTestTime,
                ParameterNames.FpcStateRecieve,
                ParameterNames.PressOut1,
                ParameterNames.PressOut2,
                ParameterNames.SupplyFANCtrl,
                ParameterNames.ExtractFANCtrl,
                ParameterNames.CalFlowEx,
                ParameterNames.NominalFlowEx,
                ParameterNames.InitialCalDone,
                ParameterNames.HALTaho1,
                ParameterNames.HALTaho2
            };

            // The setting is a ';'-separated list of ParameterNames members, and empty entries,
            // such as those left by a trailing ';', are skipped. For example, with
            // "FanSpeed;;Foo", FanSpeed is added a second time because the list keeps duplicates.
            // Foo, if it is not a member, makes Enum.Parse throw; that is logged as a warning and
            // the loop continues.
            foreach (var pName in (Settings.Default.PeriodicallyReadingParameters).Split(';'))
            {
                if (!string.IsNullOrEmpty(pName))
                {
                    try
                    {
                        // Enum.Parse here is case-sensitive. A numeric string parses to that
                        // number even if no member has that value.
                        subscribeList.Add((ParameterNames)Enum.Parse(typeof(ParameterNames), pName));
                    } 
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Warn("Problem with parsing RTDB parameters from config file.", ex);
                    }                
                }
            }

            // The whole list, fixed and configured entries together, is passed in one
            // SubscribParameters.
            _boardCmn.ParamsRead(new SubscribParameters(subscribeList));
        }        
    }
}
