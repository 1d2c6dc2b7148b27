/*
 * Edits which trend channels the device records into its history log and how often it logs them.
 * SetDepending subscribes to the device's history mask and timer parameters. Each mask change sets
 * IsTaken on the fourteen trend entries, and each timer change updates HistoryInterval.
 * GetRtdbData runs the inverse: it packs the IsTaken flags back into a mask and pairs it with the
 * interval, and SaveIntervalCommand sends that pair out through SaveRequest. The position of each
 * entry in the trend array ties it to its mask bit, so both mappings depend on the order built in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

using Unity;

using GalaSoft.MvvmLight.CommandWpf;

using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;

using Valbetra.Dornezo.Core;

using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class PlotSettingsViewModal : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings _systemSettings;
        private readonly TrandViewModel[] _trands;
        /// <summary>
        /// Backs the bound HistoryInterval and stays at 1 until the device reports a value.
        /// </summary>
        private uint _historyInterval = 1;
        /// <summary>
        /// Holds the last interval received from the device. A user edit to HistoryInterval is
        /// overwritten only when this device value itself changes.
        /// </summary>
        private uint _thistoryInterval = 1;

        public PlotSettingsViewModal()
            : base(CitizenId.SettingPlot, ResetSettingsAvailable.Allowed)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            SaveIntervalCommand = new RelayCommand(OnSaveInterval);

            // Array position is the key for both bit mappings below. Entries 0-4 use mask bits
            // 4-8, entries 5-11 use bits 11-17, and the two digital-input entries at 12 and 13 use
            // bits 2 and 3. Inserting or reordering entries shifts these assignments.
            _trands = new[] { 
                new TrandViewModel(ResourcesUniq.Plot_Hrc2TemperatureTitle, ParameterNames.RH2TEMP, ToColor(0xCCCC00), CitizenId.TrandRamIdxT5, ResourcesUniq.Tool_Tip_Plot_Hrc2TemperatureTitle),
                new TrandViewModel(Properties.Resources.Plot_T1TemperatureTitle, ParameterNames.T1TEMP, ToColor(0xFFCC00), CitizenId.TrandRamIdxT1),
                new TrandViewModel(Properties.Resources.Plot_T2TemperatureTitle, ParameterNames.T1TEMP+1, ToColor(0xFF9900), CitizenId.TrandRamIdxT2),
                new TrandViewModel(Properties.Resources.Plot_T3TemperatureTitle, ParameterNames.T1TEMP+2, ToColor(0xCC6600), CitizenId.TrandRamIdxT3),
                new TrandViewModel(Properties.Resources.Plot_T4TemperatureTitle, ParameterNames.T1TEMP+3, ToColor(0xFF3300), CitizenId.TrandRamIdxT4),
                new TrandViewModel(Properties.Resources.Plot_Fan1TahoTitleA, ParameterNames.FAN1TAHO, ToColor(0x3300FF), CitizenId.TrandHALTaho1),
                new TrandViewModel(Properties.Resources.Plot_Fan2TahoTitleA, ParameterNames.FAN2TAHO, ToColor(0x336699), CitizenId.TrandHALTaho2),
                new TrandViewModel(Properties.Resources.Plot_RH3CorrectedTitle, ParameterNames.RH3CORRECTED, ToColor(0x999900), CitizenId.TrandRamIdxRh3Corrected),
                new TrandViewModel(Properties.Resources.Plot_VOC, ParameterNames.VOC, ToColor(0x666666), CitizenId.TrandVOC),
                new TrandViewModel(Properties.Resources.Plot_HAC_CO2Tltle, ParameterNames.HAC_CO2_VAL, ToColor(0x00), CitizenId.TrandHACCO2Val),
                new TrandViewModel(Properties.Resources.Plot_PreheaterDutyCycleTitle, ParameterNames.RPREWPIDOUT, ToColor(0x33CCCC), CitizenId.TrandPreheaterDutyCycle),
                new TrandViewModel(Properties.Resources.Plot_BypassState, ParameterNames.HALBYP_STATE, ToColor(0x339933), CitizenId.TrandHALByp_State),
                               
                new TrandViewModel(Properties.Resources.Plot_Di1InputTitle, ParameterNames.DI1INPUT, ToColor(0x999900), CitizenId.TrandHALDI1), 
                new TrandViewModel(Properties.Resources.Plot_Di2InputTitle, ParameterNames.DI2INPUT, ToColor(0x999999), CitizenId.TrandHALDI2)
            };
        }

        public bool IsOldVersion { get; set; }

        public ICommand SaveIntervalCommand { get; }
        public IEnumerable<TrandViewModel> Trends { get { return _trands; } }

        public uint HistoryInterval
        {
            get { return _historyInterval; }
            set
            {
                // Notifies only on a real change, so re-assigning the same interval is silent.
                if (_historyInterval != value)
                {
                    _historyInterval = value;
                    RaisePropertyChanged("HistoryInterval");
                }
            }
        }

        public void SetDepending(DataManager dataManager)
        {

            // Decodes the mask into IsTaken flags. The loop index only picks a case, and each case
            // reads one bit. For example, value 0x14 (bits 2 and 4) takes trends 12 and 0 and
            // clears all the others. Bits 0, 1, 9, 10 and those above 17 are never read.
            dataManager.HistoryRecordMask.Changed += () =>
            {
                var value = (dataManager.HistoryRecordMask.Value);
                for (int i = 0; i < _trands.Length; ++i)
                {
                    switch (i)
                    {
                        case 0: _trands[12].IsTaken = ((value >> 0x2) & 1) == 1; break;
                        case 1: _trands[13].IsTaken = ((value >> 0x3) & 1) == 1; break;

                        case 2: _trands[0].IsTaken = ((value >> 0x4) & 1) == 1; break;
                        case 3: _trands[1].IsTaken = ((value >> 0x5) & 1) == 1; break;
                        case 4: _trands[2].IsTaken = ((value >> 0x6) & 1) == 1; break;
                        case 5: _trands[3].IsTaken = ((value >> 0x7) & 1) == 1; break;

                        case 6: _trands[4].IsTaken = ((value >> 0x8) & 1) == 1; break;

                        case 7: _trands[5].IsTaken = ((value >> 0xb) & 1) == 1; break;
                        case 8: _trands[6].IsTaken = ((value >> 0xc) & 1) == 1; break;
                        case 9: _trands[7].IsTaken = ((value >> 0xd) & 1) == 1; break;
                        case 10: _trands[8].IsTaken = ((value >> 0xe) & 1) == 1; break;
                        case 11: _trands[9].IsTaken = ((value >> 0xf) & 1) == 1; break;
                        case 12: _trands[10].IsTaken = ((value >> 0x10) & 1) == 1; break;
                        case 13: _trands[11].IsTaken = ((value >> 0x11) & 1) == 1; break;


                    }
                }

                // Raised once after every flag is set, so the list binding refreshes a single
                // time.
                RaisePropertyChanged("Trends");
            };

            dataManager.HistoryLogInterval.Changed += () =>
            {
                // Compares against the cached device value rather than the bound property. A
                // pending user edit therefore survives repeated notifications that carry the same
                // device value.
                if (_thistoryInterval != dataManager.HistoryLogInterval.Value)
                {
                    _thistoryInterval = dataManager.HistoryLogInterval.Value;
                    // Goes through the setter, which raises its own notification only if the bound
                    // value differed.
                    HistoryInterval = _thistoryInterval;
                    RaisePropertyChanged("HistoryInterval");
                }
            };

        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // The same two parameters that SetDepending listens to and GetRtdbData writes.
            return new[] { ParameterNames.HISTORY_MASK, ParameterNames.HISTORY_TIMER };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Each index adds a distinct power of two, so the sum equals a bitwise OR. For
            // example, trends 1, 5 and 13 taken give 0x20 + 0x800 + 0x8 = 0x828, which decodes
            // back to the same three trends.
            uint val = 0;

            for (int i = 0; i < _trands.Length; ++i)
            {
                if (_trands[i].IsTaken)
                {
                    switch (i)
                    {
                        case 0: val += 0x10; break;
                        case 1: val += 0x20; break;
                        case 2: val += 0x40; break;
                        case 3: val += 0x80; break;
                        case 4: val += 0x100; break;

                        case 5: val += 0x800; break;
                        case 6: val += 0x1000; break;
                        case 7: val += 0x2000; break;
                        case 8: val += 0x4000; break;
                        case 9: val += 0x8000; break;
                        case 10: val += 0x10000; break;
                        case 11: val += 0x20000; break;
                        case 12: val += 0x0004; break;
                        case 13: val += 0x0008; break;
                    }
                }
            }

            // The timer is returned together with the mask, so saving the interval also writes the
            // current trend selection.
            return new[]
            {
                new ParameterRawData(ParameterNames.HISTORY_MASK, RtdbDataConverter.ToRaw(val)),
                new ParameterRawData(ParameterNames.HISTORY_TIMER, RtdbDataConverter.ToRaw(HistoryInterval))
            };
        }

        public event Action<IEnumerable<ParameterRawData>> SaveRequest;

        /// <summary>
        /// Bound to SaveIntervalCommand and sends the mask and the interval in one request.
        /// </summary>
        private void OnSaveInterval()
        {
            var value = GetRtdbData();
            if (value != null)
                OnSaveRequest(value);

        }

        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // Invokes a local copy so the null check and the call see the same handler list; with
            // no subscribers nothing is sent.
            var copy = SaveRequest;
            copy?.Invoke(prmRawData);
        }

        private static Color ToColor(uint iCol)
        {
            // Splits 0xRRGGBB into an opaque colour, and the byte casts drop the higher bits. For
            // example, 0xFF9900 gives R 0xFF, G 0x99, B 0x00, and 0x00 gives black.
            return Color.FromArgb(0xff, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)(iCol));
        }
    }
}
