/*
 * Runs a stepwise manual fan calibration. NextCommand advances through ManualCalibSteps and raises
 * Enter, Exit and Stepped, while two AirFlowViewModel children show exhaust and supply flow and
 * speed. SetDepending must be called with a DataManager before any board data arrives: it stores
 * the RTDB handlers and subscribes to them. From then on, board business-logic state sets the
 * step, and system id plus switch A/B position choose the pressure-drop tables and images through
 * AplyRule. ScopeViewModel holds a min, max and value and reports only value changes above 0.01.
 * SystemFlowPressureDropTable splits rows into one FlowPressureTable per fan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using Valbetra.Dornezo.Core;
using System.Threading;
using Rtdb = Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Configurator.Properties;
using System.Windows.Threading;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Localizable(true)]
    public class ManualCalibrationViewModel : CitizenViewModel, IManualCalibrationViewModel
    {
        /// <summary>
        /// When the board reports this system id, SystemIdChanged hides the pressure-drop display
        /// on both sides.
        /// </summary>
        private const int unhandles_system = 21;

        private readonly ISystemSettings systemSettings;

        private readonly AirFlowViewModel exAirFlowVm;
        private readonly ICommand nextCommand;
        private readonly AirFlowViewModel supAirFlowVm;

        private readonly Dictionary<int, SystemFlowPressureDropTable> tables =
                     new Dictionary<int, SystemFlowPressureDropTable>();


        /// <summary>
        /// These handlers stay null until SetDepending runs. HandlerChanged, SetSpeedEnabled(false)
        /// and the change callbacks all read them, so they require SetDepending first.
        /// </summary>
        private BusinessLogicStateRtdbDataHandler _blState;

        private UIntRtdbDataHandler _nominalRpmSetMax;

        private UIntRtdbDataHandler _nominalRpmSetmin;

        private UIntRtdbDataHandler _refValEx;

        private UIntRtdbDataHandler _refValSupl;

        private SwitchAorBRtdbDataHandler _switchAB;

        private SystemIdRtdbDataHandler _systemId;


        private UIntRtdbDataHandler _rpmSetMax;

        private UIntRtdbDataHandler _rpmSetMin;


        private SystemFlowPressureDropTable currentTable;
        private string infoMessage;
        private bool isVisible;
        private ManualCalibSteps step;
        private Valbetra.Dornezo.Configurator.Models.SwicthAorBState switchState;
        /// <summary>
        /// Starts at 0, so a first system id report of 0 does not count as a change and leaves
        /// currentTable null.
        /// </summary>
        private int currentBoardSystem = 0;
        /// <summary>
        /// These hold the last nominal flows written to the flow views. The board handlers write to
        /// a view only when the reported value differs from this cache.
        /// </summary>
        private float initialNominalFlowExValue = 0;
        private float initialNominalFlowSupValue = 0;
        /// <summary>
        /// Set from the unit settings; in switch position B it decides whether the fan tables are
        /// swapped between the two sides.
        /// </summary>
        private bool NewCalibration = false;

        /// <summary>
        /// Speeds captured when speed editing is turned off, and sent back through RefValsChanged
        /// when it is turned on again.
        /// </summary>
        private double exSpeed;
        private double supSpeed;

        /// <summary>
        /// Starts at AmountStates, so the first report of any other business-logic state counts as
        /// a change and sets the step.
        /// </summary>
        private Valbetra.Dornezo.Configurator.Models.BoardBusinessLogicStates oldBLState
            = Models.BoardBusinessLogicStates.AmountStates;

        public ManualCalibrationViewModel()
            : base(CitizenId.TabCalibration)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            nextCommand = new RelayCommand(OnNext);

            exAirFlowVm = new AirFlowViewModel();
            supAirFlowVm = new AirFlowViewModel();
            exAirFlowVm.Title = Resources.ManualCalib_ExhuestTitle;
            supAirFlowVm.Title = Resources.ManualCalib_SupplyTitle;

            exAirFlowVm.ImagePath = null;
            supAirFlowVm.ImagePath = null;

            // Both sides use the default table until AplyRule assigns unit-specific tables.
            exAirFlowVm.SetConvertTable(FlowPressureTable.Default);
            supAirFlowVm.SetConvertTable(FlowPressureTable.Default);

            exAirFlowVm.SpeedChanged += ExhaustSpeedChanged;
            supAirFlowVm.SpeedChanged += SupplySpeedChanged;

            // Either flow changing raises FlowChanged with both current values, so subscribers
            // always receive an exhaust/supply pair.
            exAirFlowVm.Flow.ValueChanged +=
                delegate(double valut) { RaiseFlowChanged(exAirFlowVm.Flow.Value, supAirFlowVm.Flow.Value); };
            supAirFlowVm.Flow.ValueChanged +=
                delegate(double valut) { RaiseFlowChanged(exAirFlowVm.Flow.Value, supAirFlowVm.Flow.Value); };
        }

        public ICommand NextCommand
        {
            get { return nextCommand; }
        }

        /// <summary>
        /// Speed editing is enabled only while IsRunning. IsRunning is raised as well because it is
        /// derived from Step and has no setter of its own.
        /// </summary>
        public ManualCalibSteps Step
        {
            get { return step; }
            private set
            {
                step = value;
                exAirFlowVm.SpeedEnabled = this.IsRunning;
                supAirFlowVm.SpeedEnabled = this.IsRunning;
                RaisePropertyChanged("Step");
                RaisePropertyChanged("IsRunning");
            }
        }

        public AirFlowViewModel ExAirFlowVm
        {
            get { return exAirFlowVm; }
        }

        public AirFlowViewModel SupAirFlowVm
        {
            get { return supAirFlowVm; }
        }

        [Localizable(false)]
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public bool IsRunning
        {
            // Only the Enter and Repeat steps count as not running; every other step enables speed
            // editing and forwards speed changes.
            get { return Step != ManualCalibSteps.Enter && Step != ManualCalibSteps.Repeat; }
        }

        [Localizable(true)]
        public string InformationMessage
        {
            get { return infoMessage; }
            private set
            {
                infoMessage = value;
                RaisePropertyChanged("InformationMessage");
            }
        }

        public event Action Enter;
        public event SupplyExhaustValueChangedHandler SpeedChanged;
        public event SupplyExhaustValueChangedHandler RefValsChanged;
        public event SupplyExhaustValueChangedHandler FlowChanged;
        public event Action RequestReadCurrentBoardSpeed;
        public event Action Exit;
        public event Action Stepped;
        public event InitHandler InitHadler;

        /// <summary>
        /// Passes the DataManager's handlers to AttachHadlers. Calling this more than once adds the
        /// subscriptions again.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHadlers(dataManager.NominalRpmSetmin, dataManager.NominalRpmSetMax,
                dataManager.RefValEx, dataManager.RefValSupl, dataManager.SwitchAB,
                dataManager.SystemID, dataManager.CurrentBLState, dataManager.InitialNominalFlowSup,
                dataManager.InitialNominalFlowEx, dataManager.RpmSetMax, dataManager.RpmSetMin);
        }

        /// <summary>
        /// Returns null, not an empty sequence.
        /// </summary>
        public IEnumerable<Rtdb.ParameterNames> GetDependending()
        {
            return null;
        }

        private void AttachHadlers(UIntRtdbDataHandler nominalRpmSetmin, UIntRtdbDataHandler nominalRpmSetMax,
            UIntRtdbDataHandler refValEx, UIntRtdbDataHandler refValSupl, SwitchAorBRtdbDataHandler switchAorB,
            SystemIdRtdbDataHandler systemId, BusinessLogicStateRtdbDataHandler blState,
            FloatRtdbDataHandler initialNominalFlowSup, FloatRtdbDataHandler initialNominalFlowEx,
            UIntRtdbDataHandler rpmSetMax, UIntRtdbDataHandler rpmSetMin
            )
        {
            _nominalRpmSetMax = nominalRpmSetMax;
            _nominalRpmSetmin = nominalRpmSetmin;
            _refValEx = refValEx;
            _refValSupl = refValSupl;
            _switchAB = switchAorB;
            _systemId = systemId;
            _blState = blState;
            _rpmSetMax = rpmSetMax;
            _rpmSetMin = rpmSetMin;

            _nominalRpmSetMax.Changed += HandlerChanged;
            _nominalRpmSetmin.Changed += HandlerChanged;
            _refValEx.Changed += HandlerChanged;
            _refValSupl.Changed += HandlerChanged;
            _switchAB.Changed += HalChanged;
            _systemId.Changed += SystemIdChanged;
            _blState.Changed += BusinessLogicStateChanged;

            // The lambda captures the handler parameter. The flow view is written only when the
            // board value differs from the cached one, and the cache is updated in the same
            // assignment.
            initialNominalFlowSup.Changed += () => {
                var val = initialNominalFlowSup.Value;
                if (!val.Equals(initialNominalFlowSupValue))
                {
                    supAirFlowVm.Flow.Value = (initialNominalFlowSupValue = initialNominalFlowSup.Value);
                }
            };

            initialNominalFlowEx.Changed += () =>
            {
                var val = initialNominalFlowEx.Value;
                if (!val.Equals(initialNominalFlowExValue))
                {
                    exAirFlowVm.Flow.Value = (initialNominalFlowExValue = initialNominalFlowEx.Value);
                }
            };
        }

        /// <summary>
        /// Speed edits are forwarded only while running, and always as the full exhaust/supply pair
        /// regardless of which side changed.
        /// </summary>
        private void SupplySpeedChanged(double obj)
        {
            if (IsRunning)
                RaiseSpeedChanged(exAirFlowVm.Speed, supAirFlowVm.Speed);
        }

        private void ExhaustSpeedChanged(double obj)
        {
            if(IsRunning)
                RaiseSpeedChanged(exAirFlowVm.Speed, supAirFlowVm.Speed);
        }

        /// <summary>
        /// Each press marks calibration as done and moves to the next enum value. Reaching AB asks
        /// for the current board speed, raises Enter, then blocks the calling thread for 1.5 s.
        /// Reaching Repeat raises Exit. Moving past Save wraps back to Enter. Stepped is raised on
        /// every press, after any of these cases.
        /// </summary>
        private void OnNext()
        {
            Settings.Default.CalibrationIsDone = true;

            Step++;

            if (Step == ManualCalibSteps.AB)
            {
                RaiseRequestReadCurrentBoardSpeed();
                RaiseEnter();
                Thread.Sleep(1500);
            }

            if (Step == ManualCalibSteps.Repeat)
                RaiseExit();

            if (Step > ManualCalibSteps.Save)
                Step = ManualCalibSteps.Enter;

            RaiseStepped();
        }

        /// <summary>
        /// Turning editing off saves the current speeds and reports the RPM set max and min as
        /// reference values. Turning it on reports the saved speeds instead. Calling with true
        /// first sends the initial zeros.
        /// </summary>
        public void SetSpeedEnabled(bool value)
        {
            if (!value)
            {
                exSpeed = exAirFlowVm.Speed;
                supSpeed = supAirFlowVm.Speed;
                RaiseRefValsChanged(_rpmSetMax.Value, _rpmSetMin.Value);
            }
            else
            {
                RaiseRefValsChanged(exSpeed, supSpeed);
            }

            exAirFlowVm.SpeedEnabled = value;
            supAirFlowVm.SpeedEnabled = value;
        }

        /// <summary>
        /// Jumps straight to ConMenEx without walking the intermediate steps, then asks for the
        /// board speed and raises Stepped.
        /// </summary>
        public void SetStepConMenEx()
        {
            Step = ManualCalibSteps.ConMenEx;
            RaiseRequestReadCurrentBoardSpeed();
            RaiseStepped();
        }

        /// <summary>
        /// Reacts only when the state differs from the last one seen. Installer starts the
        /// CountDown step, and any other new state returns to Enter. Repeated reports of the same
        /// state change nothing.
        /// </summary>
        private void BusinessLogicStateChanged()
        {
            var currentBLState = _blState.Value;
            if (currentBLState != oldBLState)
            {
                if (currentBLState == BoardBusinessLogicStates.Installer)
                {
                    Step = ManualCalibSteps.CountDown;
                }
                else
                {
                    Step = ManualCalibSteps.Enter;
                }
                oldBLState = currentBLState;
                RaiseStepped();

            }
        }


        /// <summary>
        /// Pressure-drop visibility is updated on every report, but tables are reloaded only when
        /// the system id changes. For example, going from 5 to 21 hides pressure drop, sets
        /// CurrentUnit to 21 and reloads the table and NewCalibration for 21; if the settings are
        /// missing, the table becomes null and NewCalibration false.
        /// </summary>
        private void SystemIdChanged()
        {
            int newBoardSystem = _systemId.BoardSystems;

            if(newBoardSystem == unhandles_system)
            {
                ExAirFlowVm.ShowPresureDrop = false;
                SupAirFlowVm.ShowPresureDrop = false;
            }
            else
            {
                ExAirFlowVm.ShowPresureDrop = true;
                SupAirFlowVm.ShowPresureDrop = true;
            }

            if(currentBoardSystem != newBoardSystem)
            {
                currentBoardSystem = newBoardSystem;
                systemSettings.CurrentUnit = newBoardSystem;

                var unitSettings = systemSettings.GetUnitSettings(newBoardSystem);
                currentTable = unitSettings != null ? unitSettings.SystemFlowPressureDropTable : null;
                NewCalibration = unitSettings != null && unitSettings.NewCalibration;
                AplyRule();
            }
        }

        /// <summary>
        /// Reapplies the tables and images only when the switch position actually changes.
        /// </summary>
        private void HalChanged()
        {
            if (switchState != _switchAB.Value)
            {
                switchState = _switchAB.Value;
                AplyRule();
            }
        }

        /// <summary>
        /// Without a table, both sides use the default and the warning message is shown; otherwise
        /// the message is cleared. In position A, exhaust uses Fan1 and supply uses Fan2. In
        /// position B the two are swapped unless NewCalibration is set. Any other position clears
        /// the images and restores the defaults. If the unit settings are null, the images and
        /// tables are left as they were and only the message changes.
        /// </summary>
        private void AplyRule()
        {
            FlowPressureTable exFlowTable, supFlowTable;
            var settings = systemSettings.GetUnitSettings(currentBoardSystem);

            if (currentTable == null)
            {
                exFlowTable = FlowPressureTable.Default;
                supFlowTable = FlowPressureTable.Default;
                InformationMessage = Resources.ManualCalib_WarningMessage;
            }
            else
            {
                exFlowTable = currentTable.Fan1;
                supFlowTable = currentTable.Fan2;
                InformationMessage = string.Empty;
            }

            if (settings != null)
            {
                switch (switchState)
                {
                    case SwicthAorBState.PositionA:
                        exAirFlowVm.ImagePath = settings.SwitchARightPath;
                        supAirFlowVm.ImagePath = settings.SwitchALeftPath;

                        supAirFlowVm.SetConvertTable(supFlowTable);
                        exAirFlowVm.SetConvertTable(exFlowTable);

                        break;
                    case SwicthAorBState.PositionB:
                        exAirFlowVm.ImagePath = settings.SwitchBRightPath;
                        supAirFlowVm.ImagePath = settings.SwitchBLeftPath;

                        if (NewCalibration == false)
                        {
                            supAirFlowVm.SetConvertTable(exFlowTable);
                            exAirFlowVm.SetConvertTable(supFlowTable);
                        }
                        else
                        {
                            supAirFlowVm.SetConvertTable(supFlowTable);
                            exAirFlowVm.SetConvertTable(exFlowTable);
                        }
                        break;
                    default:
                        exAirFlowVm.ImagePath = null;
                        supAirFlowVm.ImagePath = null;

                        supAirFlowVm.SetConvertTable(FlowPressureTable.Default);
                        exAirFlowVm.SetConvertTable(FlowPressureTable.Default);
                        break;
                }
            }
        }

        /// <summary>
        /// A change to any of the four nominal or reference values raises InitHadler with all four
        /// current values, in the order set max, set min, exhaust, supply.
        /// </summary>
        private void HandlerChanged()
        {
            RaiseInitHadler(_nominalRpmSetMax.Value, _nominalRpmSetmin.Value, _refValEx.Value, _refValSupl.Value);
        }

        private void RaiseFlowChanged(double ex, double sup)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation; the other Raise methods
            // follow the same pattern.
            SupplyExhaustValueChangedHandler handler = FlowChanged;
            if (handler != null)
                handler(ex, sup);
        }

        private void RaiseSpeedChanged(double ex, double sup)
        {
            SupplyExhaustValueChangedHandler handler = SpeedChanged;
            if (handler != null)
                handler(ex, sup);
        }

        private void RaiseRefValsChanged(double ex, double sup)
        {
            var handler = RefValsChanged;
            if (handler != null)
                handler(ex, sup);
        }

        private void RaiseEnter()
        {
            Action handler = Enter;
            if (handler != null)
                handler();
        }

        private void RaiseExit()
        {
            Action handler = Exit;
            if (handler != null)
                handler();
        }

        private void RaiseStepped()
        {
            Action handler = Stepped;
            if (handler != null)
                handler();
        }

        private void RaiseInitHadler(double speedmax, double speedmin, double exspeed, double supspeed)
        {
            InitHandler handler = InitHadler;
            if (handler != null)
                handler(speedmax, speedmin, exspeed, supspeed);
        }

        private void RaiseRequestReadCurrentBoardSpeed()
        {
            Action handler = RequestReadCurrentBoardSpeed;
            if (handler != null)
                handler();
        }
    }

    /// <summary>
    /// Min and Max raise PropertyChanged on every set, while Value is filtered by a change
    /// threshold.
    /// </summary>
    public class ScopeViewModel : ViewModelLocal
    {
        private double min;
        private double max;
        private double value;


        public double Min
        {
            get { return min; }
            set
            {
                min = value;
                RaisePropertyChanged("Min");
            }
        }

        public double Max
        {
            get { return max; }
            set
            {
                max = value;
                RaisePropertyChanged("Max");
            }
        }

        public double Value
        {
            get { return value; }
            set
            {
                // Changes of 0.01 or less are ignored. From 10.0, setting 10.005 does nothing,
                // while 10.02 is stored and raises both PropertyChanged and ValueChanged. From the
                // initial 0, a set to 0.005 is dropped.
                if (Math.Abs(this.value - value) > 0.01)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                    OnValueChanged(this.value);
                }
            }
        }

        public event Action<double> ValueChanged;

        private void OnValueChanged(double val)
        {
            if (ValueChanged != null)
                ValueChanged(val);
        }
    }

    /// <summary>
    /// Keeps the raw rows and builds two tables over them, one taking each row's Fan1 column and
    /// the other its Fan2 column.
    /// </summary>
    public class SystemFlowPressureDropTable
    {
        private readonly FlowPressureTable fan2Table;
        private readonly FlowPressureTable fan1Table;

        public SystemFlowPressureDropTable(params FlowPresDropTableRow[] data)
        {
            RawTableData = data;
            fan1Table = new FlowPressureTable(data, row => row.Fan1);
            fan2Table = new FlowPressureTable(data, row => row.Fan2);
        }

        public FlowPresDropTableRow[] RawTableData { get; private set; }
        public FlowPressureTable Fan1{ get { return fan1Table; } }
        public FlowPressureTable Fan2{ get { return fan2Table; } }
    }
}
