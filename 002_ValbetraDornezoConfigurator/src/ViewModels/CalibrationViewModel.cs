/*
 * Drives the calibration tab: it starts initial and weekly calibration runs, tracks their progress
 * with a timer, reacts to the board business-logic state, and lets the user write nominal exhaust
 * flow and supply imbalance. A three-state machine is advanced by the commands and by CheckBl. The
 * DispatcherTimer advances ProgressValue and returns to Ready when the period ends, and
 * StopCalibration does the same when the board leaves Servoflow. Starting a run calls
 * IPoliceman.SetBusy(false) with the main, calibration and database tab ids, and
 * testservoflowstarted makes sure the matching SetBusy(true) happens once at the end. Database
 * values arrive through SetDepending, which wires the handlers and the nested fans status view
 * model.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Threading;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;

    using Unity;

    using Core;
    using Models;
    using Policy;
    using Properties;

    using Rtdb;
    using Rtdb.Logs;

    internal sealed class CalibrationViewModel : LogManagerViewModel, ICalibrationViewModel
    {
        /// <summary>
        /// Ready accepts new commands. WaitServoflowState means a run was requested but the board
        /// has not yet reported Servoflow. Run means Servoflow is active and the timer is counting.
        /// </summary>
        private enum States
        {
            Ready,
            WaitServoflowState,
            Run
        }

        /// <summary>
        /// Timer interval in seconds; each tick adds the same number to the counter, so the counter
        /// measures elapsed seconds.
        /// </summary>
        private const int TimerIntervalSecond = 2;
        /// <summary>
        /// Run lengths in seconds. The initial run ends once the counter passes 1200, on the 601st
        /// tick at about 1202 s; the weekly run ends after 720.
        /// </summary>
        private const int InitTimePeriodSecond = 1200;
        private const int WeekTimePeriodSecond = 720;

        private readonly DispatcherTimer _timer;
        private readonly ISystemSettings _systemSettings;
        private readonly ObservableCollection<CalibrationEntryViewModel> _entries;
        /// <summary>
        /// Holds the supply imbalance value and its range; the SupFlotImb properties read and write
        /// it directly.
        /// </summary>
        private readonly RangeSettingViewModel _supFlotImb = new RangeSettingViewModel();
        /// <summary>
        /// Last business-logic state seen; it starts at AmountStates so the first real state always
        /// counts as a change.
        /// </summary>
        private BoardBusinessLogicStates _lastBlState;
        private bool _isVisible;
        /// <summary>
        /// Mirrors the WeeklyCanEnable database flag, which CanWeek requires.
        /// </summary>
        private bool _isWeekCanEnable;
        /// <summary>
        /// Elapsed seconds of the current run, compared with _timerFinishValue in TimerTick.
        /// </summary>
        private double _timerCounter;
        private double _timerFinishValue;
        private int _currentBoardSystem;
        /// <summary>
        /// Latest NominalFlowEx from the database. _onceNominalFlowExVal is the last such value
        /// pushed into NormalFlowExVal, so a user edit is overwritten only when the database value
        /// actually changes.
        /// </summary>
        private int _nominalFlowExVal;
        private int _normalFlowExMax;
        private int _normalFlowExMin;
        private int _normalFlowExVal;
        private int _onceNominalFlowExVal;
        private States _state;
        private UIntRtdbDataHandler _calFlow;
        /// <summary>
        /// Set when a run has called SetBusy(false) and cleared wherever SetBusy(true) is issued,
        /// so the release happens once.
        /// </summary>
        bool testservoflowstarted = false;

        public CalibrationViewModel() :
            base(CitizenId.TabCalibration)
        {
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            _entries = new ObservableCollection<CalibrationEntryViewModel>();
            this.InitialCommand = new RelayCommand(DoInit, CanInit);
            this.WeeklyCommand = new RelayCommand(DoWeek, CanWeek);
            this.ExitCommand = new RelayCommand(DoExit, CanExit);
            this.WriteDataCommand = new RelayCommand(DoWrite);
            this.FansStatus = new CalibrationFansStatusViewModel();
            this._isWeekCanEnable = false;
            _state = States.Ready;
            _lastBlState = BoardBusinessLogicStates.AmountStates;
            this.ProgressValue = 0;
            // The counter starts above the zero finish value, so the TimerTick call below sees
            // 1202 > 0. It stops the timer that IsEnabled just started, sets Ready and leaves
            // ProgressValue at 0 without touching IPoliceman.
            this._timerCounter = InitTimePeriodSecond;
            this._timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, TimerIntervalSecond),
                IsEnabled = true
            };

            this._timer.Tick += TimerTick;
            TimerTick(null, null);
        }

        public IEnumerable<CalibrationEntryViewModel> Entries
        {
            get { return _entries; }
        }

        public int NormalFlowExVal
        {
            get { return _normalFlowExVal; }
            set
            {
                _normalFlowExVal = value;
                this.RaisePropertyChanged("NormalFlowExVal");
            }
        }

        public int NormalFlowExMin
        {
            get { return _normalFlowExMin; }
            set
            {
                _normalFlowExMin = value;
                this.RaisePropertyChanged("NormalFlowExMin");
            }
        }

        public int NormalFlowExMax
        {
            get { return _normalFlowExMax; }
            set
            {
                _normalFlowExMax = value;
                this.RaisePropertyChanged("NormalFlowExMax");
            }
        }

        public double SupFlotImbVal
        {
            get { return this._supFlotImb.Value; }
            set
            {
                this._supFlotImb.Value = value;
                this.RaisePropertyChanged("SupFlotImbVal");
            }
        }

        public double SupFlotImbMax
        {
            get { return this._supFlotImb.Maximum; }
            set
            {
                this._supFlotImb.Maximum = value;
                this.RaisePropertyChanged("SupFlotImbMax");
            }
        }

        public double SupFlotImbMin
        {
            get { return this._supFlotImb.Minimum; }
            set
            {
                this._supFlotImb.Minimum = value;
                this.RaisePropertyChanged("SupFlotImbMin");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                this.RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// The query is lazy, so isFirst is read as each entry is produced. The first non-null
        /// entry is built before the loop sets isFirst, so it gets LastState, and every later entry
        /// gets PreviousState. Only the low bit of Status becomes the CalibrationResult. A null
        /// storage just clears the list.
        /// </summary>
        public void UpdateLogData(ICalibrationStorage storage)
        {
            _entries.Clear();
            if (storage != null)
            {
                bool isFirst = false;
                var entries = from entry in storage.Entries
                              let entryViewModel = entry
                              let state = isFirst ? CalibrationState.PreviousState : CalibrationState.LastState
                              where entryViewModel != null
                              let calibrationResult = (CalibrationResult)(entryViewModel.Status & 0x1)
                              let exhaustSpeed = entryViewModel.ExhaustSpeed
                              let inletSpeed = entryViewModel.InletSpeed
                              select new CalibrationEntryViewModel(
                                      entryViewModel.TimeStamp,
                                      state,
                                      calibrationResult,
                                      exhaustSpeed,
                                      inletSpeed);

                foreach (var entry in entries)
                {
                    isFirst = true;
                    _entries.Add(entry);
                }
            }

            // Each entry's Flow is set to the current calibration flow, but only once SetDepending
            // has supplied the handler.
            if (Entries != null && _calFlow != null)
            {
                foreach (var entry in Entries)
                {
                    entry.Flow = this._calFlow.Value;
                }
            }
        }

        public event Action<uint, int> RequestWriteData;

        #region Fans status

        public Boolean IsPerforming { get; private set; }

        public CalibrationFansStatusViewModel FansStatus { get; }

        public Int32 ProgressValue { get; private set; }

        #endregion

        #region Commands

        #region CalibrationInitial

        public ICommand InitialCommand { get; }

        public event Action InitStart;

        #endregion

        #region CalibrationWeek

        public ICommand WeeklyCommand { get; }
        
        public event Action WeekStart;

        #endregion

        #region CalibrationExit

        public ICommand ExitCommand { get; }
        public event Action Exit;

        #endregion

        #region CalibrationWriteData

        public ICommand WriteDataCommand { get; }

        #endregion

        #endregion

        #region InterfaceImplementation

        #region ImplementationIRtdbDependent

        /// <summary>
        /// Wires this view model's handlers and forwards the same data manager to FansStatus.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.CurrentBLState,
                           dataManager.SystemID,
                           dataManager.NominalFlowEx, 
                           dataManager.SupplyFlowImbalance,
                           dataManager.CalibrationFlow,
                           dataManager.WeeklyCanEnable);
            this.FansStatus.SetDepending(dataManager);
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            return null;
        }

        #endregion

        #region ImplementationIRefreshFlow

        /// <summary>
        /// Forces the latest database nominal flow into the editable value even when it is
        /// unchanged, and records it as pushed.
        /// </summary>
        public void ChangeExFlow()
        {
            NormalFlowExVal = _nominalFlowExVal;
            _onceNominalFlowExVal = _nominalFlowExVal;
        }

        #endregion

        #endregion

        #region PrivateMethods

        private void AttachHandlers(BusinessLogicStateRtdbDataHandler currentBl, 
                                    SystemIdRtdbDataHandler systemId, 
                                    UIntRtdbDataHandler nominalFlow, 
                                    IntRtdbDataHandler supplyImbalance,
                                    UIntRtdbDataHandler calibFlow,
                                    BoolRtdbDataHandler weeklyCanEnable)
        {
            // Every change goes to CheckBl, which ignores repeats of the last state except to stop
            // a run.
            currentBl.Changed += () => CheckBl(currentBl.Value);
            systemId.Changed += ()=>
                {
                    // Settings are reloaded only when the board system id differs from the cached
                    // one, so repeated events do not overwrite values the user is editing.
                    if (_currentBoardSystem != systemId.BoardSystems)
                    {
                        _currentBoardSystem = systemId.BoardSystems;
                        _systemSettings.CurrentUnit = _currentBoardSystem;
                        // A system with no unit settings keeps the current limits.
                        var unit = _systemSettings.GetUnitSettings(_currentBoardSystem);
                        if (unit == null)
                            return;
                        var range = unit.ConfigarationFlowTable;
                        NormalFlowExMax = range.Max;
                        NormalFlowExMin = range.Min;
                        NormalFlowExVal = range.Val;

                        var svRange = unit.SupplyFlowImbalance;
                        SupFlotImbVal = svRange.Value;
                        SupFlotImbMax = svRange.Maximum;
                        SupFlotImbMin = svRange.Minimum;
                    }
                };
            nominalFlow.Changed += () =>
            {
                _nominalFlowExVal =(int) nominalFlow.Value;
                if (_onceNominalFlowExVal != _nominalFlowExVal)
                {
                    NormalFlowExVal = _nominalFlowExVal;
                    _onceNominalFlowExVal = _nominalFlowExVal;
                }
            };
            // Every imbalance change overwrites the editable value, unlike the nominal flow, which
            // is filtered.
            supplyImbalance.Changed += () => SupFlotImbVal = supplyImbalance.Value;
            this._calFlow = calibFlow;
            weeklyCanEnable.Changed += ()=>
            {
                this._isWeekCanEnable = weeklyCanEnable.Value;
            };
            // On the first call _nominalFlowExVal is still 0, so the editable value starts at 0
            // until the database reports a different number.
            ChangeExFlow();
        }

        /// <summary>
        /// Exit is available only while a run is performing.
        /// </summary>
        private bool CanExit()
        {
            return IsPerforming;
        }

        private bool CanInit()
        {
            return _state == States.Ready;
        }

        /// <summary>
        /// CanExecute is re-evaluated after state changes in CheckBl through
        /// InvalidateRequerySuggested.
        /// </summary>
        private bool CanWeek()
        {
            return _state == States.Ready && this._isWeekCanEnable;
        }

        /// <summary>
        /// Leaving Servoflow stops any run. Entering Servoflow moves a requested run to Run. If the
        /// run began while Ready with no command, a timer of the initial length is started first.
        /// In both cases FansStatus is marked as calibrating. A repeated non-Servoflow state while
        /// in Run also stops the run.
        /// </summary>
        private void CheckBl(BoardBusinessLogicStates bbls)
        {
            if (_lastBlState != bbls)
            {
                if (bbls != BoardBusinessLogicStates.Servoflow)
                {
                    StopCalibration();
                }
                else
                {
                    if (_state == States.WaitServoflowState)
                    {
                        _state = States.Run;
                    }
                    else if (_state == States.Ready)
                    {
                        TimerPush(InitTimePeriodSecond);
                        _state = States.Run;
                    }

                    FansStatus.ChangeCalibrationStatus(true);
                }
                _lastBlState = bbls;
                // The commands' CanExecute depends on _state, which changed outside a command, so
                // WPF is asked to requery.
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                if (_state == States.Run && bbls != BoardBusinessLogicStates.Servoflow)
                {
                    StopCalibration();
                }
            }
        }

        /// <summary>
        /// Releases busy unconditionally and clears the flag, so a later StopCalibration or timer
        /// end will not release it again.
        /// </summary>
        private void DoExit()
        {
            OnExit();
            InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
            testservoflowstarted = false;
        }

        /// <summary>
        /// Starts the timer before raising InitStart, then waits for the board to report Servoflow;
        /// the SetBusy call here repeats the one in TimerPush.
        /// </summary>
        private void DoInit()
        {
            TimerPush(InitTimePeriodSecond);
            OnInitStart();
            this._state = States.WaitServoflowState;
            InstanceManager.Container.Resolve<IPoliceman>()
                .SetBusy(false, new[] { CitizenId.TabMain, CitizenId.TabCalibration, CitizenId.TabDataBase });
            testservoflowstarted = true;
        }

        private void DoWeek()
        {
            TimerPush(WeekTimePeriodSecond);
            OnWeekStart();
            this._state = States.WaitServoflowState;
            InstanceManager.Container.Resolve<IPoliceman>()
                .SetBusy(false, new[] { CitizenId.TabMain, CitizenId.TabCalibration, CitizenId.TabDataBase });
            testservoflowstarted = true;
        }

        private void DoWrite()
        {
            // The int cast truncates the supply imbalance toward zero, so -3.7 is sent as -3.
            OnRequestWriteData((uint)_normalFlowExVal, (int)_supFlotImb.Value);
        }

        private void OnExit()
        {
            Action handler = this.Exit;
            handler?.Invoke();
        }

        private void OnInitStart()
        {
            var handler = InitStart;
            handler?.Invoke();
            // Set after the listeners run, each time an initial calibration is started.
            Settings.Default.CalibrationIsDone = true;
        }

        private void OnRequestWriteData(uint norFlowEx, int supFlowImb)
        {
            var handler = RequestWriteData;
            handler?.Invoke(norFlowEx, supFlowImb);
        }

        private void OnWeekStart()
        {
            var handler = WeekStart;
            handler?.Invoke();
        }

        /// <summary>
        /// Returns to Ready with zero progress and tells FansStatus that calibration ended; busy is
        /// released only if this run requested it.
        /// </summary>
        private void StopCalibration()
        {
            if (testservoflowstarted)
            {
                InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
                testservoflowstarted = false;
            }
            this._state = States.Ready;
            this.ProgressValue = 0;
            this._timer.Stop();
            this.IsPerforming = false;
            FansStatus.ChangeCalibrationStatus(false);
            RaisePropertyChanged("IsPerforming");
            RaisePropertyChanged("ProgressValue");
        }

        /// <summary>
        /// Resets progress, starts counting toward periodValue seconds and marks the run as
        /// performing.
        /// </summary>
        private void TimerPush(Int32 periodValue)
        {
            ProgressValue = 0;
            _timerCounter = 0;
            _timerFinishValue = periodValue;
            _timer.Start();
            IsPerforming = true;
            testservoflowstarted = true;
            InstanceManager.Container.Resolve<IPoliceman>()
                .SetBusy(false, new[] { CitizenId.TabMain, CitizenId.TabCalibration, CitizenId.TabDataBase });
            RaisePropertyChanged("IsPerforming");
            RaisePropertyChanged("ProgressValue");
        }

        /// <summary>
        /// Progress is 100 ÷ period × counter, rounded; for a 720 s run a counter of 360 shows 50.
        /// Once the counter exceeds the period, the run ends as in StopCalibration, except that
        /// FansStatus is not told.
        /// </summary>
        private void TimerTick(Object sender, EventArgs e)
        {
            _timerCounter += TimerIntervalSecond;
            if (_timerCounter > _timerFinishValue)
            {
                this.ProgressValue = 0;
                this._timer.Stop();
                this._state = States.Ready;

                this.IsPerforming = false;
                if (testservoflowstarted)
                {
                    InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
                    testservoflowstarted = false;
                }
                RaisePropertyChanged("IsPerforming");
            }
            else
            {
                ProgressValue = Convert.ToInt32(Math.Round(100 / _timerFinishValue * _timerCounter));
            }
            this.RaisePropertyChanged("ProgressValue");
        }

        #endregion
    }
}
