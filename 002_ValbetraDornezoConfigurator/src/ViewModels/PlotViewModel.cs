/*
 * Drives a plot tab with two charts: Chart shows a stored history log, read from the device or
 * imported from CSV, and ChartLive shows entries as they arrive while monitoring. SetDepending
 * subscribes to the data manager's handlers. Through them, firmware version, A/B switch, maximum
 * fan speed, record mask and log interval keep both charts and the tab's state current. Two
 * parallel lists of fourteen trends map to bits of a 32-bit record mask: one controls which curves
 * can be shown, and the other is edited by the user and packed back into a mask by GetRtdbData.
 * Commands do not talk to the device themselves; they raise SaveRequest, LoadRequest,
 * RestoreToDefaults or WatchChanged for a host to handle, and the host returns log data through
 * UpdateLogData and UpdateChart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.C1Chart;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Microsoft.Win32;
// ReSharper disable UnusedMember.Local

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class PlotViewModel : LogManagerViewModel, IPlotViewModel
    {
        
        /// <summary>
        /// Display trends; their IsEnabled follows the record mask received from the device, using
        /// the bit mapping in SetDepending.
        /// </summary>
        readonly TrandViewModel[] _trands;
        /// <summary>
        /// History log from the last UpdateLogData call; null until then, which keeps the CSV
        /// export command disabled.
        /// </summary>
        IHistoryStorage _storage;
        /// <summary>
        /// High 16 bits of the history log function value, filled by the handler in AttachHandlers.
        /// </summary>
        uint _endRec;
        /// <summary>
        /// Every bit set except bits 0 and 1, so until a record mask arrives, OnViewLog and
        /// OnSettingsLoad treat all fourteen trends as recorded.
        /// </summary>
        uint _historyMask = 0xfffffffc;
        /// <summary>
        /// Low 16 bits of the history log function value, filled by the handler in AttachHandlers.
        /// </summary>
        uint _startRec;
        /// <summary>
        /// Last interval seen by the interval handler in SetDepending, used to react only when the
        /// device value changes.
        /// </summary>
        uint _thistoryInterval = 1;
        uint _historyInterval = 1;
        readonly ISystemSettings _systemSettings;
        /// <summary>
        /// The same fourteen channels as separate objects; their IsTaken marks the channels the
        /// user wants recorded, and GetRtdbData packs them into the mask that is written back.
        /// </summary>
        private readonly TrandViewModel[] _trandssettings;
        /// <summary>
        /// When true, the interval handler in SetDepending copies HistoryInterval into
        /// SetHistoryInterval once and clears the flag. It starts true and is raised again by
        /// RaiseLoadRequest and by a changed interval in AttachHandlers.
        /// </summary>
        private bool _bSetHistory = true;
        public PlotViewModel()
            : base(CitizenId.TabPlot)
        {
            // Export is possible only once a history storage has been supplied.
            SaveCommand = new RelayCommand(OnSave, CanSave);
            SaveSettingsCommand = new RelayCommand(OnSettingsSave);
            LoadSettingsCommand = new RelayCommand(OnSettingsLoad);
            ResetSettingsCommand = new RelayCommand(OnSettingsReset);
            // CanLoad and OnLoad come from the base class.
            WatchCommand = new RelayCommand(OnWatch, CanLoad);
            ViewCommand = new RelayCommand(OnViewLog, CanViewLog);
            ImportCsvCommand = new RelayCommand(OnImportCsv);
            PlotSettings = new PlotSettingsViewModal();
            // The field already holds 1, so the setter raises nothing; the explicit notification
            // below makes bindings read the value anyway.
            HistoryInterval = 1;
            RaisePropertyChanged("HistoryInterval");
            _storage = null;
            // Placeholder texts shown until UpdateLogData fills in real values.
            Statistic = new HistoryStatisticViewModel
            {
                EntryCount = 0,
                StartTime = Resources.Plot_StartTimeUnknownDiscription,
                EndTime = Resources.Plot_EndTimeUnknownDiscription,
                Interval = Resources.Plot_IntervalUnknownDiscription,
                LoadTime = Resources.Plot_LoadTimeNeverDiscription
            };
            ChartLive = new ChartViewModel();
            Chart = new ChartViewModel();
            // Used by OnSettingsReset to decide whether the reset is sent.
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // The position of each trend is its index in the mask mappings of SetDepending,
            // UpdateTrands and GetRtdbData, so reordering this array changes which bit drives
            // which curve. Colors are given as 0xRRGGBB and converted by ToColor.
            _trands = new[]
            {
                new TrandViewModel(ResourcesUniq.Plot_Hrc2TemperatureTitle, ParameterNames.SystemRamIdxT5,
                    ToColor(0xcccc00), CitizenId.TrandRamIdxT5,ResourcesUniq.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Resources.Plot_T1TemperatureTitle, ParameterNames.SystemRamIdxT1,
                    ToColor(0xffcc00), CitizenId.TrandRamIdxT1),
                new TrandViewModel(Resources.Plot_T2TemperatureTitle, ParameterNames.SystemRamIdxT2,
                    ToColor(0xff9900), CitizenId.TrandRamIdxT2),
                new TrandViewModel(Resources.Plot_T3TemperatureTitle, ParameterNames.SystemRamIdxT3,
                    ToColor(0xcc6600), CitizenId.TrandRamIdxT3),
                new TrandViewModel(Resources.Plot_T4TemperatureTitle, ParameterNames.SystemRamIdxT4,
                    ToColor(0xff3300), CitizenId.TrandRamIdxT4),
                new TrandViewModel(Resources.Plot_Fan1TahoTitleA, ParameterNames.SystemHalTacho1,
                    ToColor(0x3300ff), CitizenId.TrandHALTaho1),
                new TrandViewModel(Resources.Plot_Fan2TahoTitleA, ParameterNames.SystemHalTacho2,
                    ToColor(0x336699), CitizenId.TrandHALTaho2),
                new TrandViewModel(Resources.Plot_RH3CorrectedTitle, ParameterNames.SystemRamIdxRh3Corrected,
                    ToColor(0x999900), CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Resources.Plot_VOC, ParameterNames.VOCStatus,
                    ToColor(0x666666), CitizenId.TrandVOC),
                new TrandViewModel(Resources.Plot_HAC_CO2Tltle, ParameterNames.HACCO2Val,
                    ToColor(0x000000), CitizenId.TrandHACCO2Val),
                new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle, ParameterNames.SystemRamIdxHcDCycle,
                ToColor(0x33CCCC), CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Resources.Plot_BypassState, ParameterNames.SystemRamIdxByp_State,
                ToColor(0x339933), CitizenId.TrandHALByp_State),
                new TrandViewModel(Resources.Plot_Di1InputTitle, ParameterNames.SystemIdxDI1,
                ToColor(0x999900), CitizenId.TrandHALDI1),
                new TrandViewModel(Resources.Plot_Di2InputTitle, ParameterNames.SystemIdxDI2,
                ToColor(0x999999), CitizenId.TrandHALDI2)
            };
            // Built with the same arguments as _trands but as distinct objects, so enabling a
            // curve for display and selecting it for recording do not share state.
            _trandssettings = new[]
            {
                new TrandViewModel(ResourcesUniq.Plot_Hrc2TemperatureTitle, ParameterNames.SystemRamIdxT5,
                    ToColor(0xcccc00), CitizenId.TrandRamIdxT5,ResourcesUniq.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Resources.Plot_T1TemperatureTitle, ParameterNames.SystemRamIdxT1,
                    ToColor(0xffcc00), CitizenId.TrandRamIdxT1),
                new TrandViewModel(Resources.Plot_T2TemperatureTitle, ParameterNames.SystemRamIdxT2,
                    ToColor(0xff9900), CitizenId.TrandRamIdxT2),
                new TrandViewModel(Resources.Plot_T3TemperatureTitle, ParameterNames.SystemRamIdxT3,
                    ToColor(0xcc6600), CitizenId.TrandRamIdxT3),
                new TrandViewModel(Resources.Plot_T4TemperatureTitle, ParameterNames.SystemRamIdxT4,
                    ToColor(0xff3300), CitizenId.TrandRamIdxT4),
                new TrandViewModel(Resources.Plot_Fan1TahoTitleA, ParameterNames.SystemHalTacho1,
                    ToColor(0x3300ff), CitizenId.TrandHALTaho1),
                new TrandViewModel(Resources.Plot_Fan2TahoTitleA, ParameterNames.SystemHalTacho2,
                    ToColor(0x336699), CitizenId.TrandHALTaho2),
                new TrandViewModel(Resources.Plot_RH3CorrectedTitle, ParameterNames.SystemRamIdxRh3Corrected,
                    ToColor(0x999900), CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Resources.Plot_VOC, ParameterNames.VOCStatus,
                    ToColor(0x666666), CitizenId.TrandVOC),
                new TrandViewModel(Resources.Plot_HAC_CO2Tltle, ParameterNames.HACCO2Val,
                    ToColor(0x000000), CitizenId.TrandHACCO2Val),
                new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle, ParameterNames.SystemRamIdxHcDCycle,
                ToColor(0x33CCCC), CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Resources.Plot_BypassState, ParameterNames.SystemRamIdxByp_State,
                ToColor(0x339933), CitizenId.TrandHALByp_State),
                new TrandViewModel(Resources.Plot_Di1InputTitle, ParameterNames.SystemIdxDI1,
                ToColor(0x999900), CitizenId.TrandHALDI1),
                new TrandViewModel(Resources.Plot_Di2InputTitle, ParameterNames.SystemIdxDI2,
                ToColor(0x999999), CitizenId.TrandHALDI2)
            };
        }

        public ICommand LoadSettingsCommand { get; }

        public ICommand ResetSettingsCommand { get; }

        public ICommand SaveSettingsCommand { get; }

        public PlotSettingsViewModal PlotSettings { get; }

        /// <summary>
        /// In demo mode, or while the entry-count text is empty, this is an empty string. Otherwise
        /// it is the whole number of days in HistoryInterval × LeaveMessases minutes. For example,
        /// interval 1 and 2880 gives 2880 minutes, which is "2", and 4000 minutes (2.78 days) is
        /// truncated to "3"? No: the int cast truncates 2.78 to "2".
        /// </summary>
        public string StrLastDate
        {
            get
            {
                if (DemoMode)
                {
                    return "";
                }
                var now = DateTime.Now;
                if (Statistic.StrEntryCount.Length > 0)
                {
                    var last = now.AddMinutes(HistoryInterval * Statistic.LeaveMessases);
                    return $"{(int)(last - now).TotalDays}";
                }
                return "";
            }
        }

        public bool DemoMode { get; set; }
        /// <summary>
        /// Wires this tab to the data manager; without this call, no device value reaches the
        /// charts or the trend lists. The two handlers added below are subscribed after those from
        /// AttachHandlers on the same record mask and interval handlers.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(
                dataManager.SwitchAB,
                dataManager.FirmwareVer,
                dataManager.HistoryLogInterval,
                dataManager.HistoryLogFunc,
                dataManager.HistoryRecordMask,
                dataManager.AbsolutMAXSpeed);

            // Maps record mask bits to trend indexes: bit 2 to 12, bit 3 to 13, bits 4–8 to 0–4,
            // and bits 11–17 to 5–11. Bits 0, 1, 9 and 10 are ignored. The loop visits each case
            // once, so every trend is set once per change. For example, mask 0x30 (bits 4 and 5)
            // enables only trends 0 and 1.
            dataManager.HistoryRecordMask.Changed += () =>
            {
                var value = dataManager.HistoryRecordMask.Value;
                for (var i = 0; i < _trands.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            _trands[12].IsEnabled = ((value >> 2) & 1) == 1;
                            break;
                        case 1:
                            _trands[13].IsEnabled = ((value >> 3) & 1) == 1;
                            break;
                        case 2:
                            _trands[0].IsEnabled = ((value >> 4) & 1) == 1;
                            break;
                        case 3:
                            _trands[1].IsEnabled = ((value >> 5) & 1) == 1;
                            break;
                        case 4:
                            _trands[2].IsEnabled = ((value >> 6) & 1) == 1;
                            break;
                        case 5:
                            _trands[3].IsEnabled = ((value >> 7) & 1) == 1;
                            break;
                        case 6:
                            _trands[4].IsEnabled = ((value >> 8) & 1) == 1;

                            break;
                        case 7:
                            _trands[5].IsEnabled = ((value >> 11) & 1) == 1;
                            break;
                        case 8:
                            _trands[6].IsEnabled = ((value >> 12) & 1) == 1;
                            break;
                        case 9:
                            _trands[7].IsEnabled = ((value >> 13) & 1) == 1;
                            break;
                        case 10:
                            _trands[8].IsEnabled = ((value >> 14) & 1) == 1;
                            break;
                        case 11:
                            _trands[9].IsEnabled = ((value >> 15) & 1) == 1;
                            break;
                        case 12:
                            _trands[10].IsEnabled = ((value >> 16) & 1) == 1;
                            break;
                        case 13:
                            _trands[11].IsEnabled = ((value >> 17) & 1) == 1;
                            break;
                    }

                    // Same mapping for the recording selection, so the checkboxes mirror what the
                    // device reports it records.
                    switch (i)
                    {
                        case 0:
                            _trandssettings[12].IsTaken = ((value >> 2) & 1) == 1;
                            break;
                        case 1:
                            _trandssettings[13].IsTaken = ((value >> 3) & 1) == 1;
                            break;
                        case 2:
                            _trandssettings[0].IsTaken = ((value >> 4) & 1) == 1;
                            break;
                        case 3:
                            _trandssettings[1].IsTaken = ((value >> 5) & 1) == 1;
                            break;
                        case 4:
                            _trandssettings[2].IsTaken = ((value >> 6) & 1) == 1;
                            break;
                        case 5:
                            _trandssettings[3].IsTaken = ((value >> 7) & 1) == 1;
                            break;
                        case 6:
                            _trandssettings[4].IsTaken = ((value >> 8) & 1) == 1;

                            break;
                        case 7:
                            _trandssettings[5].IsTaken = ((value >> 11) & 1) == 1;
                            break;
                        case 8:
                            _trandssettings[6].IsTaken = ((value >> 12) & 1) == 1;
                            break;
                        case 9:
                            _trandssettings[7].IsTaken = ((value >> 13) & 1) == 1;
                            break;
                        case 10:
                            _trandssettings[8].IsTaken = ((value >> 14) & 1) == 1;
                            break;
                        case 11:
                            _trandssettings[9].IsTaken = ((value >> 15) & 1) == 1;
                            break;
                        case 12:
                            _trandssettings[10].IsTaken = ((value >> 16) & 1) == 1;
                            break;
                        case 13:
                            _trandssettings[11].IsTaken = ((value >> 17) & 1) == 1;
                            break;
                    }
                }
                // Both lists changed in place, so the views are told to re-read them.
                RaisePropertyChanged("Trends");
                RaisePropertyChanged("TrendsSettings");
            };
            // When the device interval differs from the last one seen, HistoryInterval is updated.
            // If SetHistoryInterval has never been set (-1), the copy below is armed. The copy
            // runs only while _bSetHistory is true, so a value the user has edited is overwritten
            // only on the first read or after a load request.
            dataManager.HistoryLogInterval.Changed += () =>
            {
                if (_thistoryInterval != dataManager.HistoryLogInterval.Value)
                {
                    _thistoryInterval = dataManager.HistoryLogInterval.Value;
                    HistoryInterval = _thistoryInterval;
                    RaisePropertyChanged("HistoryInterval");
                    if (SetHistoryInterval == -1)
                    {
                        _bSetHistory = true;
                    }
                }
                if (_bSetHistory)
                {
                    SetHistoryInterval = (int)HistoryInterval;
                    _bSetHistory = false;
                }
            };
        }

        public ChartViewModel Chart { get; }

        public ChartViewModel ChartLive { get; }

        public new event Action WatchChanged;

        /// <summary>
        /// A live entry goes to ChartLive while it is in live mode. Chart gets the same entry only
        /// while it is not in live mode, so during monitoring, when OnWatch puts both charts in
        /// live mode, only ChartLive grows. Old-version charts, meaning firmware below 587 as set
        /// in AttachHandlers, use the older data factory.
        /// </summary>
        public void UpdateChart(HistoryLogEntry obj)
        {
            if (ChartLive.IsLiveRead)
            {
                if (ChartLive.IsOldVersion)
                {
                    ChartLive.Add(ChartDataFactory.CreateDataOld(obj, ChartLive.MaxFanSpeed));
                }
                else
                {
                    ChartLive.Add(ChartDataFactory.CreateData(obj, ChartLive.MaxFanSpeed));
                }
                RaisePropertyChanging("ChartLive");
            }
            if (Chart.IsLiveRead)
            {
                return;
            }
            if (Chart.IsOldVersion)
            {
                Chart.Add(ChartDataFactory.CreateDataOld(obj, Chart.MaxFanSpeed));
            }
            else
            {
            Chart.Add(ChartDataFactory.CreateData(obj, Chart.MaxFanSpeed));
            }
        }

        public new event Action<IEnumerable<ParameterRawData>> SaveRequest;

        /// <summary>
        /// The load time is stamped even when newStorage is null, in which case the other
        /// statistics keep their previous values. Entries is enumerated several times: Count,
        /// First, Last, and again in ReloadViewLog.
        /// </summary>
        public void UpdateLogData(IHistoryStorage newStorage)
        {
            _storage = newStorage;

            Statistic.LoadTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
            if (_storage != null)
            {
                Statistic.EntryCount = _storage.Entries.Count();
                if (Statistic.EntryCount > 0)
                {
                    // Any exception is shown. Statistic fields assigned before it keep their new
                    // values, and the chart may hold only part of the entries.
                    try
                    {
                        var firstEntry = _storage.Entries.First();
                        var lastEntry = _storage.Entries.Last();

                        var startTime = firstEntry.TimeStamp;
                        var endTime = lastEntry.TimeStamp;

                        Statistic.StartTime = startTime.ToString(CultureInfo.CurrentCulture);
                        Statistic.EndTime = endTime.ToString(CultureInfo.CurrentCulture);
                        // A TimeSpan string, for example "1.02:30:00" for one day and two and a
                        // half hours.
                        Statistic.Interval = (endTime - startTime).ToString();
                        // Overrides any MaxEntryCount set earlier by the firmware handler.
                        Statistic.MaxEntryCount = _storage.MaxCount;
                        ReloadViewLog();
                    }
                    catch (Exception exc)
                    {
                        CustomMessageBox.Show(exc.Message, Resources.ErrorMessageDialogTitel);
                    }
                }
                // Raised whenever a storage is supplied, including one with zero entries.
                RaisePropertyChanged("StrLastDate");
            }
        }

        public ICommand SaveCommand { get; }

        public ICommand WatchCommand { get; }

        public ICommand SaveIntervalCommand { get; }

        public ICommand ViewCommand { get; }

        public ICommand ImportCsvCommand { get; }

        public HistoryStatisticViewModel Statistic { get; }

        /// <summary>
        /// The two device parameters this tab reads; OnSettingsLoad passes them to LoadRequest.
        /// </summary>
        public new IEnumerable<ParameterNames> GetDependending()
        {
            return new[]
            {
                ParameterNames.HistoryLogFunctionMask,
                ParameterNames.HistoryLogInterval
            };
        }

        /// <summary>
        /// Packs the recording checkboxes into a mask, the reverse of the mapping in SetDepending.
        /// Indexes 0–4 give bits 4–8 (16..256), 5–11 give bits 11–17 (2048..131072), 12 gives bit 2
        /// (4) and 13 gives bit 3 (8). Each index adds a distinct bit at most once, so the sum
        /// equals a bitwise OR, and bits 0, 1, 9 and 10 are always 0. For example, only indexes 0
        /// and 12 taken gives 16 + 4 = 20.
        /// </summary>
        public new IEnumerable<ParameterRawData> GetRtdbData()
        {
            UInt32 irel = 0;
            for (var i = 0; i < _trandssettings.Length; i++)
            {
                if (_trandssettings[i].IsTaken)
                {
                    switch (i)
                    {
                        case 0:
                            irel += 16;
                            break;
                        case 1:
                            irel += 32;
                            break;
                        case 2:
                            irel += 64;
                            break;
                        case 3:
                            irel += 128;
                            break;
                        case 4:
                            irel += 256;
                            break;
                        case 5:
                            irel += 2048;
                            break;
                        case 6:
                            irel += 4096;
                            break;
                        case 7:
                            irel += 8192;
                            break;
                        case 8:
                            irel += 16384;
                            break;
                        case 9:
                            irel += 32768;
                            break;
                        case 10:
                            irel += 65536;
                            break;
                        case 11:
                            irel += 131072;
                            break;
                        case 12:
                            irel += 4;
                            break;
                        case 13:
                            irel += 8;
                            break;
                    }
                }
            }
            // The interval written is the editable SetHistoryInterval, not the HistoryInterval
            // last read from the device.
            return new[]
            {
                new ParameterRawData(ParameterNames.HistoryLogFunctionMask, RtdbDataConverter.ToRaw(irel)),
                new ParameterRawData(ParameterNames.HistoryLogInterval, RtdbDataConverter.ToRaw(SetHistoryInterval))
            };
        }

        public new event Action<IEnumerable<ParameterNames>> LoadRequest;

        public new event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        /// <summary>
        /// Sets only the recording checkboxes from a mask, using the same bit-to-index mapping as
        /// the record mask handler; display trends are not touched. With the default 0xfffffffc,
        /// all fourteen are marked taken.
        /// </summary>
        public void UpdateTrands(uint value)
        {
            for (var i = 0; i < _trands.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        _trandssettings[12].IsTaken = ((value >> 2) & 1) == 1;
                        break;
                    case 1:
                        _trandssettings[13].IsTaken = ((value >> 3) & 1) == 1;
                        break;
                    case 2:
                        _trandssettings[0].IsTaken = ((value >> 4) & 1) == 1;
                        break;
                    case 3:
                        _trandssettings[1].IsTaken = ((value >> 5) & 1) == 1;
                        break;
                    case 4:
                        _trandssettings[2].IsTaken = ((value >> 6) & 1) == 1;
                        break;
                    case 5:
                        _trandssettings[3].IsTaken = ((value >> 7) & 1) == 1;
                        break;
                    case 6:
                        _trandssettings[4].IsTaken = ((value >> 8) & 1) == 1;

                        break;
                    case 7:
                        _trandssettings[5].IsTaken = ((value >> 11) & 1) == 1;
                        break;
                    case 8:
                        _trandssettings[6].IsTaken = ((value >> 12) & 1) == 1;
                        break;
                    case 9:
                        _trandssettings[7].IsTaken = ((value >> 13) & 1) == 1;
                        break;
                    case 10:
                        _trandssettings[8].IsTaken = ((value >> 14) & 1) == 1;
                        break;
                    case 11:
                        _trandssettings[9].IsTaken = ((value >> 15) & 1) == 1;
                        break;
                    case 12:
                        _trandssettings[10].IsTaken = ((value >> 16) & 1) == 1;
                        break;
                    case 13:
                        _trandssettings[11].IsTaken = ((value >> 17) & 1) == 1;
                        break;
                }
            }
           RaisePropertyChanged("TrendsSettings");
        }

        /// <summary>
        /// Subscribes the chart-related reactions to the six device values; called once from
        /// SetDepending.
        /// </summary>
        void AttachHandlers(
            SwitchAorBRtdbDataHandler switchAb, UIntRtdbDataHandler firmwareVer, 
            UIntRtdbDataHandler historyLogInterval, UIntRtdbDataHandler  historyLogFunc, 
            UIntRtdbDataHandler historyRecordMask, UIntRtdbDataHandler absolutMaxSpeed)
        {
            switchAb.Changed += () =>
            {
                // The A/B selection is forwarded to both charts.
                Chart.ChnageAB(switchAb.Value);
                ChartLive.ChnageAB(switchAb.Value);
            };
            firmwareVer.Changed += () =>
            {
                // Firmware values below 587 switch both charts to the old data layout used by
                // UpdateChart and ReloadViewLog.
                IsOldVersion = firmwareVer.Value < 587;
                Chart.IsOldVersion = IsOldVersion;
                ChartLive.IsOldVersion = IsOldVersion;
                if (Chart.IsOldVersion)
                {
                    // When both conditions hold, demo mode is checked last, so its 6171 wins. A
                    // later UpdateLogData replaces the value with the storage's MaxCount.
                    Statistic.MaxEntryCount = 6534;
                }
                if (DemoMode)
                {
                    Statistic.MaxEntryCount = 6171;
                }
                RaisePropertyChanged("IsOldVersion");
            };
            historyLogInterval.Changed += () =>
            {
                // Compares with the current HistoryInterval, so an unchanged device value leaves
                // _bSetHistory as it is.
                if (_historyInterval != historyLogInterval.Value)
                {
                    _bSetHistory = true;
                    HistoryInterval = historyLogInterval.Value;
                    RaisePropertyChanged("HistoryInterval");
                }
            };
            historyLogFunc.Changed += () =>
            {
                // Splits the 32-bit value into halves; for example, 0x00640001 gives start 1 and
                // end 100.
                _startRec = historyLogFunc.Value & 0xffff;
                _endRec = (historyLogFunc.Value >> 16) & 0xffff;
            };
            historyRecordMask.Changed += () =>
            {
                // Only Chart follows the device mask; ChartLive is always given 0xfffffffc, every
                // bit except bits 0 and 1.
                _historyMask = historyRecordMask.Value;
                Chart.UpdateTrands(_historyMask);
                ChartLive.UpdateTrands(0xfffffffc);
                RaisePropertyChanged("Chart");
                RaisePropertyChanged("ChartLive");
            };
            absolutMaxSpeed.Changed += () =>
            {
                // Rounds the maximum speed up to a multiple of 500 for the chart scale: 1730
                // becomes ceil(3.46) × 500 = 2000, 1500 stays 1500, and 0 stays 0.
                ChartLive.MaxFanSpeed = (UInt32)(Math.Ceiling(absolutMaxSpeed.Value / 500d) * 500d);
                Chart.MaxFanSpeed = (UInt32)(Math.Ceiling(absolutMaxSpeed.Value / 500d) * 500d);
            };
        }

        bool CanSave()
        {
            return _storage != null;
        }

        /// <summary>
        /// IsReading and IsMonitoring come from the base class; viewing is blocked while either
        /// runs.
        /// </summary>
        bool CanViewLog()
        {
            return (!IsReading && (!IsMonitoring));
        }

        /// <summary>
        /// A cancelled dialog returns false and changes nothing. The whole file is read into memory
        /// before parsing. Chart is cleared only after reading and parsing succeed, so a read or
        /// parse error shows a message and keeps the previous curves. ToArray completes parsing
        /// before converter.HistoryMask is read. _storage is not changed by an import.
        /// </summary>
        void OnImportCsv()
        {
            var dlg = new OpenFileDialog
            {
                FileName = Resources.Plot_CvsFileDefaultName,
                AddExtension = true,
                Filter = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex = 0,
                Title = Resources.Plot_CsvFileOpenDialogTitle
            };

            var result = dlg.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result != null)
                if (result.Value)
                {
                    var list = new List<string>();
                    try
                    {
                        using (var sr = new StreamReader(dlg.FileName))
                        {
                            while (sr.ReadLine() is string line)
                            {
                                list.Add(line);
                            }
                        };
                        var converter = new HistoryLogCsvConverter();
                        var logs = converter.Parse(list).ToArray();
                        Chart.Clear();
                        Chart.UpdateTrands(converter.HistoryMask);
                        Chart.Add(logs);
                    }
                    catch (Exception exception)
                    {
                        CustomMessageBox.Show($"{Resources.Plot_ErrorFileImportMessage}{exception.Message}", Resources.ErrorMessageDialogTitel);
                    }
                }
        }

        /// <summary>
        /// Copying the event to a local keeps the null check and the call on the same delegate.
        /// </summary>
        void OnRestoreToDefaults(IEnumerable<ParameterRawData> prdsData)
        {
            var handler = RestoreToDefaults;
            handler?.Invoke(prdsData);
        }

        /// <summary>
        /// Chart must pass CheckChart before any dialog opens. The CSV is built from both _storage
        /// and Chart, and only the file write is inside the try.
        /// </summary>
        void OnSave()
        {
            if (!Chart.CheckChart())
            {
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse,
                    Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
                return;
            }

            var dlg = new SaveFileDialog()
            {
                FileName = Resources.Plot_CvsFileDefaultName,
                AddExtension = true,
                Filter = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex = 0,
                Title = Resources.Plot_CsvFileSaveDialogTitle
            };

            var result = dlg.ShowDialog(System.Windows.Application.Current.MainWindow);
            if (result != null)
                if (result.Value)
                {
                    var converter = new HistoryLogCsvConverter();
                    var sb = converter.Convert(_storage, Chart);

                    try
                    {
                        using (TextWriter tw = new StreamWriter(dlg.FileName))
                        {
                            tw.Write(sb);
                        }
                    }
                    catch (Exception exc)
                    {
                        CustomMessageBox.Show(Resources.Plot_ErrorSaveFileMessage + exc.Message, Resources.ErrorMessageDialogTitel);
                    }
                }
        }

        void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            var handler = SaveRequest;
            handler?.Invoke(prmRawData);
        }

        /// <summary>
        /// After LoadRequest's handlers return, the recording checkboxes are reset from whatever
        /// mask _historyMask holds at that moment.
        /// </summary>
        void OnSettingsLoad()
        {
            RaiseLoadRequest(GetDependending());
            UpdateTrands(_historyMask);
        }

        void OnSettingsReset()
        {
            // The reset is sent only when TypeReset is 0; any other value does nothing. After
            // sending, OnSettingsLoad reads the settings back.
            if (_systemSettings.CustomerSettings.TypeReset == 0)
            {
                var prdsData = new[]
                {
                    new ParameterRawData(ParameterNames.CustomerParameterRestoreToDefaults,
                        RtdbDataConverter.ToRaw(2u))
                };
                // The reset goes out through RestoreToDefaults before the settings are read back.
                OnRestoreToDefaults(prdsData);
                OnSettingsLoad();
            }
        }

        /// <summary>
        /// Sends the mask and interval built from the current checkboxes through SaveRequest.
        /// </summary>
        void OnSettingsSave()
        {
            var prmData = GetRtdbData();
            if (prmData != null)
            {
                OnSaveRequest(prmData);
            }
        }

        /// <summary>
        /// Leaving live mode on both charts makes UpdateChart route incoming entries to Chart, and
        /// resetting trend masks restores the device mask on Chart and full visibility on ChartLive
        /// before the base class's OnLoad starts reading.
        /// </summary>
        void OnViewLog()
        {
            Chart.IsLiveRead = false;
            ChartLive.IsLiveRead = false;
            Chart.UpdateTrands(_historyMask);
            ChartLive.UpdateTrands(0xfffffffc);
            OnLoad();
        }

        /// <summary>
        /// Toggles monitoring. On start, both charts enter live mode, and ChartLive is cleared and
        /// shown with all trends. On stop, the live flags stay as they are; only WatchChanged is
        /// raised, in both cases.
        /// </summary>
        void OnWatch()
        {
            IsMonitoring = !IsMonitoring;
            if (IsMonitoring)
            {
                ChartLive.IsLiveRead = IsMonitoring;
                Chart.IsLiveRead = IsMonitoring;
                ChartLive.UpdateTrands(0xfffffffc);
                ChartLive.Clear();
                RaisePropertyChanged("ChartLive");
            }
            OnWatchChanged();
        }

        void OnWatchChanged()
        {
            var handler = WatchChanged;
            handler?.Invoke();
        }

        /// <summary>
        /// The flag is raised before the event, so the interval that comes back from the device
        /// refreshes SetHistoryInterval.
        /// </summary>
        void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            _bSetHistory = true;
            var handler = LoadRequest;
            handler?.Invoke(parameterNamesForReadDataFromRtdb);
        }

        /// <summary>
        /// Rebuilds Chart from every non-null entry in _storage. It relies on _storage being
        /// non-null, which UpdateLogData checks before calling.
        /// </summary>
        void ReloadViewLog()
        {
            Chart.Clear();

            foreach (var entry in _storage.Entries)
            {
                if (entry != null)
                {
                    if (Chart.IsOldVersion)
                    {
                        Chart.Add(ChartDataFactory.CreateDataOld(entry, Chart.MaxFanSpeed));

                    }
                    else
                        {
                        Chart.Add(ChartDataFactory.CreateData(entry, Chart.MaxFanSpeed));
                    }
                }
            }
        }

        /// <summary>
        /// Interval as last reported by the device; notifies only on a real change.
        /// </summary>
        public uint HistoryInterval
        {
            get => _historyInterval;
            set
            {
                if (_historyInterval != value)
                {
                    _historyInterval = value;
                    RaisePropertyChanged("HistoryInterval");
                }
            }
        }

        /// <summary>
        /// -1 means not yet taken from the device; the interval handler in SetDepending replaces it
        /// on the first read.
        /// </summary>
        private int _sethistoryInterval = -1;
        /// <summary>
        /// Interval the user edits and GetRtdbData writes to the device.
        /// </summary>
        public int SetHistoryInterval
        {
            get => _sethistoryInterval;
            set
            {
                if (_sethistoryInterval != value)
                {
                    _sethistoryInterval = value;
                    RaisePropertyChanged("SetHistoryInterval");
                }
            }
        }

        /// <summary>
        /// Set by the firmware handler from the firmware version being below 587.
        /// </summary>
        public bool IsOldVersion { get; set; }

        /// <summary>
        /// Converts 0xRRGGBB into an opaque color; the byte casts keep the low 8 bits after each
        /// shift, so 0xff9900 gives R 255, G 153, B 0.
        /// </summary>
        static Color ToColor(uint iCol)
        {
            return Color.FromArgb(255, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)iCol);
        }

        /// <summary>
        /// Display trends bound by the view; updated in place and announced as "Trends".
        /// </summary>
        public IEnumerable<TrandViewModel> Trends => _trands;

        /// <summary>
        /// Recording checkboxes bound by the view; announced as "TrendsSettings".
        /// </summary>
        public IEnumerable<TrandViewModel> TrendsSettings => _trandssettings;
    }
}
