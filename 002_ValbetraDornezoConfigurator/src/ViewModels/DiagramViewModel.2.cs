/*
 * Turns live device parameters into bindable state for the main diagram: temperatures, program
 * modes, component flags, filter status, CO2 and RH readings, and the fan step. SetDepending must
 * be called once; it hands the data manager's handlers to AttachToHandlers, which subscribes to
 * each Changed event. Each callback copies the new value into a property whose setter, or a
 * Process method, raises PropertyChanged. Several handlers meet in shared fields: the system ID
 * and T5 handlers feed ProcessT5, the board component, servo and filter handlers feed
 * ProcessFilter, and the PPM handlers feed ChangePPMs. UpFanValue sends the other way, through
 * SaveRequest or by asking for manual mode through TakeMode.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb;
    using Valbetra.Dornezo.Rtdb.Models;
    using System;
    using System.Collections.Generic;

    public class DiagramViewModel : CitizenViewModel, IDiagramViewModel, IRtdbDependent
    {
        /// <summary>
        /// Raw bypass position values. AttachToHandlers casts the handler's uint to this enum and
        /// maps the two closed-side states to heat recovery and the two open-side states to bypass.
        /// A raw value outside these four matches no case and leaves IsHeatRecovery as it was.
        /// </summary>
        private enum BypassActualState
        {
            Closed = 0,
            Closing = 32,
            Opening = 64,
            Opened = 255
        }

        /// <summary>
        /// Temperatures are shown with one decimal and a degree sign, for example 21.46 becomes
        /// "21.5°". The decimal separator follows the current culture.
        /// </summary>
        private const string DegreeFormat = "0.0°";

        private uint fanValue;

        /// <summary>
        /// Set from the HRC2 bit of the system ID. ProcessT5 combines it with t5Is88 to decide
        /// whether T5 is shown.
        /// </summary>
        private bool hrcIsEnabled;

        private bool isAfterCooler;
        private bool isAfterHeater;
        private bool isAuto;
        private bool isAway;
        private bool isHeatRecovery;
        private bool isManual;
        private bool isNight;
        private bool isPreCooler;
        private bool isPreHeater;
        private bool isWeek;

        /// <summary>
        /// Parameter names that GetDependending reports as needed by this view model. The list is
        /// kept apart from the handlers wired in SetDepending, so adding a handler there means
        /// checking this list as well.
        /// </summary>
        private readonly ParameterNames[] depends = {
                                                        ParameterNames.CityParam_T1,
                                                        ParameterNames.CityParam_T2,
                                                        ParameterNames.CityParam_T3,
                                                        ParameterNames.CityParam_T4,
                                                        ParameterNames.CityParam_T5,
                                                        ParameterNames.COM_BoardComponents,
                                                        ParameterNames.COM_SystemID,
                                                        ParameterNames.CityParam_IsHeatRecovery,
                                                        ParameterNames.GB_RamIdxUnitMode,
                                                        ParameterNames.FMA_Int_FilterValue,
                                                        ParameterNames.CityParam_CO2,
                                                        ParameterNames.CityParam_RH,
                                                        ParameterNames.FMA_Int_FilterRemainingTime,
                                                        ParameterNames.GB_RAMIdxBusinessLogicState,
                                                        ParameterNames.GB_MonitoringAlarms,
                                                        ParameterNames.FMA_IntFAN_FanValue,
                                                        ParameterNames.HAC1_ActiveComponents
                                                    };

        /// <summary>
        /// Replaced as a whole on each monitoring alarm change.
        /// </summary>
        private MonitoringAlarms alarms;

        private string termo1;
        private string termo2;
        private string termo3;
        private string termo4;
        private string termo5;
        private bool isSummerMode;

        #region term_props

        /// <summary>
        /// Termo1 to Termo5 hold the T1 to T5 readings already formatted with DegreeFormat. Their
        /// setters are private, and only the handlers in AttachToHandlers write them.
        /// </summary>
        public string Termo1
        {
            get
            {
                return this.termo1;
            }

            private set
            {
                this.termo1 = value;

                this.RaisePropertyChanged("Termo1");
            }
        }

        public string Termo2
        {
            get
            {
                return this.termo2;
            }

            private set
            {
                this.termo2 = value;

                this.RaisePropertyChanged("Termo2");
            }
        }

        public string Termo3
        {
            get
            {
                return this.termo3;
            }

            private set
            {
                this.termo3 = value;

                this.RaisePropertyChanged("Termo3");
            }
        }

        public string Termo4
        {
            get
            {
                return this.termo4;
            }

            private set
            {
                this.termo4 = value;

                this.RaisePropertyChanged("Termo4");
            }
        }

        public string Termo5
        {
            get
            {
                return this.termo5;
            }

            private set
            {
                this.termo5 = value;

                this.RaisePropertyChanged("Termo5");
            }
        }

        #endregion

        /// <summary>
        /// Summer mode forces this to false whatever the stored value is. The field is written both
        /// by the heat recovery parameter and by the bypass state handler, and whichever reports
        /// last wins. The setter also notifies IsBypass, because IsBypass is derived from the same
        /// field.
        /// </summary>
        public bool IsHeatRecovery
        {
            get
            {
                if(this.isSummerMode == true)
                {
                    return false;
                }

                return this.isHeatRecovery;
            }

            private set
            {
                this.isHeatRecovery = value;

                this.RaisePropertyChanged("IsHeatRecovery");

                this.RaisePropertyChanged("IsBypass");
            }
        }

        /// <summary>
        /// Set from the business logic state. Toggling it changes the results of IsHeatRecovery and
        /// IsBypass, so all three are notified.
        /// </summary>
        public bool IsSummerMode
        {
            get
            {
                return this.isSummerMode;
            }

            private set
            {
                this.isSummerMode = value;

                this.RaisePropertyChanged("IsSummerMode");

                this.RaisePropertyChanged("IsHeatRecovery");

                this.RaisePropertyChanged("IsBypass");
            }
        }

        /// <summary>
        /// The opposite of the heat recovery field, except in summer mode. Example: outside summer
        /// with heat recovery false, this is true; in summer both this and IsHeatRecovery read
        /// false.
        /// </summary>
        public bool IsBypass
        {
            get
            {
                if(this.isSummerMode == true)
                {
                    return false;
                }

                return !this.isHeatRecovery;
            }
        }

        #region co2

        /// <summary>
        /// Assigned in AttachToHandlers before any handler that calls PrecessCo2 is subscribed, so
        /// PrecessCo2 can always read it.
        /// </summary>
        private Valbetra.Dornezo.Configurator.Models.UIntRtdbDataHandler co2SensHander;

        /// <summary>
        /// Refreshes the CO2 reading and its availability. CO2 counts as available when either the
        /// CO2 sensor (from the HAC1 components) or the VOC sensor (from the board components) is
        /// enabled. It is called by the CO2 value, board components and HAC1 components handlers.
        /// These properties have auto setters, so the notifications at the end are what update the
        /// view, including the one for IsVocSensEnabled, which the board components handler sets
        /// silently.
        /// </summary>
        private void PrecessCo2()
        {
            this.CO2Value = this.co2SensHander.Value;

            this.IsCO2Available = this.IsCo2SensEnabled || this.IsVocSensEnabled;

            this.ChangePPMs();

            this.RaisePropertyChanged("IsCO2Available");

            this.RaisePropertyChanged("IsVocSensEnabled");
            
            this.RaisePropertyChanged("CO2Value");

            this.RaisePropertyChanged("Co2Source");
        }

        /// <summary>
        /// Picks which threshold triple the PPM properties show: the external values when IsCo2 is
        /// true, the unit values otherwise. Each PPM setter raises its own notification.
        /// </summary>
        private void ChangePPMs()
        {
            if(this.IsCo2 == true)
            {
                this.PPM1 = this.ppm1Extr;
                this.PPM2 = this.ppm2Extr;
                this.PPM3 = this.ppm3Extr;
            }
            else
            {
                this.PPM1 = this.ppm1Unt;
                this.PPM2 = this.ppm2Unt;
                this.PPM3 = this.ppm3Unt;
            }
        }

        /// <summary>
        /// Backing fields for PPM1 to PPM3, holding whichever threshold triple ChangePPMs last
        /// selected.
        /// </summary>
        private uint ppm1;

        private uint ppm2;

        private uint ppm3;

        /// <summary>
        /// Set by the board components handler without a notification; PrecessCo2 raises the
        /// change.
        /// </summary>
        public bool IsVocSensEnabled { get; private set; }

        public bool IsCo2SensEnabled { get; private set; }

        public bool IsCO2Available { get; private set; }

        /// <summary>
        /// Written only by the CO2/VOC handler, which raises the change itself.
        /// </summary>
        public bool IsCo2 { get; private set; }

        public uint CO2Value { get; private set; }

        #endregion
        #region rh

        /// <summary>
        /// Assigned before the board components handler is subscribed, because that handler calls
        /// ProcessRh.
        /// </summary>
        private Valbetra.Dornezo.Configurator.Models.UIntRtdbDataHandler rhSensHander;

        /// <summary>
        /// Copies the RH reading. It also notifies IsRhSensEnabled, which the board components
        /// handler sets without raising a change.
        /// </summary>
        private void ProcessRh()
        {
            this.RHValue = this.rhSensHander.Value;

            this.RaisePropertyChanged("RHValue");

            this.RaisePropertyChanged("IsRhSensEnabled");
        }

        public uint RHValue { get; private set; }

        public bool IsRhSensEnabled { get; private set; }

        #endregion
        #region t5

        /// <summary>
        /// Computed by ProcessT5: true only when HRC2 is present in the system ID and T5 does not
        /// read 88.0.
        /// </summary>
        public bool IsT5Visible { get; private set; }

        #endregion

        #region program_status

        /// <summary>
        /// UnitModeHadle writes all the IsProgram flags together from one unit mode value. More
        /// than one can be true when the value carries several flags.
        /// </summary>
        public bool IsProgramAuto
        {
            get { return this.isAuto; }
            private set
            {
                this.isAuto = value;

                this.RaisePropertyChanged("IsProgramAuto");
            }
        }

        public bool IsProgramManual
        {
            get { return this.isManual; }
            private set
            {
                this.isManual = value;

                this.RaisePropertyChanged("IsProgramManual");
            }
        }

        public bool IsProgramWeek
        {
            get { return this.isWeek; }
            private set
            {
                this.isWeek = value;

                this.RaisePropertyChanged("IsProgramWeek");
            }
        }

        public bool IsProgramAway
        {
            get { return this.isAway; }
            private set
            {
                this.isAway = value;

                this.RaisePropertyChanged("IsProgramAway");
            }
        }

        public bool IsProgramNight
        {
            get { return this.isNight; }
            private set
            {
                this.isNight = value;

                this.RaisePropertyChanged("IsProgramNight");
            }
        }

        #endregion
        #region filter

        /// <summary>
        /// Filter properties are auto properties. ProcessFilter recomputes and notifies them all,
        /// and the board components handler sets IsServoflowComponentDisabled just before calling
        /// it.
        /// </summary>
        public bool IsFilterClog { get; private set; }

        public bool IsFilterShown { get; private set; }

        public bool IsServoflowComponentDisabled { get; private set; }

        private FilterRtdbDataHandler filterTime;

        private UIntRtdbDataHandler filterRemainingTime;

        /// <summary>
        /// True only when the weekly servo parameter equals 1.
        /// </summary>
        private bool lastWeekServoIsBad;

        /// <summary>
        /// True when the last T5 reading was 88.0 within 0.001. ProcessT5 then hides T5.
        /// </summary>
        private bool t5Is88;

        public uint FilterValue { get; private set; }

        public int RemainingFilterTime { get; private set; }

        #endregion

        #region components

        /// <summary>
        /// The pre and after heater and cooler flags come from the active components handler, and
        /// each one checks its own component.
        /// </summary>
        public bool IsPreHeater
        {
            get { return this.isPreHeater; }
            private set
            {
                this.isPreHeater = value;

                this.RaisePropertyChanged("IsPreHeater");
            }
        }

        public bool IsPreCooler
        {
            get { return this.isPreCooler; }
            private set
            {
                this.isPreCooler = value;

                this.RaisePropertyChanged("IsPreCooler");
            }
        }

        public bool IsAfterHeater
        {
            get { return this.isAfterHeater; }
            private set
            {
                this.isAfterHeater = value;

                this.RaisePropertyChanged("IsAfterHeater");
            }
        }

        public bool IsAfterCooler
        {
            get { return this.isAfterCooler; }
            private set
            {
                this.isAfterCooler = value;

                this.RaisePropertyChanged("IsAfterCooler");
            }
        }

        /// <summary>
        /// The setter is public, but within this class only ChangePPMs writes it.
        /// </summary>
        public uint PPM1
        {
            get { return this.ppm1; }

            set
            {
                this.ppm1 = value;

                this.RaisePropertyChanged("PPM1");
            }
        }

        public uint PPM2
        {
            get { return this.ppm2; }


            set
            {
                this.ppm2 = value;

                this.RaisePropertyChanged("PPM2");
            }
        }

        public uint PPM3
        {
            get { return this.ppm3; }

            set
            {
                this.ppm3 = value;

                this.RaisePropertyChanged("PPM3");
            }
        }
        #endregion

        public MonitoringAlarms Alarms
        {
            get { return this.alarms; }

            private set
            {
                this.alarms = value;

                this.RaisePropertyChanged("Alarms");
            }
        }

        #region fan_speed

        /// <summary>
        /// Fan step as reported by the device. Setting it also notifies the four IsFanNVisible
        /// properties so that their bindings re-read.
        /// </summary>
        public uint FanValue
        {
            get
            {
                return this.fanValue;
            }

            private set
            {
                this.fanValue = value;

                this.RaisePropertyChanged("FanValue");

                this.RaisePropertyChanged("IsFan1Visible");
                this.RaisePropertyChanged("IsFan2Visible");
                this.RaisePropertyChanged("IsFan3Visible");
                this.RaisePropertyChanged("IsFan4Visible");

            }
        }

        #endregion

        /// <summary>
        /// Nothing is wired here. The handler fields stay null until SetDepending runs.
        /// </summary>
        public DiagramViewModel()
            : base(CitizenId.TabMain)
        {

        }

        /// <summary>
        /// Raised with raw parameter values to write. UpFanValue uses it to send the new fan step.
        /// </summary>
        public event Action<IEnumerable<ParameterRawData>> SaveRequest;

        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // Copying the delegate first keeps the null check and the call on the same instance if
            // a subscriber detaches in between.
            Action<IEnumerable<ParameterRawData>> handler = this.SaveRequest;
            if(handler != null)
            {
                handler(prmRawData);
            }
        }

        public event Action<BoardBusinessLogicStates> TakeMode;

        /// <summary>
        /// Raised with a requested business logic state. UpFanValue requests Manual when the manual
        /// program is not active.
        /// </summary>
        public void OnTakeMode(BoardBusinessLogicStates newMode)
        {
            Action<BoardBusinessLogicStates> handler = this.TakeMode;
            if(handler != null)
            {
                handler(newMode);
            }
        }

        /// <summary>
        /// Locally tracked fan step for manual stepping. It is seeded from the fan speed at attach
        /// time, and from FanValue whenever UpFanValue runs outside manual mode. Later fan speed
        /// changes do not refresh it, so in manual mode the next step is computed from this field.
        /// </summary>
        private uint speedfanvalue;
        
        /// <summary>
        /// True when the top byte of the step 0 setting equals 1. It decides whether the wrap from
        /// step 4 goes to 0 or to 1.
        /// </summary>
        private bool bFANStep0Ena;
      
        /// <summary>
        /// In manual mode this cycles the fan step: steps below 4 are incremented and sent, and
        /// step 4 wraps to 0, or to 1 when step 0 is disabled. Example: 2 sends 3, and 4 with step
        /// 0 disabled sends 1. Outside manual mode nothing is sent; it syncs the local step to
        /// FanValue and requests manual mode, so the next call steps from the device's value.
        /// </summary>
        public void UpFanValue()
        {
            if(this.isManual)
            {
                if(this.speedfanvalue == 4)
                {
                    this.speedfanvalue = 0;
                    if(!this.bFANStep0Ena)
                    {
                        this.speedfanvalue = 1;
                    }
                    var rawData = new[]
                                      {
                                          new ParameterRawData(
                                              ParameterNames.FMA_IntFAN_FanValue,
                                              RtdbDataConverter.ToRaw(this.speedfanvalue))
                                      };
                    OnSaveRequest(rawData);
                    return;
                }

                // The pre-increment stores the new step before it is converted, so the field
                // matches the value that was sent.
                var rawD = new[]
                    {
                        new ParameterRawData(
                            ParameterNames.FMA_IntFAN_FanValue,
                            RtdbDataConverter.ToRaw(++this.speedfanvalue))
                    };

                this.OnSaveRequest(rawD);

                return;
            }

            this.speedfanvalue = this.fanValue;

            this.OnTakeMode(BoardBusinessLogicStates.Manual);
        }

        /// <summary>
        /// Run this once before the view needs live data. A second call would subscribe every
        /// handler lambda again, and each change would then be processed twice.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            this.AttachToHandlers(
                dataManager.T1,
                dataManager.T2,
                dataManager.T3,
                dataManager.T4,
                dataManager.T5,
                dataManager.IsHeatRecovery,
                dataManager.CO2Value,
                dataManager.RHValue,
                dataManager.RamIdxUnitMode,
                dataManager.FilterValue,
                dataManager.FilterRemainingTime,
                dataManager.FanSpeed,
                dataManager.Components,
                dataManager.ActiveComponets,
                dataManager.Hac1Components,
                dataManager.SystemID,
                dataManager.CurrentBLState,
                dataManager.MonitoringAlarms,
                dataManager.WeeklyServoIsBad,
                dataManager.Co2Voc,
                dataManager.PPM1Unit,
                dataManager.PPM2Unit,
                dataManager.PPM3Unit,
                dataManager.PPM1External,
                dataManager.PPM2External,
                dataManager.PPM3External,
                dataManager.FANStep0Setting,
                dataManager.BypassActualState);
        }

        /// <summary>
        /// Returns the depends array itself, not a copy.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return this.depends;
        }

        /// <summary>
        /// Each program flag is true when all bits of its UnitModes flag are set in the value. For
        /// example, a value carrying both Manual and Night sets IsProgramManual and IsProgramNight.
        /// </summary>
        private void UnitModeHadle(UnitModes unitModeValue)
        {
            this.IsProgramAuto = (unitModeValue & UnitModes.Auto) == UnitModes.Auto;
            this.IsProgramAway = (unitModeValue & UnitModes.Away) == UnitModes.Away;
            this.IsProgramManual = (unitModeValue & UnitModes.Manual) == UnitModes.Manual;
            this.IsProgramNight = (unitModeValue & UnitModes.Night) == UnitModes.Night;
            this.IsProgramWeek = (unitModeValue & UnitModes.WeekProgram) == UnitModes.WeekProgram;
        }

        /// <summary>
        /// Either the system ID handler or the T5 handler can trigger this. Each time it
        /// re-evaluates visibility from the shared hrcIsEnabled and t5Is88 fields.
        /// </summary>
        private void ProcessT5()
        {
            var t5Visible = this.hrcIsEnabled && !this.t5Is88;

            this.IsT5Visible = t5Visible;

            this.RaisePropertyChanged("IsT5Visible");
        }

        /// <summary>
        /// Wires every handler's Changed event to this view model. The fields that PrecessCo2,
        /// ProcessRh and ProcessFilter read are assigned before the board components, HAC1 and
        /// weekly servo handlers are subscribed, because those handlers call them; moving the
        /// assignments later could make the first change dereference null. Values are picked up
        /// only when they change, except the fan speed, which is also read directly.
        /// </summary>
        private void AttachToHandlers(
            FloatRtdbDataHandler t1,
            FloatRtdbDataHandler t2,
            FloatRtdbDataHandler t3,
            FloatRtdbDataHandler t4,
            FloatRtdbDataHandler t5,
            BoolRtdbDataHandler isHeatRecoveryRtdbDataHandler,
            UIntRtdbDataHandler co2,
            UIntRtdbDataHandler rh,
            UIntRtdbDataHandler unitMode,
            FilterRtdbDataHandler filter,
            UIntRtdbDataHandler filterRemTime,
            UIntRtdbDataHandler fanSpeed,
            SystemComponentsRtdbDataHandler cmpnts,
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
            UIntRtdbDataHandler uBypassActualState
            )
        {
            t1.Changed += () => this.Termo1 = t1.Value.ToString(DegreeFormat);
            t2.Changed += () => this.Termo2 = t2.Value.ToString(DegreeFormat);
            t3.Changed += () => this.Termo3 = t3.Value.ToString(DegreeFormat);
            t4.Changed += () => this.Termo4 = t4.Value.ToString(DegreeFormat);
            t5.Changed += () =>
            {
                this.Termo5 = t5.Value.ToString(DegreeFormat);

                // The comparison uses a 0.001 tolerance because the reading is a float. For
                // example, 88.0004 matches and 87.9 does not.
                this.t5Is88 = Math.Abs(t5.Value - 88.0f) < 0.001;

                this.ProcessT5();
            };
            // Both this handler and the bypass state handler write IsHeatRecovery, and whichever
            // reports last decides the shown value.
            isHeatRecoveryRtdbDataHandler.Changed += () => this.IsHeatRecovery = isHeatRecoveryRtdbDataHandler.Value;
            uBypassActualState.Changed += () =>
            {
                // Example: raw 32 (Closing) still counts as heat recovery, while raw 64 (Opening)
                // already counts as bypass.
                switch((BypassActualState) uBypassActualState.Value)
                {
                    case BypassActualState.Closed:
                        this.IsHeatRecovery = true;
                        break;
                    case BypassActualState.Closing:
                        this.IsHeatRecovery = true;
                        break;
                    case BypassActualState.Opening:
                        this.IsHeatRecovery = false;
                        break;
                    case BypassActualState.Opened:
                        this.IsHeatRecovery = false;
                        break;
                }
            };
            // The raw uint is cast through int to the flags enum, and UnitModeHadle splits it into
            // the program flags.
            unitMode.Changed += () => this.UnitModeHadle((UnitModes) ((int) unitMode.Value));
            this.filterTime = filter;
            // A change in either the filter value or the remaining time recomputes every filter
            // property through ProcessFilter.
            this.filterTime.Changed += this.ProcessFilter;

            this.filterRemainingTime = filterRemTime;
            this.filterRemainingTime.Changed += this.ProcessFilter;

            // Seeds the local fan step with the current value, so manual stepping in UpFanValue
            // starts from it.
            this.speedfanvalue = fanSpeed.Value;

            fanSpeed.Changed += () => this.FanValue = fanSpeed.Value;
            FANStep0Setting.Changed += () =>
            {
                // Only the top byte is checked. For example, 0x01000000 enables step 0, while
                // 0x02000000 or 0 does not.
                this.bFANStep0Ena = (FANStep0Setting.Value)>>24==1;
                if(!this.bFANStep0Ena)
                {
                    // With step 0 disabled, a local step of 0 is moved to 1 so that manual
                    // stepping never starts at 0; the next UpFanValue then sends 2.
                    if(this.speedfanvalue == 0)
                    {
                        this.speedfanvalue = 1;
                    }
                }
            };
            this.co2SensHander = co2;
            this.co2SensHander.Changed += this.PrecessCo2;

            this.rhSensHander = rh;
            this.rhSensHander.Changed += this.ProcessRh;

            // Sets three flags without notifying, then calls the three Process methods. Those
            // methods raise the changes and recompute dependent values such as IsCO2Available and
            // IsFilterShown.
            cmpnts.Changed += () =>
            {
                this.IsVocSensEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);

                this.IsRhSensEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);

                this.IsServoflowComponentDisabled = !cmpnts.CheckComponent(BoardComponents.Servoflow);

                this.ProcessFilter();

                this.ProcessRh();

                this.PrecessCo2();
            };
            sysId.Changed += () =>
            {
                // HRC2 presence is read from the system ID handler, not from the board components.
                this.hrcIsEnabled = sysId.CheckComponent(BoardComponents.Hrc2);

                this.ProcessT5();
            };
            activeComponents.Changed += () =>
            {
                this.IsAfterCooler = activeComponents.CheckComponent(Components.AfterCooler);

                this.IsAfterHeater = activeComponents.CheckComponent(Components.AfterHeater);

                this.IsPreHeater = activeComponents.CheckComponent(Components.PreHeater);

                this.IsPreCooler = activeComponents.CheckComponent(Components.PreCooler);

            };
            hacComponents.Changed += () =>
            {
                this.IsCo2SensEnabled = hacComponents.CheckComponent(Components.CO2Sensor);

                this.PrecessCo2();
            };
            // Only the Summer state sets summer mode; any other state clears it.
            blState.Changed += () => this.IsSummerMode = blState.Value == BoardBusinessLogicStates.Summer;
            monitAlarms.Changed += () => this.Alarms = monitAlarms.Alarms;
            weeklyServoIsBad.Changed += () =>
            {
                this.lastWeekServoIsBad = weeklyServoIsBad.Value == 1;

                this.ProcessFilter();
            };
            co2Voc.Changed += () =>
            {
                // IsCo2 has an auto setter, so the change is raised here.
                this.IsCo2 = co2Voc.IsCo2;

                this.RaisePropertyChanged("IsCo2");
            };
            // Each PPM handler stores its value in the unit or external field and re-runs
            // ChangePPMs, which shows the triple that matches IsCo2.
            ppm1Unit.Changed += () =>
            {
                this.ppm1Unt = ppm1Unit.Value;
                this.ChangePPMs();
            };

            ppm2Unit.Changed += () =>
            {
                this.ppm2Unt = ppm2Unit.Value;
                this.ChangePPMs();
            };

            ppm3Unit.Changed += () =>
            {
                this.ppm3Unt = ppm3Unit.Value;

                this.ChangePPMs();
            };

            ppm1External.Changed += () =>
            {
                this.ppm1Extr = ppm1External.Value;

                this.ChangePPMs();
            };

            ppm2External.Changed += () =>
            {
                this.ppm2Extr = ppm2External.Value;

                this.ChangePPMs();
            };

            ppm3External.Changed += () =>
            {
                this.ppm3Extr = ppm3External.Value;

                this.ChangePPMs();
            };
        }

        /// <summary>
        /// Threshold values kept per source, so ChangePPMs can switch between unit and external
        /// without waiting for new values.
        /// </summary>
        private uint ppm1Unt;

        private uint ppm2Unt;

        private uint ppm3Unt;

        private uint ppm1Extr;

        private uint ppm2Extr;

        private uint ppm3Extr;

        /// <summary>
        /// Recomputes the filter display from both filter handlers plus the servoflow and weekly
        /// servo flags. The filter is shown when the servoflow component is absent or the weekly
        /// servo check was bad; for example, servoflow present with a servo value of 1 still gives
        /// IsFilterShown true. It needs filterTime and filterRemainingTime assigned, which
        /// AttachToHandlers does first.
        /// </summary>
        private void ProcessFilter()
        {
            this.FilterValue = (uint) this.filterTime.Value;

            this.RemainingFilterTime = (int) this.filterRemainingTime.Value;

            this.IsFilterClog = this.filterTime.IsFilterClog;

            this.IsFilterShown = this.IsServoflowComponentDisabled || this.lastWeekServoIsBad;

            this.RaisePropertyChanged("FilterValue");

            this.RaisePropertyChanged("IsFilterClog");

            this.RaisePropertyChanged("RemainingFilterTime");

            this.RaisePropertyChanged("IsServoflowComponentDisabled");

            this.RaisePropertyChanged("IsFilterShown");
        }
    }
}
