/*
 * Edits the after-heater setpoints for supply air, extract air and room temperature, and exchanges
 * them with the device database. SetDepending hooks Changed events so device values update the
 * three entries. A zero reading disables an entry, and any other reading enables the entry and
 * copies the value in. GetRtdbData goes the other way: it rounds each enabled entry, sends zero
 * for disabled ones, and writes them as the T2, T3 and T5 parameters. OnReset picks its source by
 * TypeReset, and IsAfterheatActive follows the after-heater bit of the Hac1 components.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AfterheatSettingsViewModel : SettingPartViewModel ,IRtdbDependent, IRtdbUpdates
    {
        /// <summary>
        /// Resolved once from the Unity container; OnReset reads CustomerSettings through it at
        /// reset time.
        /// </summary>
        private readonly ISystemSettings systemSettings;

        /// <summary>
        /// Supply air pairs with the T2 parameter, extract air with T3 and room with T5, in
        /// SetDepending, OnReset and GetRtdbData alike.
        /// </summary>
        private readonly RangeSettingViewModel supplyAirTemp;
        private readonly RangeSettingViewModel extractAirTemp;
        private readonly RangeSettingViewModel roomTemp;



        public AfterheatSettingsViewModel()
            : base(CitizenId.SettingAfterheat, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            supplyAirTemp = systemSettings.CustomerSettings.SupplyAirTemp;
            extractAirTemp = systemSettings.CustomerSettings.ExtractAirTemp;
            roomTemp = systemSettings.CustomerSettings.RoomTemp;

            // Supply and extract start enabled. Room keeps whatever state CustomerSettings gave it
            // until CheckBox_Click or a nonzero T5 reading enables it.
            supplyAirTemp.IsEnabled = true;
            extractAirTemp.IsEnabled = true;
       }




        public RangeSettingViewModel SupplyAirTemp
        {
            get { return supplyAirTemp; }
        }

        public RangeSettingViewModel ExtractAirTemp
        {
            get { return extractAirTemp; }
        }

        public RangeSettingViewModel RoomTemp
        {
            get { return roomTemp; }
        }

        /// <summary>
        /// Only ever enables the room entry; nothing here disables it except a zero T5 reading or a
        /// reset.
        /// </summary>
        public void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            RoomTemp.IsEnabled = true;
        }

        public override void OnReset()
        {
            // TypeReset 0 runs the base reset and then reloads from the CustomerSettings entries,
            // where only the supply value is reassigned and extract and room receive just their
            // enabled flags. Any other TypeReset loads all three values and flags from the
            // prmRomIdx T2, T3 and T5 entries.
            if (systemSettings.CustomerSettings.TypeReset==0)
            {
                base.OnReset();
                SupplyAirTemp.Value = systemSettings.CustomerSettings.SupplyAirTemp.Value;
                SupplyAirTemp.IsEnabled = systemSettings.CustomerSettings.SupplyAirTemp.IsEnabled;
                ExtractAirTemp.IsEnabled = systemSettings.CustomerSettings.ExtractAirTemp.IsEnabled;
                RoomTemp.IsEnabled = systemSettings.CustomerSettings.RoomTemp.IsEnabled;
            }
            else
            {
                SupplyAirTemp.Value = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT2SetPoint.Value;
                SupplyAirTemp.IsEnabled = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT2SetPoint.IsEnabled;
                ExtractAirTemp.Value = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT3SetPoint.Value;
                ExtractAirTemp.IsEnabled = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT3SetPoint.IsEnabled;
              
                RoomTemp.Value = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT5SetPoint.Value;
                RoomTemp.IsEnabled = systemSettings.CustomerSettings.prmRomIdxAfterHeaterT5SetPoint.IsEnabled;
            }
            
        }


        public void SetDepending(DataManager dataManager)
        {
            var afterHeaterT2Setpoint = dataManager.AfterHeaterT2Setpoint;
            // A zero from the device disables the entry and keeps its previous value. A T2 reading
            // of 19 enables supply air and sets it to 19.
            afterHeaterT2Setpoint.Changed += () =>
            {
                if (afterHeaterT2Setpoint.Value == 0)
                    supplyAirTemp.IsEnabled = false;
                else
                {
                    supplyAirTemp.IsEnabled = true;
                    supplyAirTemp.Value = afterHeaterT2Setpoint.Value;
                }
            };

            var afterHeaterT3Setpoint = dataManager.AfterHeaterT3Setpoint;
            afterHeaterT3Setpoint.Changed += () =>
            {
                if (afterHeaterT3Setpoint.Value == 0)
                    extractAirTemp.IsEnabled = false;
                else
                {
                    extractAirTemp.IsEnabled = true;
                    extractAirTemp.Value = afterHeaterT3Setpoint.Value;
                }
            };

            var afterHeaterT5Setpoint = dataManager.AfterHeaterT5Setpoint;
            afterHeaterT5Setpoint.Changed += () =>
            {
                if (afterHeaterT5Setpoint.Value == 0)
                    roomTemp.IsEnabled = false;
                else
                {
                    roomTemp.IsEnabled = true;
                    roomTemp.Value = afterHeaterT5Setpoint.Value;
                }
            };

            // Recomputed each time the Hac1 component set changes, from its AfterHeater bit.
            dataManager.Hac1Components.Changed += () =>
                                                      {
                                                          IsAfterheatActive = dataManager.Hac1Components.CheckComponent(Models.Components.AfterHeater);
                                                      };
        }

        private bool isAfterheatActive;

        public bool IsAfterheatActive
        {
            get { return isAfterheatActive; }
            set
            {
                isAfterheatActive = value;
                // Raises PropertyChanged on every set, even when the value is unchanged.
                RaisePropertyChanged("IsAfterheatActive");
               
            }
        }

        /// <summary>
        /// The same three parameters, in the same order, that GetRtdbData writes.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new ParameterNames[]
                   {
                       ParameterNames.prmIndexAfterHeaterT2SetPoint,
                       ParameterNames.prmIndexAfterHeaterT3SetPoint,
                       ParameterNames.prmIndexAfterHeaterT5SetPoint,
                   };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Disabled entries go out as zero, which SetDepending reads back as disabled, so the
            // enabled state survives a round trip.
            int tsi = 0;
            int tswi = 0;
            int tri = 0;
            if (supplyAirTemp.IsEnabled)
            {
                // Math.Round defaults to round-half-to-even, so 21.5 and 22.5 both become 22.
                tsi = (int)Math.Round(supplyAirTemp.Value);
            }
            if (extractAirTemp.IsEnabled)
            {
                tswi = (int)Math.Round(extractAirTemp.Value);
            }
            if (roomTemp.IsEnabled)
            {
                tri = (int)Math.Round(roomTemp.Value);
            }


            return new[]
                   {
                       new ParameterRawData(ParameterNames.prmIndexAfterHeaterT2SetPoint, RtdbDataConverter.ToRaw(tsi)),
                       new ParameterRawData(ParameterNames.prmIndexAfterHeaterT3SetPoint, RtdbDataConverter.ToRaw(tswi)),
                       new ParameterRawData(ParameterNames.prmIndexAfterHeaterT5SetPoint, RtdbDataConverter.ToRaw(tri))
                   };
        }
    }
}
