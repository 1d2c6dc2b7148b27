/*
 * Shows and edits the defrost and preheater parameters of the controller. Most limits are range
 * settings taken from the customer settings, and SetDepending copies board values into them. It
 * also fills pairs of read-only and editable preheater values from the same board value. A T3
 * change derives a calculated preheater setpoint and keeps the lower of it and the board setpoint
 * as the current one. GetRtdbData sends the range values and the editable preheater values back as
 * raw parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DefrostSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        /// <summary>
        /// Read-only and editable copies of the same board value; only the editable one is sent
        /// back.
        /// </summary>
        private float _preheaterT2Setpoint;
        private float _editPreheaterT2Setpoint;
        /// <summary>
        /// Derived from T3 and the held setpoint in the T3 handler.
        /// </summary>
        private float _calcPreheaterT2Setpoint;
        private float _currentpreheaterT2Setpoint;

        private uint _pRpmMinPreheater;
        private uint _editPRpmMinPreheater;
        private uint _minPreheaterDelta;
        private bool _isHeaterOutUnit = false;
        public DefrostSettingsViewModel()
            : base(CitizenId.SettingDefrost, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // These range settings come from the customer settings, so their limits and values are
            // configured there.
            OutdorTempLimit = systemSettings.CustomerSettings.OutdorTempLimit;
            ExhaustTempLowLimit = systemSettings.CustomerSettings.ExhaustTempLowLimit;
            ExhaustTempUpLimit = systemSettings.CustomerSettings.ExhaustTempUpLimit;

            // MinEfficiency is built anew with the customer limits and value but uses its own
            // two-decimal format.
            MinEfficiency = new RangeSettingViewModel
            {
                Minimum = systemSettings.CustomerSettings.MinEfficiency.Minimum,
                Maximum = systemSettings.CustomerSettings.MinEfficiency.Maximum,
                Value = systemSettings.CustomerSettings.MinEfficiency.Value,
                Exponent = 0.05,
                ValueFormat = "0.00"
            };

            MinTimeBeforeDefrost = systemSettings.CustomerSettings.MinTimeBeforeDefrost;
            MinDefrostTime = systemSettings.CustomerSettings.MinDefrostTime;
            MinTimeBeforeWOPreheater = systemSettings.CustomerSettings.MinTimeBeforeDefrostWOPreheater;
            OutdoorTempUpperLimit = systemSettings.CustomerSettings.OutdorTempUpperLimit;
        }

        public RangeSettingViewModel ExhaustTempLowLimit { get; }

        public RangeSettingViewModel ExhaustTempUpLimit { get; }

        public RangeSettingViewModel MinDefrostTime { get; }

        public RangeSettingViewModel MinEfficiency { get; }

        public RangeSettingViewModel MinTimeBeforeDefrost { get; }

        public RangeSettingViewModel OutdorTempLimit { get; }
        public RangeSettingViewModel MinTimeBeforeWOPreheater { get; }
        public RangeSettingViewModel OutdoorTempUpperLimit { get; }

        public void SetDepending(DataManager dataManager)
        {
            dataManager.OutdoorTempLimit.Changed += delegate
            {
                OutdorTempLimit.Value = dataManager.OutdoorTempLimit.Value;
            };

            dataManager.DefrostTempLowLimit.Changed += delegate
            {
                ExhaustTempLowLimit.Value = dataManager.DefrostTempLowLimit.Value;
            };

            dataManager.DefrostTempUpLimit.Changed += delegate
            {
                ExhaustTempUpLimit.Value = dataManager.DefrostTempUpLimit.Value;
            };

            dataManager.DefrostEffLimit.Changed += delegate
            {
                MinEfficiency.Value = dataManager.DefrostEffLimit.Value;
            };

            dataManager.DefrostMinTimeBefore.Changed += delegate
            {
                MinTimeBeforeDefrost.Value = dataManager.DefrostMinTimeBefore.Value;
            };

            dataManager.DefrostMinTime.Changed += delegate
            {
                MinDefrostTime.Value = dataManager.DefrostMinTime.Value;
            };
            dataManager.DefrostMinTimeBeforeWOPreheater.Changed += delegate
            {
                MinTimeBeforeWOPreheater.Value = dataManager.DefrostMinTimeBeforeWOPreheater.Value;
            };

            dataManager.OutdoorTempUpperLimit.Changed += delegate
            {
                OutdoorTempUpperLimit.Value = dataManager.OutdoorTempUpperLimit.Value;
            };
            dataManager.PreheaterT2Setpoint.Changed += delegate
            {
                // Both copies take the board value, so any pending edit is overwritten whenever
                // the board reports a new setpoint.
                PreheaterT2Setpoint = dataManager.PreheaterT2Setpoint.Value;
                EditPreheaterT2Setpoint = dataManager.PreheaterT2Setpoint.Value;

            };

            dataManager.T3.Changed += delegate
            {
                // The calculated setpoint is T3 minus the gap between 20 and the setpoint, and the
                // current one is the lower of the two. T3 of 5 with setpoint 0 gives 5 - 20 = -15,
                // so -15 is used; T3 of 25 gives 5, so 0 is used. It is recomputed only on a T3
                // change, using whatever setpoint is held at that moment.
                CalcPreheaterT2Setpoint = dataManager.T3.Value - (20 - PreheaterT2Setpoint);
                if (PreheaterT2Setpoint > CalcPreheaterT2Setpoint)
                {
                    CurrentPreheaterT2Setpoint = CalcPreheaterT2Setpoint;
                }
                else
                {
                    CurrentPreheaterT2Setpoint = PreheaterT2Setpoint;
                }

            };
            dataManager.PRpmMinPreheater.Changed += delegate
            {
                PRpmMinPreheater = dataManager.PRpmMinPreheater.Value;
                // As with the setpoint, the edit copy is overwritten on each board change.
                EditPRpmMinPreheater = dataManager.PRpmMinPreheater.Value;

            };
            dataManager.MinPreheaterDelta.Changed += delegate
            {
                MinPreheaterDelta = dataManager.MinPreheaterDelta.Value;

            };

            dataManager.IsHeaterOutUnit.Changed += delegate
            {
                // Any non-zero board value counts as true.
                IsHeaterOutUnit = (dataManager.IsHeaterOutUnit.Value != 0);
            };
        }
        /// <summary>
        /// Preheater T2Setpoint value from eeprom read only
        /// </summary>
        public float PreheaterT2Setpoint
        {
            get
            {
                return _preheaterT2Setpoint;
            }
            set
            {
                // Exact float comparison; a board value equal to the held one raises no notice.
                if (_preheaterT2Setpoint != value)
                {
                    _preheaterT2Setpoint = value;
                    RaisePropertyChanged("PreheaterT2Setpoint");
                }
            }
        }

        /// <summary>
        /// EditPreheaterT2Setpoint value from eeprom
        /// taht store to eeprom
        /// </summary>
        public float EditPreheaterT2Setpoint
        {
            get
            {
                return _editPreheaterT2Setpoint;
            }
            set
            {
                if (_editPreheaterT2Setpoint != value)
                {
                    _editPreheaterT2Setpoint = value;
                    RaisePropertyChanged("EditPreheaterT2Setpoint");
                }
            }
        }


        /// <summary>
        /// Calculate preheater setpoint depending of outdoor temperature
        /// </summary>
        public float CalcPreheaterT2Setpoint
        {
            get
            {
                return _calcPreheaterT2Setpoint;
            }
            set
            {
                if (_calcPreheaterT2Setpoint != value)
                {
                    _calcPreheaterT2Setpoint = value;
                    RaisePropertyChanged("CalcPreheaterT2Setpoint");
                }
            }
        }

        /// <summary>
        /// this setpoint will be applied to the modbus communication between GUI and RRU-WIN
        /// use lower number from PreheaterT2Setpoint and CalcPreheaterT2Setpoint
        /// </summary>
        public float CurrentPreheaterT2Setpoint
        {
            get
            {
                return _currentpreheaterT2Setpoint;
            }
            set
            {
                if (_currentpreheaterT2Setpoint != value)
                {
                    _currentpreheaterT2Setpoint = value;
                    RaisePropertyChanged("CurrentPreheaterT2Setpoint");
                }
            }
        }

        /// <summary>
        /// Preheater Fan RPM min for PRpmMinPreheater
        /// v2.7.9 parameter
        /// </summary>
        public uint PRpmMinPreheater
        {
            get
            {
                return _pRpmMinPreheater;
            }
            set
            {
                // Same change-only pattern as the float setters, here on whole numbers.
                if (_pRpmMinPreheater != value)
                {
                    _pRpmMinPreheater = value;
                    RaisePropertyChanged("PRpmMinPreheater");
                }
            }
        }
        /// <summary>
        ///  edit Preheater Fan RPM min , update to EEPROM
        /// </summary>
        public uint EditPRpmMinPreheater
        {
            get
            {
                return _editPRpmMinPreheater;
            }
            set
            {
                if (_editPRpmMinPreheater != value)
                {
                    _editPRpmMinPreheater = value;
                    RaisePropertyChanged("EditPRpmMinPreheater");
                }
            }
        }
        /// <summary>
        /// Defrost change EXH Fan.Max speed, PRpmMinPreheater - MinPreheaterDelta
        /// v2.7.9 eeprom parameter 
        /// </summary>
        public uint MinPreheaterDelta
        {
            get
            {
                return _minPreheaterDelta;
            }
            set
            {
                if (_minPreheaterDelta != value)
                {
                    _minPreheaterDelta = value;
                    RaisePropertyChanged("MinPreheaterDelta");
                }
            }
        }
        /// <summary>
        /// Preheater type defrost. compact psh = False; Outdoor psh = True
        /// </summary>
        public bool IsHeaterOutUnit
        {
            get
            {
                return _isHeaterOutUnit;
            }
            set
            {
                if (_isHeaterOutUnit != value)
                {
                    _isHeaterOutUnit = value;
                    RaisePropertyChanged("IsHeaterOutUnit");
                }
            }
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // Lists the board parameters this view model reads, including the preheater ones
            // handled in SetDepending.
            return new[]
            {
                ParameterNames.prmOutdoorTempLimit,
                ParameterNames.prmDefrostTempLowLimit,
                ParameterNames.prmDefrostTempUpLimit,
                ParameterNames.prmDefrostEffLimit,
                ParameterNames.prmDefrostMinTimeBefore,
                ParameterNames.prmDefrostMinTime,
                ParameterNames.prmDefrostMinTimeBeforeWOPreheater,
                ParameterNames.prmOutdoorTempUpperLimit,
                ParameterNames.IsHeaterOutUnit,
                ParameterNames.PreheaterT2Setpoint,
                ParameterNames.PRpmMinPreheater,
                ParameterNames.MinPreheaterDelta
            };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Whole-number parameters are cast to uint, which drops fractions (30.6 becomes 30).
            // The outdoor limit, exhaust low limit and efficiency go out as doubles, the flag as 1
            // or 0, and the preheater entries use the editable copies rather than the read-only
            // ones.
            return new[]
            {
                new ParameterRawData(ParameterNames.prmOutdoorTempLimit, OutdorTempLimit.Value.ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostTempLowLimit, ExhaustTempLowLimit.Value.ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostTempUpLimit, ((uint) ExhaustTempUpLimit.Value).ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostEffLimit, MinEfficiency.Value.ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostMinTimeBefore, ((uint) MinTimeBeforeDefrost.Value).ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostMinTime, ((uint) MinDefrostTime.Value).ToRaw()),
                new ParameterRawData(ParameterNames.prmDefrostMinTimeBeforeWOPreheater, ((uint) MinTimeBeforeWOPreheater.Value).ToRaw()),
                new ParameterRawData(ParameterNames.prmOutdoorTempUpperLimit, ((uint) OutdoorTempUpperLimit.Value).ToRaw()),
                new ParameterRawData(ParameterNames.IsHeaterOutUnit, (IsHeaterOutUnit == true ? 1 : 0).ToRaw()),
                new ParameterRawData(ParameterNames.PreheaterT2Setpoint, EditPreheaterT2Setpoint.ToRaw()),
                new ParameterRawData(ParameterNames.PRpmMinPreheater, EditPRpmMinPreheater.ToRaw()),
            };
        }
    }
}
