/*
 * Edits three afterheater temperature setpoints (supply air, extract air and room) as range
 * settings and exchanges them with the real-time database. After construction, SetDepending
 * attaches change handlers so that database values flow into the settings. GetDependending names
 * the same three parameters, and GetRtdbData sends the settings back as raw values. A setpoint of
 * 0 means the setting is off in both directions: an incoming 0 disables the setting, and a
 * disabled setting is written as 0. OnReset reloads values and enabled flags from the customer
 * settings in one of two ways.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AfterheatSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings _systemSettings;
        private bool _isAfterheatActive;

        public AfterheatSettingsViewModel():base(CitizenId.SettingAfterheat, ResetSettingsAvailable.Allowed)
        {            
            // Resolved from the shared Unity container, so ISystemSettings must be registered
            // before this view model is constructed.
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            SupplyAirTemp = _systemSettings.CustomerSettings.SupplyAirTemp;
            ExtractAirTemp = _systemSettings.CustomerSettings.ExtractAirTemp;
            RoomTemp = _systemSettings.CustomerSettings.RoomTemp;

            // Supply and extract start enabled. Room keeps the enabled state of its customer
            // setting until a database value or CheckBox_Click changes it.
            SupplyAirTemp.IsEnabled = true;
            ExtractAirTemp.IsEnabled = true;
        }
       public bool IsAfterheatActive
        {
            get { return _isAfterheatActive; }
            set
            {
                _isAfterheatActive = value;
                RaisePropertyChanged("IsAfterheatActive");
            }
        }

        public RangeSettingViewModel ExtractAirTemp { get; }
        public RangeSettingViewModel RoomTemp { get; }
        public RangeSettingViewModel SupplyAirTemp { get; }

        public void SetDepending(DataManager dataManager)
        {
            // Each setpoint handler treats 0 as switched off and disables the setting, leaving its
            // last value as it was. Any other value enables the setting and copies the value in.
            // For example, T2 = 22 enables SupplyAirTemp with Value 22.
            var t2 = dataManager.AfterHeaterT2Setpoint;
            t2.Changed += () =>
            {
                if (t2.Value == 0)
                {
                    SupplyAirTemp.IsEnabled = false;
                }
                else
                {
                    SupplyAirTemp.IsEnabled = true;
                    SupplyAirTemp.Value = t2.Value;
                }
            };
            var t3 = dataManager.AfterHeaterT3Setpoint;
            t3.Changed += () =>
            {
                if (t3.Value == 0)
                {
                    ExtractAirTemp.IsEnabled = false;
                }
                else
                {
                    ExtractAirTemp.IsEnabled = true;
                    ExtractAirTemp.Value = t3.Value;
                }
            };
            var t5 = dataManager.AfterHeaterT5Setpoint;
            t5.Changed += () =>
            {
                if (t5.Value == 0)
                {
                    RoomTemp.IsEnabled = false;
                }
                else
                {
                    RoomTemp.IsEnabled = true;
                    RoomTemp.Value = t5.Value;
                }
            };

            // IsAfterheatActive is recomputed from CheckComponent for AfterHeater each time the
            // Hac1 component set changes, which also raises its property change.
            dataManager.Hac1Components.Changed += () => { IsAfterheatActive = dataManager.Hac1Components.CheckComponent(Components.AfterHeater); };
            
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // These are the same three parameters that GetRtdbData writes and SetDepending listens
            // to.
            return new[]
            {
                ParameterNames.prmRomIdxAfterHeaterT2SetPoint, 
                ParameterNames.prmRomIdxAfterHeaterT3SetPoint,
                ParameterNames.prmRomIdxAfterHeaterT5SetPoint
            };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // A disabled setting is sent as 0, which the SetDepending handlers read back as
            // disabled. An enabled value is rounded to a whole number using Math.Round's default
            // round-half-to-even rule, so 21.6 gives 22, and 22.5 also gives 22.
            int t2 = 0;
            if (SupplyAirTemp.IsEnabled) 
                t2 = (int)Math.Round(SupplyAirTemp.Value);

            int t3 = 0;
            if (ExtractAirTemp.IsEnabled) 
                t3 = (int)Math.Round(ExtractAirTemp.Value); ;

            int t5 = 0;
            if (RoomTemp.IsEnabled) 
                t5 = (int)Math.Round(RoomTemp.Value);
            
            return new[]
            {
                new ParameterRawData(ParameterNames.prmRomIdxAfterHeaterT2SetPoint, RtdbDataConverter.ToRaw(t2)), 
                new ParameterRawData(ParameterNames.prmRomIdxAfterHeaterT3SetPoint, RtdbDataConverter.ToRaw(t3)),
                new ParameterRawData(ParameterNames.prmRomIdxAfterHeaterT5SetPoint, RtdbDataConverter.ToRaw(t5))
            };
        }

        /// <summary>
        /// Only the room setting is switched on here. Supply and extract are enabled through
        /// database values or a reset.
        /// </summary>
        public void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            RoomTemp.IsEnabled = true;
        }

        public override void OnReset()
        {
            // When TypeReset is 0, the base reset runs first. Then the supply value and all three
            // enabled flags are copied from the plain customer settings; the extract and room
            // values are not copied here.
            if (_systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
                SupplyAirTemp.Value = _systemSettings.CustomerSettings.SupplyAirTemp.Value;
                SupplyAirTemp.IsEnabled = _systemSettings.CustomerSettings.SupplyAirTemp.IsEnabled;
                ExtractAirTemp.IsEnabled = _systemSettings.CustomerSettings.ExtractAirTemp.IsEnabled;
                RoomTemp.IsEnabled = _systemSettings.CustomerSettings.RoomTemp.IsEnabled;
            }
            else
            {
                // For any other TypeReset, values and enabled flags come from the per-parameter
                // customer settings for T2, T3 and T5.
                SupplyAirTemp.Value = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT2SetPoint.Value;
                SupplyAirTemp.IsEnabled = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT2SetPoint.IsEnabled;
                ExtractAirTemp.Value = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT3SetPoint.Value;
                ExtractAirTemp.IsEnabled = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT3SetPoint.IsEnabled;
                RoomTemp.Value = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT5SetPoint.Value;
                RoomTemp.IsEnabled = _systemSettings.CustomerSettings.prmRomIdxAfterHeaterT5SetPoint.IsEnabled;
            }
            
            
        }
    }
}
