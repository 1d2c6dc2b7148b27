/*
 * Backs a plot tab that shows device history-log data in two charts: a live chart fed while
 * monitoring, and an offline chart filled from a loaded history storage or an imported CSV file.
 * SetDepending subscribes to device parameters (A/B switch, firmware version, log interval, log
 * function word, record mask) and keeps chart mode, trend visibility, statistics and the editable
 * interval in step with them. Incoming entries arrive through UpdateChart and are routed by each
 * chart's IsLiveRead flag, which OnWatch and OnViewLog set. Two parallel trend arrays share one
 * index-to-bit mapping of the record mask, and GetRtdbData packs the user's selection back into a
 * mask. Save, load and reset requests leave the view model only through events, for an outside
 * handler to act on.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class PlotViewModel : LogManagerViewModel, IPlotViewModel
    {
        private readonly ICommand saveCmd;
        private readonly ICommand watchCmd;
        private readonly ICommand saveIntervalCmd;
        private readonly ICommand viewCmd;
        /// <summary>
        /// Null until UpdateLogData supplies a storage; CanSave and ReloadViewLog depend on it.
        /// </summary>
        private IHistoryStorage storage;
        private readonly HistoryStatisticViewModel statistic;
        private readonly ChartViewModel chartlive;
        private readonly ChartViewModel chartoffline;
        /// <summary>
        /// Last log interval seen by the HistoryLogInterval handler in SetDepending. It is kept
        /// apart from historyInterval because the handler in AttachHandlers may already have
        /// updated that field for the same notification.
        /// </summary>
        private uint thistoryInterval = 1;
        /// <summary>
        /// Log interval as reported by the device, exposed read-side through HistoryInterval.
        /// </summary>
        private uint historyInterval = 1;
        /// <summary>
        /// When true, the next log-interval notification copies HistoryInterval into the
        /// user-editable SetHistoryInterval and then clears the flag. Starting true means the first
        /// device value seeds the editor. After that, a user edit survives until the device reports
        /// a different interval or a settings load is requested.
        /// </summary>
        private bool bSetHistory = true;
        private readonly ICommand importCsvCommand;
        private readonly ICommand savesettingsCmd;
        private readonly ICommand loadsettingsCmd;
        private readonly ICommand resetsettingsCmd;
        private readonly ISystemSettings systemSettings;
        /// <summary>
        /// Trends whose IsEnabled follows the device record mask; the array index order fixes which
        /// mask bit each trend maps to.
        /// </summary>
        private readonly TrandViewModel[] trands;
        /// <summary>
        /// Separate TrandViewModel instances with the same fourteen definitions, so the user's
        /// record selection (IsTaken) is independent of what the device currently records.
        /// </summary>
        private readonly TrandViewModel[] trandssettings;
        /// <summary>
        /// Interval the user intends to write to the device; -1 means no device value has been
        /// taken over yet.
        /// </summary>
        private int sethistoryInterval = -1;
        /// <summary>
        /// Latest record mask from the device. The start value sets every bit above bit 1, which
        /// covers all trend bits (2 to 17) used by the mappings below.
        /// </summary>
        private uint HistoryMask = 0xFFFFFFFC;
        /// <summary>
        /// Low and high 16-bit halves of the HistoryLogFunc word, filled by its Changed handler.
        /// </summary>
        private uint startRec;
        private uint endRec;
        private readonly PlotSettingsViewModal plotsettings; 
        /// <summary>
        /// Raises change notification only when the value actually differs, so assigning the
        /// current value is silent.
        /// </summary>
        public uint HistoryInterval
        {
            get { return historyInterval; }
            set
            {
                if (historyInterval != value)
                {
                    historyInterval = value;
                    RaisePropertyChanged("HistoryInterval");
                }
            }
        }

        /// <summary>
        /// Sentinel -1 until the first log-interval notification arrives; GetRtdbData sends this
        /// value as HISTORY_LOG_INTERVAL.
        /// </summary>
        public int SetHistoryInterval
        {
           
            get { return sethistoryInterval; }
            set
            {
                if (sethistoryInterval != value)
                {
                    sethistoryInterval = value;
                    RaisePropertyChanged("SetHistoryInterval");
                }
            }
        }

        public IEnumerable<TrandViewModel> Trends
        {
            get { return trands; }
        }

        public IEnumerable<TrandViewModel> TrendsSettings
        {
            get { return trandssettings; }
        }

        public bool DemoMode { get; set; }

        /// <summary>
        /// Sets each settings trend's IsTaken from one bit of value. Trend indexes 0 to 4 read bits
        /// 4 to 8, indexes 5 to 11 read bits 11 to 17, and indexes 12 and 13 read bits 2 and 3;
        /// bits 0, 1, 9 and 10 are ignored. For value 0x14, only index 0 (bit 4) and index 12 (bit
        /// 2) become taken. The loop runs over trands.Length, so it relies on both arrays having
        /// the same fourteen entries.
        /// </summary>
        public void UpdateTrands(uint value)
        {
            for (int i = 0; i < trands.Length; i++)
            {
                switch (i)
                {
                    case 0: trandssettings[12].IsTaken = ((value >> 2) & 0x01) == 0x01; break;
                    case 1: trandssettings[13].IsTaken = ((value >> 3) & 0x01) == 0x01; break;
                    case 2: trandssettings[0].IsTaken = ((value >> 4) & 0x01) == 0x01; break;
                    case 3: trandssettings[1].IsTaken = ((value >> 5) & 0x01) == 0x01; break;
                    case 4: trandssettings[2].IsTaken = ((value >> 6) & 0x01) == 0x01; break;
                    case 5: trandssettings[3].IsTaken = ((value >> 7) & 0x01) == 0x01; break;
                    case 6: trandssettings[4].IsTaken = ((value >> 8) & 0x01) == 0x01; break;
                    case 7: trandssettings[5].IsTaken = ((value >> 11) & 0x01) == 0x01; break;
                    case 8: trandssettings[6].IsTaken = ((value >> 12) & 0x01) == 0x01; break;
                    case 9: trandssettings[7].IsTaken = ((value >> 13) & 0x01) == 0x01; break;
                    case 10: trandssettings[8].IsTaken = ((value >> 14) & 0x01) == 0x01; break;
                    case 11: trandssettings[9].IsTaken = ((value >> 15) & 0x01) == 0x01; break;
                    case 12: trandssettings[10].IsTaken = ((value >> 16) & 0x01) == 0x01; break;
                    case 13: trandssettings[11].IsTaken = ((value >> 17) & 0x01) == 0x01; break;
                }
            }
            // A single notification for the whole collection, raised after all flags are set.
            RaisePropertyChanged("TrendsSettings");
        }

        /// <summary>
        /// Wires this view model to the device data. It must run before device values arrive, or
        /// the charts, trends and interval editor stay at their constructor defaults.
        /// HistoryRecordMask and HistoryLogInterval each end up with two handlers: one from
        /// AttachHandlers and one added here.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.SwitchAB, dataManager.FirmwareVer, dataManager.HistoryLogInterval, dataManager.HistoryLogFunc, dataManager.HistoryRecordMask);
            // Applies one mask to both arrays with the same bit mapping as UpdateTrands. The
            // displayed trends get IsEnabled, and the settings trends get IsTaken, so the
            // selection is reset to what the device records.
            dataManager.HistoryRecordMask.Changed += delegate
            {
                uint mask = dataManager.HistoryRecordMask.Value;
                for (int i = 0; i < trands.Length; i++)
                {
                    switch (i)
                    {
                        case 0: trands[12].IsEnabled = ((mask >> 2) & 0x01) == 0x01; break;
                        case 1: trands[13].IsEnabled = ((mask >> 3) & 0x01) == 0x01; break;
                        case 2: trands[0].IsEnabled = ((mask >> 4) & 0x01) == 0x01; break;
                        case 3: trands[1].IsEnabled = ((mask >> 5) & 0x01) == 0x01; break;
                        case 4: trands[2].IsEnabled = ((mask >> 6) & 0x01) == 0x01; break;
                        case 5: trands[3].IsEnabled = ((mask >> 7) & 0x01) == 0x01; break;
                        case 6: trands[4].IsEnabled = ((mask >> 8) & 0x01) == 0x01; break;
                        case 7: trands[5].IsEnabled = ((mask >> 11) & 0x01) == 0x01; break;
                        case 8: trands[6].IsEnabled = ((mask >> 12) & 0x01) == 0x01; break;
                        case 9: trands[7].IsEnabled = ((mask >> 13) & 0x01) == 0x01; break;
                        case 10: trands[8].IsEnabled = ((mask >> 14) & 0x01) == 0x01; break;
                        case 11: trands[9].IsEnabled = ((mask >> 15) & 0x01) == 0x01; break;
                        case 12: trands[10].IsEnabled = ((mask >> 16) & 0x01) == 0x01; break;
                        case 13: trands[11].IsEnabled = ((mask >> 17) & 0x01) == 0x01; break;
                    }
                    switch (i)
                    {
                        // Same bit-to-index mapping as the switch above; the two must stay
                        // identical or GetRtdbData would write back a different mask.
                        case 0: trandssettings[12].IsTaken = ((mask >> 2) & 0x01) == 0x01; break;
                        case 1: trandssettings[13].IsTaken = ((mask >> 3) & 0x01) == 0x01; break;
                        case 2: trandssettings[0].IsTaken = ((mask >> 4) & 0x01) == 0x01; break;
                        case 3: trandssettings[1].IsTaken = ((mask >> 5) & 0x01) == 0x01; break;
                        case 4: trandssettings[2].IsTaken = ((mask >> 6) & 0x01) == 0x01; break;
                        case 5: trandssettings[3].IsTaken = ((mask >> 7) & 0x01) == 0x01; break;
                        case 6: trandssettings[4].IsTaken = ((mask >> 8) & 0x01) == 0x01; break;
                        case 7: trandssettings[5].IsTaken = ((mask >> 11) & 0x01) == 0x01; break;
                        case 8: trandssettings[6].IsTaken = ((mask >> 12) & 0x01) == 0x01; break;
                        case 9: trandssettings[7].IsTaken = ((mask >> 13) & 0x01) == 0x01; break;
                        case 10: trandssettings[8].IsTaken = ((mask >> 14) & 0x01) == 0x01; break;
                        case 11: trandssettings[9].IsTaken = ((mask >> 15) & 0x01) == 0x01; break;
                        case 12: trandssettings[10].IsTaken = ((mask >> 16) & 0x01) == 0x01; break;
                        case 13: trandssettings[11].IsTaken = ((mask >> 17) & 0x01) == 0x01; break;
                    }
                }
                RaisePropertyChanged("Trends");
                RaisePropertyChanged("TrendsSettings");
            };
            // Takes over a new device interval. SetHistoryInterval is only overwritten while
            // bSetHistory is set. Example: the device reports 5 while the editor holds -1, so the
            // editor becomes 5 and the flag clears. A later notification of 5 then leaves a
            // user-typed 10 in place.
            dataManager.HistoryLogInterval.Changed += delegate
            {
                if (thistoryInterval != dataManager.HistoryLogInterval.Value)
                {
                    thistoryInterval = dataManager.HistoryLogInterval.Value;
                    HistoryInterval = thistoryInterval;
                    RaisePropertyChanged("HistoryInterval");
                    // A still-unset editor (-1) is always filled, even if a previous copy was
                    // skipped.
                    if (SetHistoryInterval == -1) bSetHistory = true;
                }
                if (bSetHistory == true)
                {
                    SetHistoryInterval = (int)HistoryInterval;
                    bSetHistory = false;
                }
            };

        }

        /// <summary>
        /// Registers the handlers that drive chart mode, firmware-dependent limits, the cached
        /// interval, the record window and the cached mask. Each handler reads the handler's
        /// current Value when it fires, not a value captured at subscription.
        /// </summary>
        private void AttachHandlers(SwitchAorBRtdbDataHandler switchAb, UIntRtdbDataHandler FirmwareVer, UIntRtdbDataHandler HistoryLogInterval, UIntRtdbDataHandler HistoryLogFunc, UIntRtdbDataHandler HistoryRecordMask)
        {
            // Both charts are switched together, so live and offline views always show the same
            // A/B side.
            switchAb.Changed += delegate
            {
                chartoffline.ChnageAB(switchAb.Value);
                chartlive.ChnageAB(switchAb.Value);
            };

            // Firmware below 587 marks the device as old, and both charts then build their points
            // with the old data layout. The statistic's maximum entry count is set to 6534 for old
            // firmware; in demo mode it is set to 6171 regardless of version, because that
            // assignment comes second.
            FirmwareVer.Changed += delegate
            {
                IsOldVersion = FirmwareVer.Value < 587;
                chartoffline.IsOldVersion = IsOldVersion;
                chartlive.IsOldVersion = IsOldVersion;
                if (chartoffline.IsOldVersion)
                {
                    statistic.MaxEntryCount = 6534;
                }
                if (DemoMode)
                {
                    statistic.MaxEntryCount = 6171;
                }
                RaisePropertyChanged("IsOldVersion");
            };

            // A differing interval re-arms bSetHistory, so the editor is refreshed from the device
            // value.
            HistoryLogInterval.Changed += delegate
            {
                if (historyInterval != HistoryLogInterval.Value)
                {
                    bSetHistory = true;
                    HistoryInterval = HistoryLogInterval.Value;
                    RaisePropertyChanged("HistoryInterval");
                }
            };

            HistoryLogFunc.Changed += delegate
            {
                // Splits one 32-bit word: for 0x00030001, startRec is 1 and endRec is 3.
                startRec = HistoryLogFunc.Value & 0xFFFF;
                endRec = (HistoryLogFunc.Value >> (int)16) & 0xFFFF;
            };

            // The offline chart shows only the trends the device records. The live chart is always
            // given all trend bits.
            HistoryRecordMask.Changed += delegate
            {
                HistoryMask = HistoryRecordMask.Value;
                Chart.UpdateTrands(HistoryMask);
                ChartLive.UpdateTrands(0xfffffffc);
                RaisePropertyChanged("Chart");
                RaisePropertyChanged("ChartLive");
            };
        }

        /// <summary>
        /// Parameters this tab reads from the device; RaiseLoadRequest passes them to LoadRequest.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new ParameterNames[] { ParameterNames.HISTORY_RECORD_MASK, ParameterNames.HISTORY_LOG_INTERVAL };
        }

        /// <summary>
        /// Packs the settings selection into a record mask using the inverse of the UpdateTrands
        /// mapping. Each index adds a distinct bit, so the sum equals a bitwise OR. Example:
        /// indexes 0 and 12 taken gives 0x10 + 0x04 = 0x14. Bits 0, 1, 9 and 10 are never set. The
        /// interval is sent as SetHistoryInterval.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            uint hisMask = 0;
            for (int i = 0; i < trandssettings.Length; i++)
            {
                if (trandssettings[i].IsTaken)
                {
                    switch (i)
                    {
                        case 0: hisMask += 0x10; break;
                        case 1: hisMask += 0x20; break;
                        case 2: hisMask += 0x40; break;
                        case 3: hisMask += 0x80; break;
                        case 4: hisMask += 0x100; break;
                        case 5: hisMask += 0x800; break;
                        case 6: hisMask += 0x1000; break;
                        case 7: hisMask += 0x2000; break;
                        case 8: hisMask += 0x4000; break;
                        case 9: hisMask += 0x8000; break;
                        case 10: hisMask += 0x10000; break;
                        case 11: hisMask += 0x20000; break;
                        case 12: hisMask += 0x04; break;
                        case 13: hisMask += 0x08; break;
                    }
                }
            }
            return new ParameterRawData[]
            {
                new ParameterRawData(ParameterNames.HISTORY_RECORD_MASK, RtdbDataConverter.ToRaw(hisMask)),
                new ParameterRawData(ParameterNames.HISTORY_LOG_INTERVAL, RtdbDataConverter.ToRaw(SetHistoryInterval))
            };
        }

        /// <summary>
        /// Loads an offline chart from a CSV file chosen by the user. The whole file is read into
        /// lines first, then parsed. Any read or parse exception is shown in a message box instead
        /// of being propagated.
        /// </summary>
        private void OnImportCsv()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                FileName = Resources.Plot_CvsFileDefaultName,
                AddExtension = true,
                Filter = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex = 0,
                Title = Resources.Plot_CsvFileOpenDialogTitle
            };
            bool? result = dialog.ShowDialog(Application.Current.MainWindow);

            if (result == true)
            {
                List<string> data = new List<string>();

                try
                {
                    using (var stream = new System.IO.StreamReader(dialog.FileName))
                    {
                        string str;
                        while ((str = stream.ReadLine()) != null)
                        {
                            data.Add(str);
                        }
                    }

                    var converter = new HistoryLogCsvConverter();
                    // ToArray forces the complete parse before the chart is touched, so a parse
                    // failure leaves the current offline chart unchanged. It also ensures
                    // converter.HistoryMask has been set by the parse before it is read below.
                    ChartDataModel[] parsedData = converter.Parse(data).ToArray();
                    chartoffline.Clear();
                    chartoffline.UpdateTrands(converter.HistoryMask);
                    chartoffline.Add(parsedData);
                }
                catch (Exception e)
                {
                    CustomMessageBox.Show(Resources.Plot_ErrorFileImportMessage + e.Message, Resources.ErrorMessageDialogTitel);
                }
            }
        }

        /// <summary>
        /// Viewing the stored log is blocked while a read or live monitoring is in progress.
        /// </summary>
        private bool CanViewLog()
        {
            return !IsReading && !IsMonitoring;
        }

        /// <summary>
        /// Clears IsLiveRead on both charts, so entries delivered through UpdateChart during the
        /// following load go to the offline chart and not to the live one.
        /// </summary>
        private void OnViewLog()
        {
            chartoffline.IsLiveRead = false;
            chartlive.IsLiveRead = false;
            chartoffline.UpdateTrands(HistoryMask);
            chartlive.UpdateTrands(0xfffffffc);
            OnLoad();
        }
        /// <summary>
        /// Rebuilds the offline chart from every non-null entry in storage. The old or new data
        /// factory is chosen per chart version. The caller must ensure storage is non-null.
        /// </summary>
        private void ReloadViewLog()
        {
            chartoffline.Clear();
            foreach (var entry in storage.Entries)
            {
                if (entry != null)
                {
                    if (chartoffline.IsOldVersion == true)
                    {
                        chartoffline.Add(ChartDataFactory.CreateDataOld(entry));
                    }
                    else
                    {
                        chartoffline.Add(ChartDataFactory.CreateData(entry));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles live monitoring. On start, both charts get IsLiveRead true, so UpdateChart feeds
        /// only the live chart, and the live chart is cleared and shown with every trend. On stop,
        /// only WatchChanged is raised; the chart flags stay as they are until OnViewLog clears
        /// them.
        /// </summary>
        private void OnWatch()
        {
            IsMonitoring = !IsMonitoring;
            if (IsMonitoring == true)
            {
                chartlive.IsLiveRead = IsMonitoring;
                chartoffline.IsLiveRead = IsMonitoring;
                chartlive.UpdateTrands(0xfffffffc);
                chartlive.Clear();
                RaisePropertyChanged("ChartLive");
            }
            OnWatchChanged();
        }
        public ChartViewModel Chart
        {
            get { return chartoffline; }
        }

        public ChartViewModel ChartLive
        {
            get { return chartlive; }
        }

        public event Action WatchChanged;
        private void OnWatchChanged()
        {
            Action Handler = WatchChanged;
            if (Handler != null)
            {
                Handler();
            }
        }

        public event Action ChangedAB;
        /// <summary>
        /// Routes one log entry by chart flags: the live chart takes it while its IsLiveRead is
        /// true, and the offline chart takes it while its own IsLiveRead is false. The flags are
        /// always set together by OnWatch and OnViewLog, so an entry normally lands in exactly one
        /// chart.
        /// </summary>
        public void UpdateChart(HistoryLogEntry obj)
        {
            if (chartlive.IsLiveRead == true)
            {
                if (chartlive.IsOldVersion == true)
                {
                    chartlive.Add(ChartDataFactory.CreateDataOld(obj));
                }
                else
                {
                    chartlive.Add(ChartDataFactory.CreateData(obj));
                }
                RaisePropertyChanging("ChartLive");
            }
            if (chartoffline.IsLiveRead == false)
            {
                if (chartoffline.IsOldVersion == true)
                {
                    chartoffline.Add(ChartDataFactory.CreateDataOld(obj));
                }
                else
                {
                    chartoffline.Add(ChartDataFactory.CreateData(obj));
                }
            }
        }

        /// <summary>
        /// Saving exports storage together with the offline chart, so it needs a loaded storage.
        /// </summary>
        private bool CanSave()
        {
            return storage != null;
        }

        /// <summary>
        /// Refuses to save when the offline chart fails its CheckChart test. Otherwise it asks for
        /// a file and writes the converted CSV text. Only write errors are caught and shown.
        /// </summary>
        private void OnSave()
        {
            bool parsedata = chartoffline.CheckChart();
            if (parsedata == false)
            {
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = Resources.Plot_CvsFileDefaultName,
                AddExtension = true,
                Filter = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex = 0,
                Title = Resources.Plot_CsvFileSaveDialogTitle,
            };
            bool? result = dialog.ShowDialog(Application.Current.MainWindow);

            if (result == true)
            {
                var converter = new HistoryLogCsvConverter();
                StringBuilder data = converter.Convert(storage, chartoffline);

                try
                {
                    using (var writer = new System.IO.StreamWriter(dialog.FileName))
                    {
                        writer.Write(data);
                    }
                }
                catch (Exception e)
                {
                    CustomMessageBox.Show(e.Message, Resources.ErrorMessageDialogTitel);
                }
            }
        }

        /// <summary>
        /// Sends the selected record mask and the edited interval to whoever handles SaveRequest.
        /// </summary>
        private void OnSettingsSave()
        {
            var prmRawData = this.GetRtdbData();
            if (prmRawData != null)
            {
                OnSaveRequest(prmRawData);
            }
        }
        public event Action<IEnumerable<ParameterRawData>> SaveRequest;
        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            Action<IEnumerable<ParameterRawData>> Handler = SaveRequest;
            if (Handler != null)
            {
                Handler(prmRawData);
            }
        }

        /// <summary>
        /// Asks for the device values again and re-arms bSetHistory through RaiseLoadRequest. The
        /// checkboxes are reset at once from the cached HistoryMask; the SetDepending mask handler
        /// updates them again when a new mask arrives.
        /// </summary>
        private void OnSettingsLoad()
        {
            RaiseLoadRequest(GetDependending());
            UpdateTrands(HistoryMask);
        }

        public event Action<IEnumerable<ParameterNames>> LoadRequest;
        private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            // Set before the request, so the reply's interval overwrites any edit in
            // SetHistoryInterval.
            bSetHistory = true;
            Action<IEnumerable<ParameterNames>> Handler = LoadRequest;
            if (Handler != null)
            {
                Handler(parameterNamesForReadDataFromRtdb);
            }
        }

        /// <summary>
        /// Replaces the storage and refreshes the statistics. LoadTime is updated even for a null
        /// storage. With entries present, start and end come from the first and last timestamps,
        /// the interval is their difference, the maximum count comes from storage, and the offline
        /// chart is rebuilt. Errors are shown in a message box.
        /// </summary>
        public void UpdateLogData(IHistoryStorage newStorage)
        {
            storage = newStorage;
            statistic.LoadTime = DateTime.Now.ToString();

            if (storage != null)
            {

                statistic.EntryCount = storage.Entries.Count();
                if (statistic.EntryCount > 0)
                {
                    try
                    {
                        HistoryLogEntry firstRecord = storage.Entries.First();
                        HistoryLogEntry lastRecord = storage.Entries.Last();

                        DateTime start = firstRecord.TimeStamp;
                        DateTime end = lastRecord.TimeStamp;
                        statistic.StartTime = start.ToString();
                        statistic.EndTime = end.ToString();
                        statistic.Interval = (end - start).ToString();
                        // Overrides the firmware- or demo-based limit set in the FirmwareVer
                        // handler with the storage's own capacity.
                        statistic.MaxEntryCount = storage.MaxCount;
                        ReloadViewLog();
                    }
                    catch (Exception e)
                    {
                        CustomMessageBox.Show(e.Message, Resources.ErrorMessageDialogTitel);
                    }
                }
                RaisePropertyChanged("StrLastDate");
            }
        }

        /// <summary>
        /// Days of recording left, as a whole number. HistoryInterval is treated as minutes per
        /// entry and multiplied by Statistic.LeaveMessases. Example: an interval of 5 and 6000
        /// entries left gives 30000 minutes, about 20.8 days, shown as "20" because the cast
        /// truncates. It is empty in demo mode and when the statistic has no entry count text.
        /// </summary>
        public string StrLastDate
        {
            get
            {
                if (DemoMode)
                {
                    return "";
                }
                DateTime now = DateTime.Now;
                if (Statistic.StrEntryCount.Length > 0)
                {
                    DateTime last = now.AddMinutes(HistoryInterval * Statistic.LeaveMessases);
                    return String.Format("{0}", (int)((last - now).TotalDays));
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Builds an opaque color from a 0xRRGGBB value; higher bits are dropped by the byte casts.
        /// For example, 0xCC6600 gives red 0xCC, green 0x66 and blue 0x00.
        /// </summary>
        private static Color ToColor(uint iCol)
        {
            return Color.FromArgb(255, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)(iCol));
        }


        public ICommand SaveCommand
        {
            get { return saveCmd; }
        }

        public ICommand WatchCommand
        {
            get { return watchCmd; }
        }

        public ICommand SaveIntervalCommand
        {
            get { return saveIntervalCmd; }
        }

        public ICommand ViewCommand
        {
            get { return viewCmd; }
        }

        public ICommand ImportCsvCommand
        {
            get { return importCsvCommand; }
        }

        public ICommand SaveSettingsCommand
        {
            get { return savesettingsCmd; }
        }

        public ICommand LoadSettingsCommand
        {
            get { return loadsettingsCmd; }
        }

        public ICommand ResetSettingsCommand
        {
            get { return resetsettingsCmd; }
        }

        public HistoryStatisticViewModel Statistic
        {
            get { return statistic; }
        }

        /// <summary>
        /// Only acts when the customer reset type is 0. It then raises RestoreToDefaults with a
        /// single SERVICEMENU_FUNCTION_REQ value of 2 and reloads the data.
        /// </summary>
        private void OnSettingsReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                ParameterRawData[] prdsData = new ParameterRawData[]
                {
                    new ParameterRawData(ParameterNames.SERVICEMENU_FUNCTION_REQ, RtdbDataConverter.ToRaw(2u))
                };
                OnRestoreToDefaults(prdsData);
                OnLoad();
            }
        }
        public event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        private void OnRestoreToDefaults(IEnumerable<ParameterRawData> prdsData)
        {
            Action<IEnumerable<ParameterRawData>> Handler = RestoreToDefaults;
            if (Handler != null)
            {
                Handler(prdsData);
            }
        }

        public PlotSettingsViewModal PlotSettings
        {
            get
            {
                return plotsettings;
            }
        }

        /// <summary>
        /// Set by the FirmwareVer handler and copied to both charts there.
        /// </summary>
        public bool IsOldVersion { get; set; }

        /// <summary>
        /// Builds the commands, charts, statistics and both trend arrays. Watching uses the base
        /// class's CanLoad guard. Viewing and saving use CanViewLog and CanSave.
        /// </summary>
        public PlotViewModel()
            : base(CitizenId.TabPlot)
        {
            this.saveCmd = new RelayCommand(OnSave, CanSave);
            this.savesettingsCmd = new RelayCommand(this.OnSettingsSave);
            this.loadsettingsCmd = new RelayCommand(this.OnSettingsLoad);
            this.resetsettingsCmd = new RelayCommand(this.OnSettingsReset);
            this.watchCmd = new RelayCommand(OnWatch, CanLoad);
            this.viewCmd = new RelayCommand(OnViewLog, CanViewLog);
            this.importCsvCommand = new RelayCommand(OnImportCsv);

            this.plotsettings = new PlotSettingsViewModal();
            // historyInterval already starts at 1, so the setter raises nothing; the notification
            // is raised explicitly instead.
            this.HistoryInterval = 1;
            RaisePropertyChanged("HistoryInterval");

            this.storage = null;
            this.statistic = new HistoryStatisticViewModel
            {
                EntryCount = 0,
                StartTime = Resources.Plot_StartTimeUnknownDiscription,
                EndTime = Resources.Plot_EndTimeUnknownDiscription,
                Interval = Resources.Plot_IntervalUnknownDiscription,
                LoadTime = Resources.Plot_LoadTimeNeverDiscription,
            };

            this.chartlive = new ChartViewModel();
            this.chartoffline = new ChartViewModel();

            this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // Order matters: each position is tied to a fixed mask bit in UpdateTrands,
            // SetDepending and GetRtdbData.
            this.trands = new[] {
                new TrandViewModel(Resources.Plot_Hrc2TemperatureTitle, ParameterNames.RAM_IDX_T5, ToColor(0xCCCC00), CitizenId.TrandRamIdxT5, Resources.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Resources.Plot_T1TemperatureTitle, ParameterNames.RAM_IDX_T1, ToColor(0xFFcc00), CitizenId.TrandRamIdxT1),
                new TrandViewModel(Resources.Plot_T2TemperatureTitle, ParameterNames.RAM_IDX_T2, ToColor(0xff9900),CitizenId.TrandRamIdxT2),
                new TrandViewModel(Resources.Plot_T3TemperatureTitle, ParameterNames.RAM_IDX_T3, ToColor(0xCC6600),CitizenId.TrandRamIdxT3),
                new TrandViewModel(Resources.Plot_T4TemperatureTitle, ParameterNames.RAM_IDX_T4, ToColor(0xff3300),CitizenId.TrandRamIdxT4),
                new TrandViewModel(Resources.Plot_Fan1TahoTitleA, ParameterNames.HAL_TAHO_1, ToColor(0x3300ff),CitizenId.TrandHALTaho1),
                new TrandViewModel(Resources.Plot_Fan2TahoTitleA, ParameterNames.HAL_TAHO_2, ToColor(0x336699), CitizenId.TrandHALTaho2),
                 new TrandViewModel(Resources.Plot_RH3CorrectedTitle, ParameterNames.RAM_IDX_RH3_CORRECTED, ToColor(0x999900),CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Resources.Plot_VOC, ParameterNames.HVAC_VOC_VAL,ToColor(0x666666), CitizenId.TrandVOC),
                new TrandViewModel(Resources.Plot_HAC_CO2Tltle, ParameterNames.HVAC_CO2_VAL, ToColor(0x000000), CitizenId.TrandHACCO2Val),
                new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle,ParameterNames.RAM_IDX_PRE_HET,ToColor(0x33cccc),CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Resources.Plot_BypassState,ParameterNames.HAL_BYP_STATE, ToColor(0x339933),CitizenId.TrandHALByp_State),
                new TrandViewModel(Resources.Plot_Di1InputTitle,ParameterNames.HAL_DIGITAIL_INPUT1, ToColor(0x999900),CitizenId.TrandHALDI1),
                new TrandViewModel(Resources.Plot_Di2InputTitle, ParameterNames.HAL_DIGITAIL_INPUT2, ToColor(0x999999),CitizenId.TrandHALDI2),
            };
            // Must list the same trends in the same order as trands, because both arrays are
            // indexed with one shared mapping.
            this.trandssettings = new[] {
                new TrandViewModel(Resources.Plot_Hrc2TemperatureTitle, ParameterNames.RAM_IDX_T5, ToColor(0xCCCC00), CitizenId.TrandRamIdxT5, Resources.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Resources.Plot_T1TemperatureTitle, ParameterNames.RAM_IDX_T1, ToColor(0xFFcc00), CitizenId.TrandRamIdxT1),
                new TrandViewModel(Resources.Plot_T2TemperatureTitle, ParameterNames.RAM_IDX_T2, ToColor(0xff9900),CitizenId.TrandRamIdxT2),
                new TrandViewModel(Resources.Plot_T3TemperatureTitle, ParameterNames.RAM_IDX_T3, ToColor(0xCC6600),CitizenId.TrandRamIdxT3),
                new TrandViewModel(Resources.Plot_T4TemperatureTitle, ParameterNames.RAM_IDX_T4, ToColor(0xff3300),CitizenId.TrandRamIdxT4),
                new TrandViewModel(Resources.Plot_Fan1TahoTitleA, ParameterNames.HAL_TAHO_1, ToColor(0x3300ff),CitizenId.TrandHALTaho1),
                new TrandViewModel(Resources.Plot_Fan2TahoTitleA, ParameterNames.HAL_TAHO_2, ToColor(0x336699), CitizenId.TrandHALTaho2),
                 new TrandViewModel(Resources.Plot_RH3CorrectedTitle, ParameterNames.RAM_IDX_RH3_CORRECTED, ToColor(0x999900),CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Resources.Plot_VOC, ParameterNames.HVAC_VOC_VAL,ToColor(0x666666), CitizenId.TrandVOC),
                new TrandViewModel(Resources.Plot_HAC_CO2Tltle, ParameterNames.HVAC_CO2_VAL, ToColor(0x000000), CitizenId.TrandHACCO2Val),
                new TrandViewModel(Resources.Plot_PreheaterDutyCycleTitle,ParameterNames.RAM_IDX_PRE_HET,ToColor(0x33cccc),CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Resources.Plot_BypassState,ParameterNames.HAL_BYP_STATE, ToColor(0x339933),CitizenId.TrandHALByp_State),
                new TrandViewModel(Resources.Plot_Di1InputTitle,ParameterNames.HAL_DIGITAIL_INPUT1, ToColor(0x999900),CitizenId.TrandHALDI1),
                new TrandViewModel(Resources.Plot_Di2InputTitle, ParameterNames.HAL_DIGITAIL_INPUT2, ToColor(0x999999),CitizenId.TrandHALDI2),
            };
        }
    }
}
