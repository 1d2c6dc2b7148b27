/*
 * Drives a calibration tab: commands start an initial (20-minute) or weekly (12-minute) run, a
 * two-second DispatcherTimer turns elapsed time into a 0–100 progress value, and board state
 * reports move a small state machine between Ready, waiting for Servoflow, and Run. SetDepending
 * must be called to wire the data-manager handlers, which copy the board's nominal flow, supply
 * imbalance and weekly-enable flag into bindable properties and load flow limits when the board
 * system changes. UpdateLogData rebuilds the entry list from a calibration log, and the write
 * command raises RequestWriteData with the current flow and imbalance.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb;
    using GalaSoft.MvvmLight.Command;
    using Valbetra.Dornezo.Rtdb.Logs;
    using Models;
    using Microsoft.Practices.Unity;

    #endregion Using Directives

    internal sealed class CalibrationViewModel : LogManagerViewModel, ICalibrationViewModel
    {
        /// <summary>
        /// Tick period in seconds; TimerTick adds this to the elapsed counter on every tick.
        /// </summary>
        private const int TimerIntervalSecond = 2;
        /// <summary>
        /// Initial run length of 1200 seconds, so progress grows by 2/1200 per tick.
        /// </summary>
        private const int InitTimePeriodSecond = 20 * 60;
        /// <summary>
        /// Weekly run length of 720 seconds.
        /// </summary>
        private const int WeekTimePeriodSecond = 12 * 60;

        private readonly ISystemSettings systemSettings;
        private readonly System.Collections.ObjectModel.ObservableCollection<CalibrationEntryViewModel> entries;
        /// <summary>
        /// Holds the imbalance value and its limits; the SupFlotImb properties read and write
        /// through to it, and DoWrite reads its Value.
        /// </summary>
        private readonly RangeSettingViewModel supFlotImb = new RangeSettingViewModel();
        private readonly ICommand initCmd;
        private readonly DispatcherTimer timer;
        private readonly ICommand weekCmd;
        private readonly ICommand exitCmd;
        private readonly ICommand wrtCmd;
        private readonly CalibrationFansStatusViewModel fansStatus;

        private bool isVisible;

        public CalibrationViewModel()
            : base(CitizenId.TabCalibration)
        {
            this.systemSettings = Core.InstanceManager.Container.Resolve<ISystemSettings>();

            this.entries = new System.Collections.ObjectModel.ObservableCollection<CalibrationEntryViewModel>();

            this.initCmd = new RelayCommand(this.DoInit, this.CanInit);
            this.weekCmd = new RelayCommand(this.DoWeek, this.CanWeek);
            this.exitCmd = new RelayCommand(this.DoExit, this.CanExit);
            this.wrtCmd = new RelayCommand(this.DoWrite);
            this.fansStatus = new CalibrationFansStatusViewModel();

            this.isWeekCanEnadle = false;
            this.state = States.Ready;
            // AmountStates is the starting point, so the first board state report that differs
            // from it counts as a change in CheckBl.
            this.lastBlState = Dornezo.Configurator.Models.BoardBusinessLogicStates.AmountStates;
            this.ProgressValue = 0;
            this.timerCounter = InitTimePeriodSecond;
            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 0, TimerIntervalSecond);
            this.timer.IsEnabled = true;
            this.timer.Tick += this.TimerTick;

            // Setting IsEnabled started the timer, and this direct tick stops it again: the
            // counter becomes 1202, which exceeds the still-zero finish value, so the view model
            // starts in Ready with zero progress and IsPerforming false.
            this.TimerTick(null, null);
        }

        public IEnumerable<CalibrationEntryViewModel> Entries => this.entries;

        public int NormalFlowExVal
        {
            get { return normalFlowExVal; }
            set
            {
                normalFlowExVal = value;
                RaisePropertyChanged("NormalFlowExVal");
            }
        }
        public int NormalFlowExMin
        {
            get { return normalFlowExMin; }
            set
            {
                normalFlowExMin = value;
                RaisePropertyChanged("NormalFlowExMin");
            }
        }
        public int NormalFlowExMax
        {
            get { return normalFlowExMax; }
            set
            {
                normalFlowExMax = value;
                RaisePropertyChanged("NormalFlowExMax");
            }
        }
        public double SupFlotImbVal
        {
            get { return supFlotImb.Value; }
            set
            {
                supFlotImb.Value = value;
                RaisePropertyChanged("SupFlotImbVal");
            }
        }
        public double SupFlotImbMax
        {
            get { return supFlotImb.Maximum; }
            set
            {
                supFlotImb.Maximum = value;
                RaisePropertyChanged("SupFlotImbMax");
            }
        }
        public double SupFlotImbMin
        {
            get { return supFlotImb.Minimum; }
            set
            {
                supFlotImb.Minimum = value;
                RaisePropertyChanged("SupFlotImbMin");
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
        /// <summary>
        /// Rebuilds the list from scratch on each call; a null storage leaves it empty.
        /// </summary>
        public void UpdateLogData(ICalibrationStorage storage)
        {
            this.entries.Clear();
            if (storage != null)
            {
                bool firstEntry = false;
                foreach (CalibrationLogEntry entry in storage.Entries)
                {
                    if (entry != null)
                    {
                        // The flag is set after the first entry, so the first non-null log entry
                        // is marked Initial and every later one Ok.
                        CalibrationState type = firstEntry
                                                    ? CalibrationState.Ok
                                                    : CalibrationState.Initial;
                        firstEntry = true;
                        // Only bit 0 of Status decides the result, e.g. a Status of 3 maps to the
                        // CalibrationResult with value 1.
                        CalibrationResult subType = (CalibrationResult) (entry.Status & 1);
                        int exh = entry.ExhaustSpeed;
                        int sup = entry.InletSpeed;

                        this.entries.Add(
                            new CalibrationEntryViewModel(entry.TimeStamp, type, subType, exh, sup));
                    }
                }
            }
            // calFlow is set only by AttachHandlers, so before SetDepending the entries keep their
            // default Flow; afterwards all of them get the same current calibration flow.
            if (this.Entries != null && calFlow != null)
            {
                foreach (CalibrationEntryViewModel calibrationEntryViewModel in this.Entries)
                {
                    calibrationEntryViewModel.Flow = calFlow.Value;
                }
            }
        }
        public event Action<uint, int> RequestWriteData;

        public event Action InitStart;

        public event Action WeekStart;

        public event Action Exit;

        public bool IsPerforming { get; private set; }

        public CalibrationFansStatusViewModel FansStatus => fansStatus;
        public int ProgressValue { get; private set; }

        public ICommand InitialCommand => this.initCmd;

        public ICommand WeeklyCommand => this.weekCmd;

        public ICommand ExitCommand => this.exitCmd;

        public ICommand WriteDataCommand => this.wrtCmd;

        /// <summary>
        /// Until this runs no board values reach this view model and calFlow stays null.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.CurrentBLState,
                           dataManager.SystemID,
                           dataManager.NominalFlowEx,
                           dataManager.SupplyFlowImbalance,
                           dataManager.CalibrationFlow,
                           dataManager.WeeklyCanEnable);
            fansStatus.SetDepending(dataManager);
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            return null;
        }

        private void DoWrite()
        {
            // The int cast truncates the imbalance toward zero, e.g. 2.7 becomes 2; the flow is
            // whatever the user last edited or the board last pushed.
            this.OnRequestWriteData((uint)normalFlowExVal, (Int32)supFlotImb.Value);
        }

        /// <summary>
        /// Weekly runs need both the idle state and the board's weekly-enable flag.
        /// </summary>
        private bool CanWeek()
        {
            return this.state == States.Ready && isWeekCanEnadle;
        }

        private bool CanInit()
        {
            return (this.state == States.Ready);
        }

        /// <summary>
        /// Exit is offered only while a timed run is in progress.
        /// </summary>
        private bool CanExit()
        {
            return this.IsPerforming;
        }

        private void DoExit()
        {
            this.OnExit();
        }

        /// <summary>
        /// Starts the progress timer before raising InitStart, then waits for the board to report
        /// Servoflow; CheckBl turns that into Run, or cancels on any other state report.
        /// </summary>
        private void DoInit()
        {
            TimerPush(InitTimePeriodSecond);
            this.OnInitStart();
            this.state = States.WaitServoflowState;
        }

        /// <summary>
        /// Same sequence as DoInit, with the 720-second period and the WeekStart event.
        /// </summary>
        private void DoWeek()
        {
            TimerPush(WeekTimePeriodSecond);
            this.OnWeekStart();
            this.state = States.WaitServoflowState;
        }

        private void AttachHandlers(BusinessLogicStateRtdbDataHandler currentBl,
                                    SystemIdRtdbDataHandler systemId,
                                    UIntRtdbDataHandler nominalFlow,
                                    IntRtdbDataHandler supplyImbalance,
                                    UIntRtdbDataHandler calibFlow,
                                    BoolRtdbDataHandler weeklyCanEnable)
        {
            // Every report goes through CheckBl, which compares it with the last state seen.
            currentBl.Changed += () => CheckBl(currentBl.Value);
            systemId.Changed += () =>
                                    {
                                        // Only a different board system reloads the limits, so
                                        // repeated reports of the same system do not reset the
                                        // flow and imbalance fields.
                                        if(currentBoardSystem!=systemId.BoardSystems)
                                        {
                                            currentBoardSystem = systemId.BoardSystems;
                                            systemSettings.CurrentUnit = currentBoardSystem;

                                            // A system with no unit settings keeps the current limits.
                                            var unit = systemSettings.GetUnitSettings(currentBoardSystem);
                                            if (unit == null)
                                                return;
                                           // The unit's flow table row supplies the limits and the
                                           // default for the exhaust flow field.
                                           Row eaRow =  unit.ConfigarationFlowTable;
                                           NormalFlowExMax = eaRow.Max;
                                           NormalFlowExMin = eaRow.Min;
                                           NormalFlowExVal = eaRow.Val;
                                            RangeSettingViewModel imbalanceRsvm = unit.SupplyFlowImbalance;
                                            SupFlotImbVal = imbalanceRsvm.Value;
                                            SupFlotImbMax = imbalanceRsvm.Maximum;
                                            SupFlotImbMin = imbalanceRsvm.Minimum;   
                                        }
                                    };
            nominalFlow.Changed += () =>
                                       {
                                           // The raw board value is kept apart from the edited
                                           // NormalFlowExVal and pushed only when it differs from
                                           // the last value pushed: board 300, user edits to 350,
                                           // board resends 300, field stays 350; board then sends
                                           // 320, field becomes 320.
                                           nominalFlowExVal = (int)nominalFlow.Value;
                                           if (onceNominalFlowExVal != nominalFlowExVal)
                                           {
                                               NormalFlowExVal = nominalFlowExVal;
                                               onceNominalFlowExVal = nominalFlowExVal;
                                           }
                                       };
            // Unlike the nominal flow, every imbalance report overwrites the bound value.
            supplyImbalance.Changed += () => SupFlotImbVal = supplyImbalance.Value;

            // Stored for UpdateLogData, which reads its current value instead of subscribing.
            calFlow = calibFlow;
            weeklyCanEnable.Changed += () => isWeekCanEnadle = weeklyCanEnable.Value;
            // Pushes the nominal flow known at this point into the bound property.
            ChangeExFlow();
        }

        /// <summary>
        /// Resets the edited flow to the last board nominal and records it as pushed, so the next
        /// identical board report is ignored.
        /// </summary>
        public void ChangeExFlow()
        {
            NormalFlowExVal = nominalFlowExVal;
            onceNominalFlowExVal = nominalFlowExVal;
        }
        private void OnWeekStart()
        {
            Action handler = this.WeekStart;
            if (handler != null)
            {
                handler();
            }
        }

        private void OnRequestWriteData(uint norFlowEx, Int32 supFlowImb)
        {
            Action<uint, Int32> handler = this.RequestWriteData;
            if (handler != null)
            {
                handler(norFlowEx, supFlowImb);
            }
        }

        private void OnInitStart()
        {
            Action handler = this.InitStart;
            if (handler != null)
            {
                handler();
            }

            // The application setting is marked as soon as an initial run is requested, before the
            // board confirms Servoflow.
            Dornezo.Configurator.Properties.Settings.Default.CalibrationIsDone = true;
        }

        private void OnExit()
        {
            Action handler = this.Exit;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Leaving Servoflow cancels the run; entering it confirms a requested run or starts a
        /// timed one.
        /// </summary>
        private void CheckBl(Dornezo.Configurator.Models.BoardBusinessLogicStates bbls)
        {
            if (this.lastBlState != bbls)
            {
                if (bbls != Dornezo.Configurator.Models.BoardBusinessLogicStates.Servoflow)
                {
                    this.StopCalibration();
                }
                else
                {
                    // After DoInit or DoWeek the timer is already running, so only the state moves
                    // on.
                    if (this.state == States.WaitServoflowState)
                    {
                        this.state = States.Run;
                    }
                    else if (this.state == States.Ready)
                    {
                        // The board entered Servoflow without a command from this tab, so a run
                        // with the initial 1200-second period is timed.
                        TimerPush(InitTimePeriodSecond);
                        this.state = States.Run;
                    }

                    fansStatus.ChangeCalibrationStatus(true);
                }

                this.lastBlState = bbls;
                // Re-evaluates CanInit, CanWeek and CanExit now that state or IsPerforming may
                // have changed.
                CommandManager.InvalidateRequerySuggested();
            }
            else if (this.state != States.Ready && bbls != Dornezo.Configurator.Models.BoardBusinessLogicStates.Servoflow)
            {
                // A repeated non-Servoflow report also cancels a waiting or running calibration,
                // e.g. the board resending its previous state right after DoInit returns the tab
                // to Ready.
                this.StopCalibration();
            }
        }

        /// <summary>
        /// Returns to Ready and clears the progress. IsPerforming and ProgressValue are announced here.
        /// </summary>
        private void StopCalibration()
        {
            this.state = States.Ready;
            this.ProgressValue = 0;
            this.timer.Stop();
            this.IsPerforming = false;
            fansStatus.ChangeCalibrationStatus(false);
            RaisePropertyChanged("IsPerforming");
            RaisePropertyChanged("ProgressValue");
        }

        /// <summary>
        /// Restarts the count from zero; the first progress update comes one interval, 2 seconds,
        /// later.
        /// </summary>
        private void TimerPush(int periodValue)
        {
            this.ProgressValue = 0;
            this.timerCounter = 0;
            this.timerFinishValue = periodValue;
            this.timer.Start();
            this.IsPerforming = true;
            RaisePropertyChanged("IsPerforming");
            RaisePropertyChanged("ProgressValue");
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.timerCounter += TimerIntervalSecond;
            // Strictly greater, so the last step still shows 100: for 720 seconds, counter 720
            // gives 100 and the tick at 722 ends the run.
            if (this.timerCounter > timerFinishValue)
            {
                this.ProgressValue = 0;
                this.timer.Stop();
                // Expiry leaves lastBlState unchanged, so CheckBl reacts again only when the board
                // reports a different state.
                this.state = States.Ready;
                this.IsPerforming = false;
                RaisePropertyChanged("IsPerforming");
            }
            else
            {
                // Percentage of the period, e.g. counter 600 of 1200 gives 50.
                this.ProgressValue = Convert.ToInt32(Math.Round(100.0 / timerFinishValue * this.timerCounter));
            }

            RaisePropertyChanged("ProgressValue");
        }

        /// <summary>
        /// Ready is idle, WaitServoflowState means a run was requested but the board is not yet in
        /// Servoflow, and Run means the board is in Servoflow.
        /// </summary>
        private enum States
        {
            Ready = 0,

            WaitServoflowState = 1,

            Run = 2
        }

        #region Fields

        private int normalFlowExVal;
        private int normalFlowExMax;
        private int normalFlowExMin;
        private int nominalFlowExVal;
        /// <summary>
        /// Last board nominal flow copied into NormalFlowExVal; used to skip identical reports.
        /// </summary>
        private int onceNominalFlowExVal;
        private States state;
        /// <summary>
        /// Elapsed seconds of the current run; timerFinishValue holds its total length.
        /// </summary>
        private double timerCounter;
        private double timerFinishValue;
        private bool isWeekCanEnadle;
        private int currentBoardSystem;
        private Dornezo.Configurator.Models.BoardBusinessLogicStates lastBlState;
        private UIntRtdbDataHandler calFlow;

        #endregion Fields
    }
}
