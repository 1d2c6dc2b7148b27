/*
 * Turns live values from the device's real-time database into bindable state for a diagram tab:
 * temperatures as formatted text, bypass and heat-recovery flags, program mode flags, and filter,
 * sensor and fan readings. SetDepending must be called with a DataManager. It subscribes a lambda
 * or method to each handler's Changed event, and later updates flow through those callbacks into
 * properties that raise PropertyChanged. Several handlers feed shared fields, such as the bypass
 * inputs, the PPM sources and the filter inputs. A recompute method then combines those fields, so
 * results reflect the latest value stored for each input. User actions leave through the
 * SaveRequest and TakeMode events.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Passes CitizenId.TabMain to the base; the nested DiagramViewModelCitizen carries the
	/// separate EnaChangeMode id.
	/// </summary>
	public class DiagramViewModel : CitizenViewModel, IDiagramViewModel
	{
        /// <summary>
        /// Raw bypass position reported by the device; UpdateBypassState casts the handler's uint
        /// to this enum. A value matching none of the four members leaves the heat-recovery flag
        /// unchanged unless the wax-motor rule applies.
        /// </summary>
        private enum BypassActualState
        {
            Closed = 0,
            Closing = 0x20,
            Opening = 0x40,
            Opened = 0xFF
        }
        /// <summary>
        /// Custom numeric format with one decimal and a degree sign, e.g. 21.46f formats as
        /// "21.5°"; the decimal separator follows the current culture.
        /// </summary>
        private const string DegreeFormat = "0.0°";

        /// <summary>
        /// Parameter names returned as-is by GetDependending.
        /// </summary>
        private readonly ParameterNames[] _depends = new[]
        {
            ParameterNames.T1,
		    ParameterNames.T2,
		    ParameterNames.T3,
		    ParameterNames.T4,
		    ParameterNames.T5,
		    ParameterNames.IsHeatRecovery,
		    ParameterNames.CO2,
		    ParameterNames.RH,
		    ParameterNames.UnitMode,
		    ParameterNames.FilterValue,
		    ParameterNames.FilterRemainingTime,
		    ParameterNames.FANSpeed,
		    ParameterNames.Components,
		    ParameterNames.ActiveComponets,
		    ParameterNames.Hac1Components,
		    ParameterNames.SystemID,
		    ParameterNames.CurrentBLState
        };

        /// <summary>
        /// Created in the constructor, so the citizen registers itself as soon as this view model
        /// exists.
        /// </summary>
        private DiagramViewModelCitizen _diagramViewModelCitizen;

        public DiagramViewModel() : base(CitizenId.TabMain)
        {
            _diagramViewModelCitizen = new DiagramViewModelCitizen(this);
        }
        
	    /// <summary>
	    /// Bound by the view to enable the fan control; written directly and also through the
	    /// nested citizen's IsBusy setter.
	    /// </summary>
	    public bool IsEnabledFan
	    {
            get { return _isEnabledFan; }

	        set
	        {
	            _isEnabledFan = value;
                RaisePropertyChanged("IsEnabledFan");
	        }
	    }

	    /// <summary>
	    /// True when the top byte of the FANStep0Setting value equals 1; when false, UpFanValue
	    /// wraps from step 4 to 1 instead of 0.
	    /// </summary>
	    bool _bFanStep0Ena = false;

        bool _isEnabledFan = true;
        public bool IsActivePreHeater { get; set; }
	    public bool IsCo2SensEnabled { get; private set; }
	    public bool IsRhSensEnabled { get; private set; }
	    private bool _isSummerMode;
	    /// <summary>
	    /// Summer mode overrides the heat-recovery and bypass getters, so changing it raises
	    /// PropertyChanged for all three.
	    /// </summary>
	    public bool IsSummerMode
	    {
	        get
	        {
                return _isSummerMode;
	        }
            private set
            {
                _isSummerMode = value;
                RaisePropertyChanged("IsSummerMode");
                RaisePropertyChanged("IsHeatRecovery");
                RaisePropertyChanged("IsBypass");
            }
	    }

	    public bool IsVocSensEnabled { get; private set; }

        uint _ppm1;
        public uint PPM1
        {
            get { return _ppm1; }

            set
            {
                _ppm1 = value;
                RaisePropertyChanged("PPM1");
            }
        }

        uint _ppm2;
        public uint PPM2
        {
            get { return _ppm2; }

            set
            {
                _ppm2 = value;
                RaisePropertyChanged("PPM2");
            }
        }

        uint _ppm3;
        public uint PPM3
        {
            get { return _ppm3; }

            set
            {
                _ppm3 = value;
                RaisePropertyChanged("PPM3");
            }
        }

        public uint PreheaterTestType { get; set; }

        string _termo1;

        public event Action<IEnumerable<ParameterRawData>> SaveRequest;
        public event Action<BoardBusinessLogicStates> TakeMode;

        public string Termo1
        {
            get { return _termo1; }

            private set
            {
                _termo1 = value;
                RaisePropertyChanged("Termo1");
            }
        }

        string _termo2;

        public string Termo2
        {
            get { return _termo2; }

            private set
            {
                _termo2 = value;
                RaisePropertyChanged("Termo2");
            }
        }

        string _termo3;
        public string Termo3
        {
            get { return _termo3; }

            private set
            {
                _termo3 = value;
                RaisePropertyChanged("Termo3");
            }
        }

        string _termo4;

        public string Termo4
        {
            get { return _termo4; }

            private set
            {
                _termo4 = value;
                RaisePropertyChanged("Termo4");
            }
        }

        string _termo5;

        public string Termo5
        {
            get { return _termo5; }

            private set
            {
                _termo5 = value;
                RaisePropertyChanged("Termo5");
            }
        }

	    bool _isHeatRecovery;
	    /// <summary>
	    /// Returns false in summer whatever the stored value is. The field is written both by the
	    /// IsHeatRecovery handler and by UpdateBypassState, so whichever ran last decides it.
	    /// </summary>
	    public bool IsHeatRecovery
	    {
	        get
	        {
	            if (IsSummerMode)
	                return false;

	            return _isHeatRecovery;
	        }

            private set
            {
                _isHeatRecovery = value;
                RaisePropertyChanged("IsHeatRecovery");
                RaisePropertyChanged("IsBypass");
            }
	    }

	    /// <summary>
	    /// Has no field of its own: false in summer, otherwise the inverse of IsHeatRecovery. It is
	    /// refreshed by the notifications the IsSummerMode and IsHeatRecovery setters raise.
	    /// </summary>
	    public bool IsBypass
	    {
	        get
	        {
                if (IsSummerMode)
                    return false;

                return !IsHeatRecovery;
	        }
	    }

	    public bool IsCO2Available { get; private set; }
	    public bool IsCo2 { get; private set; }
	    public uint CO2Value { get; private set; }
	    public uint RHValue { get; private set; }
	    /// <summary>
	    /// Set from the SystemID handler (Hrc2 component) and combined with _t5Is88 in ProcessT5.
	    /// </summary>
	    bool _hrcIsEnabled;
	    bool _t5Is88;
	    public bool IsT5Visible { get; private set; }

	    private bool _isAuto;
	    public bool IsProgramAuto
	    {
	        get
	        {
	            return _isAuto;
	        }

            private set
            {
                _isAuto = value;
                RaisePropertyChanged("IsProgramAuto");
            }
	    }

	    private bool _isManual;
	    public bool IsProgramManual
	    {
            get
            {
                return _isManual;
            }

            private set
            {
                _isManual = value;
                RaisePropertyChanged("IsProgramManual");
            }
	    }
        
        private bool _isWeek;
	    public bool IsProgramWeek
	    {
            get
            {
                return _isWeek;
            }

            private set
            {
                _isWeek = value;
                RaisePropertyChanged("IsProgramWeek");
            }
	    }

	    private bool _isAway;
	    public bool IsProgramAway
	    {
            get
            {
                return _isAway;
            }

            private set
            {
                _isAway = value;
                RaisePropertyChanged("IsProgramAway");
            }
	    }

	    private bool _isNight;
	    public bool IsProgramNight
	    {
            get
            {
                return _isNight;
            }

            private set
            {
                _isNight = value;
                RaisePropertyChanged("IsProgramNight");
            }
	    }

	    public bool IsFilterClog { get; private set; }
	    public bool IsFilterShown { get; private set; }

	    bool _isPreHeater;
	    bool _isPreCooler;
	    bool _isAfterHeater;
	    public bool IsPreHeater
      	{
            get
            {
                return _isPreHeater;
            }

            private set
            {
                _isPreHeater = value;
                RaisePropertyChanged("IsPreHeater");
            }
        }

	    public bool IsPreCooler
        {
            get
            {
                return _isPreCooler;
            }

            private set
            {
                _isPreCooler = value;
                RaisePropertyChanged("IsPreCooler");
            }
        }

	    public bool IsAfterHeater 
	    {
            get
            {
                return _isAfterHeater;
            }

            private set
            {
                _isAfterHeater = value;
                RaisePropertyChanged("IsAfterHeater");
            }
        }

	    public bool IsServoflowComponentDisabled { get; private set; }

	    public uint FilterValue { get; private set; }
	    public int RemainingFilterTime { get; private set; }

        private MonitoringAlarms _alarms;
	    public MonitoringAlarms Alarms
	    {
	        get
	        {
	            return _alarms;
	        }

            private set
            {
                _alarms = value;
                RaisePropertyChanged("Alarms");
            }
	    }

	    public bool IsWaveOfFan
	    {
            get
            {
                return true;
            }
	    }

	    uint _fanValue;
	    /// <summary>
	    /// Mirrors the fan speed handler, and UpFanValue reads it as the starting step; the setter
	    /// also notifies the per-fan visibility properties.
	    /// </summary>
	    public uint FanValue
	    {
	        get { return _fanValue; }
	        private set
	        {
	            _fanValue = value;
	            RaisePropertyChanged("FanValue");
                RaisePropertyChanged("IsFan1Visible");
                RaisePropertyChanged("IsFan2Visible");
                RaisePropertyChanged("IsFan3Visible");
                RaisePropertyChanged("IsFan4Visible");
	        }
	    }

        /// <summary>
        /// Must run before any update reaches the view model, because the Process methods read
        /// handlers stored by AttachToHandlers. Each call adds another full set of subscriptions.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachToHandlers(dataManager.T1, dataManager.T2, dataManager.T3,
                dataManager.T4, dataManager.T5, dataManager.IsHeatRecovery,
                dataManager.CO2Value, dataManager.RHValue, dataManager.RamIdxUnitMode,
                dataManager.FilterValue, dataManager.FilterRemainingTime, dataManager.FanSpeed, 
                dataManager.Components, dataManager.ActiveComponets, dataManager.Hac1Components,
                dataManager.SystemID, dataManager.CurrentBLState,dataManager.MonitoringAlarms, 
                dataManager.WeeklyServoIsBad,dataManager.Co2Voc,
                dataManager.PPM1Unit,dataManager.PPM2Unit,dataManager.PPM3Unit,
                dataManager.PPM1External,dataManager.PPM2External,dataManager.PPM3External,
                dataManager.FANStep0Setting,dataManager.BypassActualState,
                dataManager.PreheaterTestType, dataManager.BypassWaxMotor, dataManager.BrdWorkTimeUnsafe,
                dataManager.BypassWaxMotorDelayTime);
        }

        /// <summary>
        /// Kept in fields because ProcessFilter, ProcessRh and PrecessCo2 read their current values
        /// when other handlers trigger a recompute.
        /// </summary>
        FilterRtdbDataHandler _filterTime;
        UIntRtdbDataHandler _co2SensHander;
	    /// <summary>
	    /// Last unit-internal and external PPM readings; ChangePPMs picks one of the two triples
	    /// according to IsCo2.
	    /// </summary>
	    uint _ppm1Unt;
	    uint _ppm2Unt;
	    uint _ppm3Unt;
	    uint _ppm1Extr;
	    uint _ppm2Extr;
	    uint _ppm3Extr;
        /// <summary>
        /// Step value sent by UpFanValue; reseeded from FanValue on each click.
        /// </summary>
        uint _speedfanvalue;
        UIntRtdbDataHandler _filterRemainingTime;
        UIntRtdbDataHandler _rhSensHander;
        /// <summary>
        /// True when the weekly servo value equals 1; one of the two conditions that show the
        /// filter.
        /// </summary>
        bool _lastWeekServoIsBad;

	    /// <summary>
	    /// No callback runs here; values arrive only when a handler raises Changed. Until then
	    /// properties keep their defaults, for instance a wax-motor delay of 90 and a bypass state
	    /// of Closed.
	    /// </summary>
	    private void AttachToHandlers(
            FloatRtdbDataHandler t1, FloatRtdbDataHandler t2,
            FloatRtdbDataHandler t3, FloatRtdbDataHandler t4, FloatRtdbDataHandler t5,
            BoolRtdbDataHandler isHeatRecoveryRtdbDataHandler, UIntRtdbDataHandler co2,
            UIntRtdbDataHandler rh, UIntRtdbDataHandler unitMode,
            FilterRtdbDataHandler filter,UIntRtdbDataHandler filterRemTime,
            UIntRtdbDataHandler fanSpeed, SystemComponentsRtdbDataHandler cmpnts,
            ActiveComponetsRtdbDataHandler activeComponents,
            ActiveComponetsRtdbDataHandler hacComponents,
            SystemIdRtdbDataHandler sysId,
            BusinessLogicStateRtdbDataHandler blState,
            MonitoringAlarmRtdbDataHandler monitAlarms,
            UIntRtdbDataHandler weeklyServoIsBad,
            Co2VocRtdbDataHandler co2Voc,
            UIntRtdbDataHandler ppm1Unit,
            UIntRtdbDataHandler ppm2Unit,
            UIntRtdbDataHandler ppm3Unit,
            UIntRtdbDataHandler ppm1External,
            UIntRtdbDataHandler ppm2External,
            UIntRtdbDataHandler ppm3External,
            UIntRtdbDataHandler FANStep0Setting,
            UIntRtdbDataHandler uBypassActualState,
            UIntRtdbDataHandler preheaterTestType,
            UIntRtdbDataHandler bypassWaxMotor,
            UIntRtdbDataHandler workTimeUnsafe,
            UIntRtdbDataHandler bypassWaxMotorDelayTime
            )
	    {
	        // The three wax-motor inputs and the bypass position each store their value and then
	        // rerun UpdateBypassState, which needs all of them together.
	        workTimeUnsafe.Changed += () =>
	        {
	            var value = workTimeUnsafe.Value;
                _workTimeUnsafe = value;
                UpdateBypassState();


	        };
            bypassWaxMotor.Changed += () =>
            {
                var value = bypassWaxMotor.Value;
                // Raw 1 or 2 both count as a wax motor being present; any other value clears the
                // flag.
                IsBypassWaxMotor = (value == 1) || (value == 2);
                UpdateBypassState();
            };
            bypassWaxMotorDelayTime.Changed += () =>
            {
                var value = bypassWaxMotorDelayTime.Value;
                BypassWaxMotorDelayTime = value;
                UpdateBypassState();
            };

            t1.Changed += () => { Termo1 = t1.Value.ToString(DegreeFormat); } ;
            t2.Changed += () => { Termo2 = t2.Value.ToString(DegreeFormat); } ;
            t3.Changed += () => { Termo3 = t3.Value.ToString(DegreeFormat); } ;
            t4.Changed += () => { Termo4 = t4.Value.ToString(DegreeFormat); } ;
            t5.Changed += () =>
            {
                Termo5 = t5.Value.ToString(DegreeFormat);
                // Compared with a tolerance of 0.001 rather than ==, so a float of 88.0004 still
                // counts as 88 and hides T5.
                _t5Is88 = Math.Abs(t5.Value - 88) < 0.001;
                ProcessT5();
            };
            isHeatRecoveryRtdbDataHandler.Changed += () => { IsHeatRecovery = isHeatRecoveryRtdbDataHandler.Value; };
            uBypassActualState.Changed += () =>
            {
                // Casts through int so the raw uint maps onto the BypassActualState values.
                testType = (BypassActualState)(int)uBypassActualState.Value;
                UpdateBypassState();
            };

	        // Same cast through int, here onto UnitModes.
	        unitMode.Changed += () => { UnitModeHadle((UnitModes) (int)unitMode.Value); };


            _filterTime = filter;
            // Both filter handlers share ProcessFilter, which reads both of them, so a change in
            // either refreshes the whole filter state.
            _filterTime.Changed += ProcessFilter;

            _filterRemainingTime = filterRemTime;
            _filterRemainingTime.Changed += ProcessFilter;

            // The step counter is seeded from FanValue on each click (UpFanValue).
            fanSpeed.Changed += () => { FanValue = fanSpeed.Value; };

	        FANStep0Setting.Changed += () =>
	        {
	            // Shifts out the low 24 bits: 0x01000000 gives 1 and enables step 0, while
	            // 0x02000000 gives 2 and disables it. A disabled step 0 lifts a stored step of 0
	            // to 1.
	            _bFanStep0Ena = FANStep0Setting.Value >> 24 == 1;
	            if (!_bFanStep0Ena && _speedfanvalue == 0)
	                _speedfanvalue = 1;
	        };
            _co2SensHander = co2;
            _co2SensHander.Changed += PrecessCo2;

            _rhSensHander = rh;
            _rhSensHander.Changed += ProcessRh;

            cmpnts.Changed += () =>
            {
                // Component flags feed the filter, RH and CO2 display, so all three recompute
                // after the flags are set.
                IsVocSensEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
                IsRhSensEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
	            IsServoflowComponentDisabled = !cmpnts.CheckComponent(BoardComponents.Servoflow);

                ProcessFilter();
                ProcessRh();
                PrecessCo2();
	        };

            sysId.Changed += () =>
            {
                // Hrc2 presence gates T5 visibility together with the T5 value check.
                _hrcIsEnabled = sysId.CheckComponent(BoardComponents.Hrc2);
                ProcessT5();
            };

            activeComponents.Changed += () =>
            {
                IsAfterHeater = activeComponents.CheckComponent(Components.AfterHeater);
                IsPreCooler = activeComponents.CheckComponent(Components.PreCooler);
                // SetPreheater runs only when the preheater bit actually changes; the test-type
                // handler below follows the same rule.
                if (IsActivePreHeater != activeComponents.CheckComponent(Components.PreHeater))
                {
                    IsActivePreHeater = activeComponents.CheckComponent(Components.PreHeater);
                    SetPreheater();
                }
            };

            preheaterTestType.Changed += () =>
            {
                if(PreheaterTestType != preheaterTestType.Value)
                {
                    PreheaterTestType = preheaterTestType.Value;
                    SetPreheater();
                }
            };

            hacComponents.Changed += () =>
            {
                IsCo2SensEnabled = hacComponents.CheckComponent(Components.CO2Sensor);
                PrecessCo2();
            };
            blState.Changed += () =>
            {
                // Only the Summer state sets summer mode; any other state clears it.
                IsSummerMode = blState.Value == BoardBusinessLogicStates.Summer;
            };

            monitAlarms.Changed += () =>
            {
                Alarms = monitAlarms.Alarms;
            };

            weeklyServoIsBad.Changed += () =>
            {
                _lastWeekServoIsBad = weeklyServoIsBad.Value == 1;
                ProcessFilter();
            };

            co2Voc.Changed += () =>
            {
                // IsCo2 is an auto-property, so the notification is raised by hand. This handler
                // does not call ChangePPMs, so PPM1..3 switch source on the next PPM or CO2
                // update.
                IsCo2 = co2Voc.IsCo2;
                RaisePropertyChanged("IsCo2");

            };

            // Each PPM handler stores its reading and recomputes all three displayed values, since
            // the active source may be either triple.
            ppm1Unit.Changed += () =>
            {
                _ppm1Unt = ppm1Unit.Value;
                ChangePPMs();
            };
            ppm2Unit.Changed += () =>
            {
                _ppm2Unt = ppm2Unit.Value;
                ChangePPMs();
            };
            ppm3Unit.Changed += () =>
            {
                _ppm3Unt = ppm3Unit.Value;
                ChangePPMs();
            };
            ppm1External.Changed += () =>
            {
                _ppm1Extr = ppm1External.Value;
                ChangePPMs();
            };
            ppm2External.Changed += () =>
            {
                _ppm2Extr = ppm2External.Value;
                ChangePPMs();
            };
            ppm3External.Changed += () =>
            {
                _ppm3Extr = ppm3External.Value;
                ChangePPMs();
            };
        }

        bool _isBypassWaxMotor;
        /// <summary>
        /// Last bypass position from the device; defaults to Closed until the first update.
        /// </summary>
        BypassActualState testType;

        public bool IsBypassWaxMotor
        {
            get { return _isBypassWaxMotor;}
            set
            {
                if (_isBypassWaxMotor != value)
                {
                    _isBypassWaxMotor = value;
                    RaisePropertyChanged("IsBypassWaxMotor");
                }
            }
        }

        uint _workTimeUnsafe = 0;
        /// <summary>
        /// Delay used until the BypassWaxMotorDelayTime handler reports; UpdateBypassState compares
        /// _workTimeUnsafe against it.
        /// </summary>
        uint _bypassWaxMotorDelayTime = 90;

        public uint BypassWaxMotorDelayTime
        {
            get { return _bypassWaxMotorDelayTime; }
            set
            {
                if (_bypassWaxMotorDelayTime != value)
                {
                    _bypassWaxMotorDelayTime = value;
                    RaisePropertyChanged("BypassWaxMotorDelayTime");
                }
            }
        }

        /// <summary>
        /// Heat recovery is forced on when four things hold: a wax motor is fitted, the work time
        /// is below the delay, the numeric alarm value is under 32, and the bypass is not Closed or
        /// Closing. This applies even when the bypass reports Opening or Opened. Otherwise Closed
        /// and Closing mean heat recovery, and Opening and Opened mean bypass. E.g. work time 30,
        /// delay 90, wax motor 1, alarms 0 and state Opened take the first branch, so
        /// IsHeatRecovery is true. Once work time reaches 90, the same state gives false.
        /// </summary>
        private void UpdateBypassState()
        {
            if (_workTimeUnsafe < BypassWaxMotorDelayTime && IsBypassWaxMotor && ((int)Alarms < 32) && 
                testType != BypassActualState.Closed && testType != BypassActualState.Closing)
                IsHeatRecovery = true;
            else switch (testType)
            {
                case BypassActualState.Closed:
                    IsHeatRecovery = true;
                    return;
                case BypassActualState.Closing:
                    IsHeatRecovery = true;
                    return;
                case BypassActualState.Opening:
                    IsHeatRecovery = false;
                    return;
                case BypassActualState.Opened:
                    IsHeatRecovery = false;
                    return;
            }

        }

	    /// <summary>
	    /// External readings are shown when IsCo2 is true, otherwise the unit readings; all three
	    /// are reassigned together.
	    /// </summary>
	    private void ChangePPMs()
	    {
	        if (IsCo2)
	        {
	            PPM1 = _ppm1Extr;
	            PPM2 = _ppm2Extr;
	            PPM3 = _ppm3Extr;
	            return;
	        }
	        PPM1 = _ppm1Unt;
	        PPM2 = _ppm2Unt;
	        PPM3 = _ppm3Unt;
        }

        /// <summary>
        /// Copies the delegate before the null check, so a subscriber removed in between cannot
        /// cause a call through null.
        /// </summary>
        public void OnTakeMode(BoardBusinessLogicStates newMode)
        {
            var handler = TakeMode;
            if (handler != null)
                handler(newMode);
        }
        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            var handler = SaveRequest;
            if (handler != null)
                handler(prmRawData);
        }

	    /// <summary>
	    /// A click changes speed only in manual mode. The next step is saved through ProgramCaller,
	    /// cycling 1→2→3→4 and then back to 0, or to 1 when step 0 is disabled. E.g. FanValue 2
	    /// saves 3, and FanValue 4 with step 0 disabled saves 1. Outside manual mode the click asks
	    /// for Manual mode through TakeMode and saves nothing.
	    /// </summary>
	    public void UpFanValue()
	    {
            // Seeded from the speed shown, so the step goes up from what the user sees.
            _speedfanvalue = FanValue;
            if (_isManual)
            {
                if (_speedfanvalue == 4)
                {
                    _speedfanvalue = 0;
                    if (!_bFanStep0Ena)
                        _speedfanvalue = 1;
                    OnSaveRequest(new[]
                    {
                        new ParameterRawData(ParameterNames.ProgramCaller, RtdbDataConverter.ToRaw(_speedfanvalue))
                    });
                }
                else
                {
                    OnSaveRequest(new[]
                    {
                        new ParameterRawData(ParameterNames.ProgramCaller, RtdbDataConverter.ToRaw(++_speedfanvalue))
                    });
                }
            }
            else
	        {
                OnTakeMode(BoardBusinessLogicStates.Manual);
            }
	    }
        
        /// <summary>
        /// CO2 is available when either the CO2 or the VOC sensor is enabled. The PPM values are
        /// refreshed here too, because this runs whenever the component flags change.
        /// </summary>
        private void PrecessCo2()
        {
            CO2Value = _co2SensHander.Value;
            IsCO2Available = IsCo2SensEnabled || IsVocSensEnabled;
            ChangePPMs();
            RaisePropertyChanged("IsCO2Available");
            RaisePropertyChanged("IsVocSensEnabled");
            RaisePropertyChanged("CO2Value");
            RaisePropertyChanged("Co2Source");
        }

        /// <summary>
        /// FilterValue is the numeric value of the PollutionLevels enum. The filter is shown when
        /// the servoflow component is missing or the weekly servo flag is set. Notifications are
        /// raised by hand because most of these are auto-properties.
        /// </summary>
        private void ProcessFilter()
        {
            PollutionLevels value = _filterTime.Value;
            FilterValue = (uint)value;
            RemainingFilterTime = (int)_filterRemainingTime.Value;
            IsFilterClog = _filterTime.IsFilterClog;
            IsFilterShown = IsServoflowComponentDisabled || _lastWeekServoIsBad;
            RaisePropertyChanged("FilterValue");
            RaisePropertyChanged("IsFilterClog");
            RaisePropertyChanged("RemainingFilterTime");
            RaisePropertyChanged("IsServoflowComponentDisabled");
            RaisePropertyChanged("IsFilterShown");
        }

	    private void ProcessRh()
	    {
            RHValue = _rhSensHander.Value;
            RaisePropertyChanged("RHValue");
            RaisePropertyChanged("IsRhSensEnabled");
	    }

	    private void ProcessT5()
	    {
            // Visible only with Hrc2 present and T5 not reading 88; e.g. with Hrc2 present, T5 at
            // 21.0 shows it and T5 at 88.0 hides it.
            var isVisible = _hrcIsEnabled && !_t5Is88;
            IsT5Visible = isVisible;
            RaisePropertyChanged("IsT5Visible");
	    }

	    private void SetPreheater()
	    {
            // Shown when the preheater is active or the test type equals 101, so either input
            // alone turns it on.
            IsPreHeater = (PreheaterTestType == 101) || IsActivePreHeater;
	    }

	    /// <summary>
	    /// Each program flag is tested against its own mask, so one raw mode value can set more
	    /// than one of them.
	    /// </summary>
	    private void UnitModeHadle(UnitModes unitModeValue)
	    {
	        IsProgramAuto = (unitModeValue & UnitModes.Auto) == UnitModes.Auto;
	        IsProgramAway = (unitModeValue & UnitModes.Away) == UnitModes.Away;
	        IsProgramManual = (unitModeValue & UnitModes.Manual) == UnitModes.Manual;
            IsProgramNight = (unitModeValue & UnitModes.Night) == UnitModes.Night;
	        IsProgramWeek = (unitModeValue & UnitModes.WeekProgram) == UnitModes.WeekProgram;
	    }
        

	    public IEnumerable<ParameterNames> GetDependending()
	    {
	        return _depends;
        }

        /// <summary>
        /// Adapter exposing this view model to the policeman: IsFree follows Arrest and Release,
        /// and IsBusy reads and writes the owner's IsEnabledFan.
        /// </summary>
        private sealed class DiagramViewModelCitizen : ICitizen
        {
            private readonly DiagramViewModel target;

            internal DiagramViewModelCitizen(DiagramViewModel target)
            {
                this.target = target;
                // Resolves the policeman from the Unity container and registers at once, so the
                // container must be set up before any DiagramViewModel is created.
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            #region Implementation of ICitizen

            public void Arrest()
            {
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }

            public bool IsFree { get; private set; }

            public bool IsBusy
            {
                get { return target.IsEnabledFan; }
                set { target.IsEnabledFan = value; }
            }

            public CitizenId Id
            {
                get { return CitizenId.EnaChangeMode; }
            }
            #endregion
        }
        
    }
}
