/*
 * Drives the manual airflow calibration screen. Two AirFlowViewModel panels, exhaust and supply,
 * are fed from runtime-database handlers that SetDepending attaches, and changes are reported
 * outward through events such as SpeedChanged, FlowChanged, RefValsChanged, InitHadler and
 * Stepped. Step moves through ManualCalibSteps by NextCommand or by board business-logic state
 * changes, and speed editing is enabled only while IsRunning. The board system id and the A/B
 * switch position together decide, in AplyRule, which image and which fan's flow/pressure table
 * each panel uses. Tachometer readings are smoothed by the nested MovingAverage and mapped to
 * supply and extract values by switch position.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Localizable(true)]
    public class ManualCalibrationViewModel : CitizenViewModel, IManualCalibrationViewModel
    {
        private readonly ISystemSettings _systemSettings;

        /// <summary>
        /// Panel speeds saved when speed editing is disabled and reported again through
        /// RefValsChanged when it is re-enabled.
        /// </summary>
        private double _exSpeed;
        private double _supSpeed;

        /// <summary>
        /// Last value of the initialNominalFlowSup loaded from the runtime database
        /// </summary>
        private float _initialNominalFlowSupValue;
        /// <summary>
        /// Last value of the initialNominalFlowEx loaded from the runtime database
        /// </summary>
        private float _initialNominalFlowExValue;

        /// <summary>
        /// Starts at AmountStates, so the first business-logic reading of any other state counts as
        /// a change and sets Step.
        /// </summary>
        private Models.BoardBusinessLogicStates _oldBlState = Models.BoardBusinessLogicStates.AmountStates;
        private bool _isVisible;
        private double _taho1Value;
        private double _taho2Value;
        /// <summary>
        /// Count of zero tachometer readings since the last reset of the matching average; see the
        /// taho handlers in AttachHadlers.
        /// </summary>
        private int _taho1ZeroCount;
        private int _taho2ZeroCount;
        /// <summary>
        /// Set by RaiseEnter and cleared by RaiseExit, so SetBusy(true, null) is only called after
        /// a matching SetBusy(false, ...).
        /// </summary>
        private bool testmanualstarted;

        /// <summary>
        /// One smoothing window per tachometer.
        /// </summary>
        private MovingAverage _taho1Values = new MovingAverage();
        private MovingAverage _taho2Values = new MovingAverage();

        /// <summary>
        /// Read from the current unit's settings; in switch position B it decides whether the fan
        /// tables are swapped.
        /// </summary>
        private bool _newCalibration;
        private Models.SwicthAorBState _switchState;
       
        private Models.BusinessLogicStateRtdbDataHandler _blState ;
        private Models.SwitchAorBRtdbDataHandler _switchAb;
        /// <summary>
        /// Null when the current unit has no settings or no drop table; AplyRule then falls back to
        /// the default tables.
        /// </summary>
        private SystemFlowPressureDropTable _currentTable;
        private Models.SystemIdRtdbDataHandler _systemId;
        private Models.UIntRtdbDataHandler _nominalRpmSetMax;
        private Models.UIntRtdbDataHandler _nominalRpmSetMin;
        private Models.UIntRtdbDataHandler _refValEx;
        private Models.UIntRtdbDataHandler _refValSupl;
        private Models.UIntRtdbDataHandler _rpmSetMax;
        private Models.UIntRtdbDataHandler _rpmSetMin;
        /// <summary>
        /// Starts at 0, so the first system id reading other than 0 loads unit settings.
        /// </summary>
        private int _currentBoardSystem;
        private Roles _roles;
        private ManualCalibSteps _step;
        private string _infoMessage;

        public ManualCalibrationViewModel() : base(CitizenId.TabCalibration)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            NextCommand = new RelayCommand(OnNext);
            ExAirFlowVm = new AirFlowViewModel();
            SupAirFlowVm = new AirFlowViewModel();
            ExAirFlowVm.Title = Resources.ManualCalib_ExhuestTitle;
            SupAirFlowVm.Title = Resources.ManualCalib_SupplyTitle;
            // No image until a switch position and unit settings are known; AplyRule sets them
            // later.
            ExAirFlowVm.ImagePath = null;
            SupAirFlowVm.ImagePath = null;
            ExAirFlowVm.SetConvertTable(FlowPressureTable.Default);
            SupAirFlowVm.SetConvertTable(FlowPressureTable.Default);
            // Speed edits from either panel are forwarded only while IsRunning.
            ExAirFlowVm.SpeedChanged += ExhaustSpeedChanged;
            SupAirFlowVm.SpeedChanged += SupplySpeedChanged;
            // A flow change on either panel raises FlowChanged with both current flows, exhaust
            // first.
            ExAirFlowVm.Flow.ValueChanged += (valut) =>
            {
                RaiseFlowChanged(ExAirFlowVm.Flow.Value, SupAirFlowVm.Flow.Value);
            };
            SupAirFlowVm.Flow.ValueChanged += (valut) =>
            {
                RaiseFlowChanged(ExAirFlowVm.Flow.Value, SupAirFlowVm.Flow.Value);
            };
        }

        public Roles Role
        {
            get { return _roles; }
            set
            {
                _roles = value;
                RaisePropertyChanged("Role");
                RaisePropertyChanged("ShowSpeed");
            }
        }

        /// <summary>
        /// True only for Admin; having no setter, it is announced by the Role setter.
        /// </summary>
        public bool ShowSpeed
        {
            get { return Role==Roles.Admin; }
        }

        public ICommand NextCommand { get; }

        /// <summary>
        /// The new modifier hides an inherited member with the same name; RaiseEnter invokes this
        /// event.
        /// </summary>
        public new event Action Enter;

        public event SupplyExhaustValueChangedHandler SpeedChanged;

        public event SupplyExhaustValueChangedHandler RefValsChanged;

        public event SupplyExhaustValueChangedHandler FlowChanged;

        public event Action RequestReadCurrentBoardSpeed;

        public event Action Exit;

        public event Action Stepped;

        public event InitHandler InitHadler;

        /// <summary>
        /// Setting Step also switches speed editing on both panels to match IsRunning and raises
        /// IsRunning, which derives from Step.
        /// </summary>
        public ManualCalibSteps Step
        {
            get { return _step; }
            private set
            {
                _step = value;
                ExAirFlowVm.SpeedEnabled = IsRunning;
                SupAirFlowVm.SpeedEnabled = IsRunning;
                RaisePropertyChanged("Step");
                RaisePropertyChanged("IsRunning");
            }
        }

        public AirFlowViewModel ExAirFlowVm { get; }
        public AirFlowViewModel SupAirFlowVm { get; }

        [Localizable(false)]
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public bool IsRunning
        {
            // Enter and Repeat are the idle steps; every other step counts as running.
            get { return Step != ManualCalibSteps.Enter && Step != ManualCalibSteps.Repeat; }
        }

        /// <summary>
        /// Passes the DataManager's handlers to AttachHadlers; until this runs the handler fields
        /// are null, so SetSpeedEnabled must not be called before it.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHadlers(dataManager.NominalRpmSetmin, dataManager.NominalRpmSetMax, dataManager.RefValEx,
                dataManager.RefValSupl, dataManager.SwitchAB, dataManager.SystemID, dataManager.CurrentBLState,
                dataManager.InitialNominalFlowSup, dataManager.InitialNominalFlowEx, dataManager.RpmSetMax, dataManager.RpmSetMin, dataManager.Taho1, dataManager.Taho2);
        }


        public IEnumerable<ParameterNames> GetDependending()
        {
            return null;
        }

  

        /// <summary>
        /// Disabling saves both panel speeds and reports rpmSetMax and rpmSetMin through
        /// RefValsChanged; enabling reports the saved speeds instead. For example, disabling with
        /// exhaust at 1200 and supply at 1100 stores those, and a later enable raises
        /// RefValsChanged(1200, 1100).
        /// </summary>
        public void SetSpeedEnabled(bool value)
        {
            if (!value)
            {
                _exSpeed = ExAirFlowVm.Speed;
                _supSpeed = SupAirFlowVm.Speed;
                RaiseRefValsChanged(_rpmSetMax.Value, _rpmSetMin.Value);
            }
            else
                RaiseRefValsChanged(_exSpeed, _supSpeed);
            ExAirFlowVm.SpeedEnabled = value;
            SupAirFlowVm.SpeedEnabled = value;
        }


        /// <summary>
        /// Jumps straight to ConMenEx, asks for the current board speed, then notifies listeners of
        /// the step.
        /// </summary>
        public void SetStepConMenEx()
        {
            Step = ManualCalibSteps.ConMenEx;
            RaiseRequestReadCurrentBoardSpeed();
            RaiseStepped();
        }

        /// <summary>
        /// Picks each panel's image and conversion table from the current board's unit settings and
        /// the switch position. With no drop table both fans use the default table and the warning
        /// message is shown. In position A exhaust uses Fan1 and supply Fan2; position B shows the
        /// B images and keeps that pairing only for new calibration, otherwise it swaps them. When
        /// the unit has no settings, only the message changes.
        /// </summary>
        private void AplyRule()
        {
            UnitSettings settings = _systemSettings.GetUnitSettings(_currentBoardSystem);
            FlowPressureTable fan1;
            FlowPressureTable fan2;

            if (_currentTable == null)
            {
                fan1 = FlowPressureTable.Default;
                fan2 = FlowPressureTable.Default;
                InformationMessage = Resources.ManualCalib_WarningMessage;
            }
            else
            {
                fan1 = _currentTable.Fan1;
                fan2 = _currentTable.Fan2;
                InformationMessage = string.Empty;
            }

            if (settings != null)
            {
                switch (_switchState)
                {
                    case SwicthAorBState.PositionA:
                        ExAirFlowVm.ImagePath = settings.SwitchARightPath;
                        SupAirFlowVm.ImagePath = settings.SwitchALeftPath;
                        SupAirFlowVm.SetConvertTable(fan2);
                        ExAirFlowVm.SetConvertTable(fan1);
                        break;
                    case SwicthAorBState.PositionB:
                        ExAirFlowVm.ImagePath = settings.SwitchBRightPath;
                        SupAirFlowVm.ImagePath = settings.SwitchBLeftPath;
                        if (!_newCalibration)
                        {
                            SupAirFlowVm.SetConvertTable(fan1);
                            ExAirFlowVm.SetConvertTable(fan2);
                        }
                        else
                        {
                            SupAirFlowVm.SetConvertTable(fan2);
                            ExAirFlowVm.SetConvertTable(fan1);
                        }

                        break;

                    // Any other switch state clears both images and uses the default tables.
                    default:
                        ExAirFlowVm.ImagePath = null;
                        SupAirFlowVm.ImagePath = null;
                        SupAirFlowVm.SetConvertTable(FlowPressureTable.Default);
                        ExAirFlowVm.SetConvertTable(FlowPressureTable.Default);
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the handlers that the other methods read and subscribes to their Changed events;
        /// each call adds further subscriptions to the same handlers.
        /// </summary>
        private void AttachHadlers(UIntRtdbDataHandler nominalRpmSetmin, UIntRtdbDataHandler nominalRpmSetMax, UIntRtdbDataHandler refValEx,
            UIntRtdbDataHandler refValSupl, SwitchAorBRtdbDataHandler switchAorB, SystemIdRtdbDataHandler systemId,
            BusinessLogicStateRtdbDataHandler blState, FloatRtdbDataHandler initialNominalFlowSup,
             FloatRtdbDataHandler initialNominalFlowEx,
                UIntRtdbDataHandler rpmSetMax,
            UIntRtdbDataHandler rpmSetMin, FloatRtdbDataHandler taho1, FloatRtdbDataHandler taho2)
        {
            _nominalRpmSetMax = nominalRpmSetMax;
            _nominalRpmSetMin = nominalRpmSetmin;
            _refValEx = refValEx;
            _refValSupl = refValSupl;
            _switchAb = switchAorB;
            _systemId = systemId;
            _blState = blState;
            _rpmSetMax = rpmSetMax;
            _rpmSetMin = rpmSetMin;

            // All four rpm and reference handlers share HandlerChanged, so any one change
            // re-reports all four values.
            _nominalRpmSetMax.Changed += HandlerChanged;
            _nominalRpmSetMin.Changed += HandlerChanged;
            _refValEx.Changed += HandlerChanged;
            _refValSupl.Changed += HandlerChanged;
            _switchAb.Changed += HalChanged;
            _systemId.Changed += SystemIdChanged;
            _blState.Changed += BusinessLogicStateChanged;
            // Flow is overwritten only when the database value differs from the last one loaded,
            // so repeated notifications with an unchanged value leave the panel's current Flow as
            // it is.
            initialNominalFlowSup.Changed += () =>
            {
                var currentval = initialNominalFlowSup.Value;
                if (!currentval.Equals(_initialNominalFlowSupValue))
                {
                    SupAirFlowVm.Flow.Value = currentval = initialNominalFlowSup.Value;
                    _initialNominalFlowSupValue = currentval;
                }
                
            };
            initialNominalFlowEx.Changed += () =>
            {
                var currentval = initialNominalFlowEx.Value;
                if (!currentval.Equals(_initialNominalFlowExValue))
                {
                    ExAirFlowVm.Flow.Value = currentval = initialNominalFlowEx.Value;
                    _initialNominalFlowExValue = currentval;
                }
            };
            // Zero readings are counted, and up to five of them still go into the average. The
            // sixth zero since the last reset is not averaged: the counter and the average go back
            // to 0 while Taho1Value keeps its last value. Non-zero readings do not clear the
            // count.
            taho1.Changed += () =>
            {
                if (taho1.Value == 0f)
                {
                    _taho1ZeroCount++;
                }
                if (_taho1ZeroCount <= 5)
                {
                    _taho1Values.ComputeAverage(taho1.Value);
                    Taho1Value = _taho1Values.Average;
                }
                else
                {
                    _taho1ZeroCount = 0;
                    _taho1Values.Reset();
                }
            };
            // Same zero handling as the first tachometer, applied to the second.
            taho2.Changed += () =>
            {
                if (taho2.Value == 0f)
                {
                    _taho2ZeroCount++;
                }
                if (_taho2ZeroCount <= 5)
                {
                    _taho2Values.ComputeAverage(taho2.Value);
                    Taho2Value = _taho2Values.Average;
                }
                else
                {
                    _taho2ZeroCount = 0;
                    _taho2Values.Reset();
                }
            };
        }
       
        /// <summary>
        /// Each tachometer setter also raises SupplyAirValue and ExtractAirValue, which are derived
        /// from both tachometers.
        /// </summary>
        public double Taho1Value
        {
            get { return _taho1Value; }
            set { _taho1Value = value;  RaisePropertyChanged("Taho1Value"); RaisePropertyChanged("SupplyAirValue"); RaisePropertyChanged("ExtractAirValue"); }
        }

        public double Taho2Value
        {
            get { return _taho2Value; }
            set { _taho2Value = value; RaisePropertyChanged("Taho2Value"); RaisePropertyChanged("SupplyAirValue"); RaisePropertyChanged("ExtractAirValue"); }
        }

        /// <summary>
        /// In position A supply reads tachometer 2 and extract reads tachometer 1; in any other
        /// switch state the pairing is reversed.
        /// </summary>
        public double SupplyAirValue
        {
            get
            {
                if (_switchState == SwicthAorBState.PositionA)
                {
                    return Taho2Value;
                }
                else return Taho1Value;
            }
        }

        public double ExtractAirValue
        {
            get
            {
                if (_switchState == SwicthAorBState.PositionA)
                {
                    return Taho1Value;
                }
                else return Taho2Value;
            }
        }

        /// <summary>
        /// Acts only on a change of state: entering Installer starts the CountDown step, any other
        /// new state returns to Enter, and Stepped is raised either way.
        /// </summary>
        private void BusinessLogicStateChanged()
        {
            BoardBusinessLogicStates currrentBlState = _blState.Value;
            if (currrentBlState != _oldBlState)
            {
                if (currrentBlState == BoardBusinessLogicStates.Installer)
                {
                    Step = ManualCalibSteps.CountDown;
                }
                else
                {
                    Step = ManualCalibSteps.Enter;
                }

                _oldBlState = currrentBlState;
                RaiseStepped();
            }
        }

        private void ExhaustSpeedChanged(double obj)
        {
            if (IsRunning)
            {
                RaiseSpeedChanged(ExAirFlowVm.Speed, SupAirFlowVm.Speed);
            }
        }

        /// <summary>
        /// Reapplies the image and table rule only when the switch position actually changes.
        /// </summary>
        private void HalChanged()
        {
            if (_switchState != _switchAb.Value)
            {
                _switchState = _switchAb.Value;
                AplyRule();
            }
        }

        /// <summary>
        /// Reports nominal max, nominal min, exhaust reference and supply reference, in that order.
        /// </summary>
        private void HandlerChanged()
        {
            RaiseInitHadler(_nominalRpmSetMax.Value, _nominalRpmSetMin.Value, _refValEx.Value, _refValSupl.Value);
        }

        /// <summary>
        /// Sets CalibrationIsDone in the application settings, then advances one step. Reaching AB
        /// requests a board speed read, raises Enter and blocks the calling thread for 1.5 seconds;
        /// reaching Repeat raises Exit; stepping past Last wraps back to Enter. Stepped is raised
        /// after every press.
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
            {
                
                RaiseExit();
            }
           
            if (Step > ManualCalibSteps.Last)
            {
              
                Step = ManualCalibSteps.Enter;
            }
            RaiseStepped();
        }

        private void RaiseEnter()
        {
            Enter?.Invoke();
            // Calls SetBusy(false, ...) for the main, calibration and database tabs and records
            // that it did.
            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(false, CitizenId.TabMain, CitizenId.TabCalibration, CitizenId.TabDataBase);
            testmanualstarted = true;
        }

        private void RaiseExit()
        {
            Exit?.Invoke();
            // Exit is raised regardless, but SetBusy(true, null) runs only after a prior
            // RaiseEnter.
            if (testmanualstarted)
            {
                
                InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true, null);
                testmanualstarted = false;

            }

        }

        private void RaiseFlowChanged(double ex, double sup)
        {
            FlowChanged?.Invoke(ex, sup);
        }

        private void RaiseInitHadler(double speedmax, double speedmin, double exspeed, double supspeed)
        {
            InitHadler?.Invoke(speedmax, speedmin, exspeed, supspeed);
        }

        private void RaiseRefValsChanged(double ex, double sup)
        {
            RefValsChanged?.Invoke(ex, sup);
        }

        private void RaiseRequestReadCurrentBoardSpeed()
        {
            RequestReadCurrentBoardSpeed?.Invoke();
        }

        private void RaiseSpeedChanged(double ex, double sup)
        {
            SpeedChanged?.Invoke(ex, sup);
        }

        private void RaiseStepped()
        {
            Stepped?.Invoke();
        }

        private void SupplySpeedChanged(double obj)
        {
            if (IsRunning)
            {
                RaiseSpeedChanged(ExAirFlowVm.Speed, SupAirFlowVm.Speed);
            }
        }

        /// <summary>
        /// The pressure drop display is updated on every notification: hidden for board system 21
        /// and shown for any other. Settings are reloaded only when the id changes: the unit
        /// becomes current in ISystemSettings, its drop table and NewCalibration flag are read
        /// (null and false when the unit has no settings), and AplyRule reapplies them.
        /// </summary>
        private void SystemIdChanged()
        {
            int boardId = _systemId.BoardSystems;
            if (boardId == 21)
            {
                ExAirFlowVm.ShowPresureDrop = false;
                SupAirFlowVm.ShowPresureDrop = false;
            }
            else
            {
                ExAirFlowVm.ShowPresureDrop = true;
                SupAirFlowVm.ShowPresureDrop = true;
            }

            if (_currentBoardSystem != boardId)
            {
                _currentBoardSystem = boardId;
                _systemSettings.CurrentUnit = boardId;
                _currentTable = _systemSettings.GetUnitSettings(boardId)?.SystemFlowPressureDropTable;
                _newCalibration = _systemSettings.GetUnitSettings(boardId)?.NewCalibration ?? false;
                AplyRule();
            }
        }

        /// <summary>
        /// Information message from the logic 
        /// </summary>
        [Localizable(true)]
        public string InformationMessage
        {
            get { return _infoMessage; }
            private set
            {
                _infoMessage = value;
                RaisePropertyChanged("InformationMessage");
            }
        }

        /// <summary>
        /// Running mean over the last 30 samples, kept as a queue plus a running sum so each sample
        /// costs constant work.
        /// </summary>
        public class MovingAverage
        {
            private double dataAccumulator;
            private Queue<double> data = new Queue<double>();
            private int queueSize = 30;

            public double Average { get; private set; }

            public void ComputeAverage(double newSample)
            {
                // A jump of more than 120 from the current average drops the history and restarts
                // from the current average as one sample. For example, average 1000 and sample
                // 1200 gives queue [1000, 1200] and average 1100; after Reset, a first sample of
                // 900 likewise gives 450.
                bool error = Math.Abs(Average - newSample) > 120;
                if (error)
                {
                    dataAccumulator = Average;
                    data.Clear();
                    data.Enqueue(Average);
                }

                dataAccumulator += newSample;
                data.Enqueue(newSample);

                // Once 31 samples are queued, the oldest leaves the window and its value leaves
                // the sum.
                if (data.Count > queueSize)
                    dataAccumulator -= data.Dequeue();

                Average = dataAccumulator / data.Count;
              
            }

            /// <summary>
            /// Clears the window and the sum; the next sample is compared against an average of 0.
            /// </summary>
            public void Reset()
            {
                data.Clear();
                Average = 0;
               
                dataAccumulator = 0;
                
            }
        }
    }
}
