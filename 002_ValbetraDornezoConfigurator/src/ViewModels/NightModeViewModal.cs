/*
 * Edits night mode: an on/off flag taken from the Night bit of the unit mode, plus start and end
 * times built from separate hour and minute parameters. SetDepending wires DataManager change
 * handlers that keep the three properties in step with the RTDB, GetRtdbData turns them back into
 * five raw parameters, and OnReset reloads them from customer settings when the reset type is 1.
 */
using System;
using System.Collections.Generic;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class NightModeViewModal : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        private bool isNightModeEnable;
        private TimeSpan endTime;
        private TimeSpan startTime;
        /// <summary>
        /// Last unit mode seen; starts at the enum's zero value, so an incoming zero does not touch
        /// IsNightModeEnable.
        /// </summary>
        private UnitModes ramIdxUnitModeValue;

        public NightModeViewModal() : base(CitizenId.SettingNightMode, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
        }

        public bool IsNightModeEnable
        {
            get { return isNightModeEnable; }
            set
            {
                isNightModeEnable = value;
                RaisePropertyChanged("IsNightModeEnable");
            }
        }

        public TimeSpan EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        public void SetDepending(DataManager dataManager)
        {
            // Only a changed mode updates the flag, which is on when every Night bit is set in the
            // value.
            dataManager.RamIdxUnitMode.Changed += () =>
                {
                    var val = (UnitModes)dataManager.RamIdxUnitMode.Value;
                    if (ramIdxUnitModeValue != val)
                    {
                        ramIdxUnitModeValue = val;
                        IsNightModeEnable = (val & UnitModes.Night) == UnitModes.Night;
                    }
                };
            // Both the hour and minute handlers rebuild the whole time from the current pair, so a
            // change to either gives a consistent value; hour 22 and minute 30 give 22:30.
            dataManager.RomIdxNightModeStartHour.Changed += () =>
                {
                    StartTime = new TimeSpan((int)dataManager.RomIdxNightModeStartHour.Value
                        ,(int)dataManager.RomIdxNightModeStartMin.Value,0);
                };
            dataManager.RomIdxNightModeStartMin.Changed += () =>
                {
                    StartTime = new TimeSpan((int)dataManager.RomIdxNightModeStartHour.Value
                        ,(int)dataManager.RomIdxNightModeStartMin.Value,0);
                };
            // Same rebuild for the end time, from the end hour and minute.
            dataManager.RomIdxNightModeEndHour.Changed += () =>
                {
                    EndTime = new TimeSpan((int)dataManager.RomIdxNightModeEndHour.Value
                        ,(int)dataManager.RomIdxNightModeEndMin.Value,0);
                };
            dataManager.RomIdxNightModeEndMin.Changed += () =>
                {
                    EndTime = new TimeSpan((int)dataManager.RomIdxNightModeEndHour.Value
                        ,(int)dataManager.RomIdxNightModeEndMin.Value,0);
                };
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            return new[]
                {
                    ParameterNames.IDxUnitMode,
                    ParameterNames.IDxNightModeStartHour,
                    ParameterNames.IDxNightModeStartMin,
                    ParameterNames.IDxNightModeEndHour,
                    ParameterNames.IDxNightModeEndMin
                };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // The mode is written as one of two fixed words chosen by the flag, not derived from
            // the last mode read. Times go out as their Hours and Minutes parts, so 22:30 writes
            // 22 and 30.
            return new[]
                {
                    new ParameterRawData(ParameterNames.IDxUnitMode, RtdbDataConverter.ToRaw(isNightModeEnable ? 0x0020u : 0x8020u)),
                    new ParameterRawData(ParameterNames.IDxNightModeStartHour, RtdbDataConverter.ToRaw((uint) startTime.Hours)),
                    new ParameterRawData(ParameterNames.IDxNightModeStartMin, RtdbDataConverter.ToRaw((uint) startTime.Minutes)),
                    new ParameterRawData(ParameterNames.IDxNightModeEndHour, RtdbDataConverter.ToRaw((uint) endTime.Hours)),
                    new ParameterRawData(ParameterNames.IDxNightModeEndMin, RtdbDataConverter.ToRaw((uint) endTime.Minutes))
                };
        }

        public override void OnReset()
        {
            // Any other reset type leaves the values unchanged; TimeSpan.Parse throws if a stored
            // time string is not a valid time.
            if (systemSettings.CustomerSettings.TypeReset == 1)
            {
                IsNightModeEnable = systemSettings.CustomerSettings.prmNightModeEnable;
                StartTime = TimeSpan.Parse(systemSettings.CustomerSettings.prmNightModeStart);
                EndTime = TimeSpan.Parse(systemSettings.CustomerSettings.prmNightModeEnd);
            }
        }
    }
}
