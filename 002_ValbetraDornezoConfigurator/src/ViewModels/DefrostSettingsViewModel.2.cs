/*
 * Edits the defrost settings: outdoor temperature limit, lower and upper exhaust temperature
 * limits, minimum efficiency, minimum time before defrost and minimum defrost time. SetDepending
 * copies each matching device value into its entry whenever it changes, with no zero check, and
 * this class never changes IsEnabled. GetRtdbData sends the six values back in the same order as
 * GetDependending. The outdoor and lower limits and the efficiency go out as double, and the upper
 * limit and both times as uint. The class does not override OnReset.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DefrostSettingsViewModel : SettingPartViewModel,IRtdbDependent, IRtdbUpdates
    {
        private readonly RangeSettingViewModel outdorTempLimit;
        private readonly RangeSettingViewModel exhaustTempLowLimit;
        private readonly RangeSettingViewModel exhaustTempUpLimit;
        private readonly RangeSettingViewModel minEfficiency;
        private readonly RangeSettingViewModel minTimeBeforeDefrost;
        private readonly RangeSettingViewModel minDefrostTime;
        private readonly ISystemSettings systemSettings;

        public DefrostSettingsViewModel()
            : base(CitizenId.SettingDefrost, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            outdorTempLimit = systemSettings.CustomerSettings.OutdorTempLimit;
            exhaustTempLowLimit = systemSettings.CustomerSettings.ExhaustTempLowLimit;
            exhaustTempUpLimit = systemSettings.CustomerSettings.ExhaustTempUpLimit;
            // Created as a new entry that takes the minimum, maximum and value of
            // CustomerSettings.MinEfficiency at construction, with Exponent 0.05 and two decimals
            // shown. After that, its value changes only through the DefrostEffLimit handler or the
            // user.
            minEfficiency = new RangeSettingViewModel
                            {
                                Minimum = systemSettings.CustomerSettings.MinEfficiency.Minimum,
                                Maximum = systemSettings.CustomerSettings.MinEfficiency.Maximum,
                                Value = systemSettings.CustomerSettings.MinEfficiency.Value,
                                Exponent = 0.05,
                                ValueFormat = "0.00"
                            }; ;
            minTimeBeforeDefrost = systemSettings.CustomerSettings.MinTimeBeforeDefrost;
            minDefrostTime = systemSettings.CustomerSettings.MinDefrostTime;
        }


        public RangeSettingViewModel OutdorTempLimit
        {
            get { return outdorTempLimit; }
        }

        public RangeSettingViewModel ExhaustTempLowLimit
        {
            get { return exhaustTempLowLimit; }
        }

        public RangeSettingViewModel ExhaustTempUpLimit
        {
            get { return exhaustTempUpLimit; }
        }

        public RangeSettingViewModel MinEfficiency
        {
            get { return minEfficiency; }
        }

        public RangeSettingViewModel MinTimeBeforeDefrost
        {
            get { return minTimeBeforeDefrost; }
        }

        public RangeSettingViewModel MinDefrostTime
        {
            get { return minDefrostTime; }
        }

        public void SetDepending(DataManager dataManager)
        {
            var outdoorTempLimit = dataManager.OutdoorTempLimit;
            // Each handler copies the device value straight into its entry, so a zero is taken as
            // a real value.
            outdoorTempLimit.Changed += () => outdorTempLimit.Value = outdoorTempLimit.Value;

            var defrostTempLimit = dataManager.DefrostTempLowLimit;
            defrostTempLimit.Changed += () => exhaustTempLowLimit.Value = defrostTempLimit.Value;

            var defrostMaxTempLimit = dataManager.DefrostTempUpLimit;
            defrostMaxTempLimit.Changed += () => exhaustTempUpLimit.Value = defrostMaxTempLimit.Value;

            var defrostEff = dataManager.DefrostEffLimit;
            defrostEff.Changed += () => minEfficiency.Value = defrostEff.Value;

            var minTimeBerore = dataManager.DefrostMinTimeBefore;
            minTimeBerore.Changed += () => minTimeBeforeDefrost.Value = minTimeBerore.Value;

            var defrostminTime = dataManager.DefrostMinTime;
            defrostminTime.Changed += () => minDefrostTime.Value = defrostminTime.Value;
        }

        /// <summary>
        /// Same six parameters, in the same order, that GetRtdbData writes.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new[]
                {
                    ParameterNames.prmIndexOutDoorTempLimit,
                    ParameterNames.prmIndexDefrostTempLowLimit,
                    ParameterNames.prmIndexDefrostTempUpLimit,
                    ParameterNames.prmIndexDefrostEfficiencyLimit,
                    ParameterNames.prmIndexMinTimeBeforeDefrost,
                    ParameterNames.prmIndexMinDefrostTime
                };
        }

        /// <summary>
        /// The uint casts drop any fraction, so a minimum defrost time of 12.8 is sent as 12, while
        /// the double values keep their fraction.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            return new[]
            {
                new ParameterRawData(ParameterNames.prmIndexOutDoorTempLimit,
                                     RtdbDataConverter.ToRaw((double) outdorTempLimit.Value)),
                new ParameterRawData(ParameterNames.prmIndexDefrostTempLowLimit,
                                     RtdbDataConverter.ToRaw((double) exhaustTempLowLimit.Value)),
                new ParameterRawData(ParameterNames.prmIndexDefrostTempUpLimit,
                                     RtdbDataConverter.ToRaw((uint) exhaustTempUpLimit.Value)),
                new ParameterRawData(ParameterNames.prmIndexDefrostEfficiencyLimit,
                                     RtdbDataConverter.ToRaw((double) minEfficiency.Value)),
                new ParameterRawData(ParameterNames.prmIndexMinTimeBeforeDefrost,
                                     RtdbDataConverter.ToRaw((uint) minTimeBeforeDefrost.Value)),
                new ParameterRawData(ParameterNames.prmIndexMinDefrostTime,
                                     RtdbDataConverter.ToRaw((uint) minDefrostTime.Value)),
            };
        }
    }
}
