/*
 * Runs a step-by-step manual calibration panel. The constructor captions every step indicator, and
 * the DataContext handler hooks the view model's Stepped and InitHadler events, binds the exhaust
 * and supply air-flow controls and draws the current step. SetStepView clears every indicator,
 * then marks earlier steps done and the given step current, and sets the button caption, the
 * border and the highlighted air-flow part. The CountDown step starts a one-second timer that
 * counts 15 down with Next disabled; at zero TimerTick asks the view model for the ConMenEx step
 * and turns speed control back on. InitHadler copies the speed limits into both air-flow controls
 * and picks captions by whether pressure drop is shown.
 */
using System;
using System.Windows;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.View.Controls {
    /// <summary>
    ///     Interaction logic for ManualCalibrationControl.xaml
    /// </summary>
    public partial class ManualCalibrationControl {
        /// <summary>
        /// Ticks once a second while the CountDown step runs; SetStepView starts it and TimerTick
        /// stops it when CountDown reaches zero.
        /// </summary>
        readonly System.Windows.Forms.Timer timer;
        /// <summary>
        /// Seconds left in the countdown, reset to 15 each time the CountDown step is drawn and
        /// decremented before each tick's message.
        /// </summary>
        int CountDown = 15;
        public ManualCalibrationControl() {
            InitializeComponent();
            // Until a view model arrives, Enter shows as done and ConManEx as current; the first
            // SetStepView call clears both flags.
            SivEnter.ViewModel.Message = ResourcesUniq.ManualCalib_Step_EnterInstallerCaption;
            SivEnter.ViewModel.IsDone = true;
            SivAb.ViewModel.Message = Properties.Resources.ManualCalib_Step_AB;
            SivCountDown.ViewModel.Message = Properties.Resources.ManualCalib_Step_MaxRPM;
            SivConManEx.ViewModel.Message = ResourcesUniq.ManualCalib_Step_ConnectManometerCaption;
            SivConManEx.ViewModel.IsCurrent = true;
            SivEnDesEx.ViewModel.Message = ResourcesUniq.ManualCalib_Step_EnterExhaustFlowCaption;
            SivAdjEx.ViewModel.Message = ResourcesUniq.ManualCalib_Step_AdjustExhaustFanSpeedCaption;
            SivConManSp.ViewModel.Message = ResourcesUniq.ManualCalib_Step_ConnectManometerCaption2;
            SivEnDesSp.ViewModel.Message = ResourcesUniq.ManualCalib_Step_EnterSupplyFlowCaption;
            SivAdjSp.ViewModel.Message = ResourcesUniq.ManualCalib_Step_AdjustSupplyFanSpeedCaption;
            SivExit.ViewModel.Message = ResourcesUniq.ManualCalib_Step_ExitInstallerCaption;
            // Nothing is wired to a view model here, so the control only follows calibration steps
            // once a matching DataContext is assigned.
            DataContextChanged += ManualCalibrationControlDataContextChanged;
            // Interval is in milliseconds, so 1000 gives one countdown step per second.
            timer = new System.Windows.Forms.Timer {Interval = 1000};
            timer.Tick += TimerTick;
           
        }
        /// <summary>
        /// Cast again on every access, so it always reflects the current DataContext and is null
        /// when that is not an IManualCalibrationViewModel.
        /// </summary>
        IManualCalibrationViewModel ViewModel {
            get { return DataContext as IManualCalibrationViewModel; }
        }
        /// <summary>
        /// The old view model's handlers are removed. A new DataContext that is not an
        /// IManualCalibrationViewModel, such as null, gets none.
        /// </summary>
        void ManualCalibrationControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // The old handlers are detached first so that a replaced view model can no longer
            // redraw this control or push speed values into it.
            var oldViewModel = e.OldValue as IManualCalibrationViewModel;
            if (oldViewModel != null) {
                oldViewModel.Stepped -= Stepped;
                oldViewModel.InitHadler -= ViewModelInitHadler;
            }
            if (ViewModel == null)
                return;
            ViewModel.Stepped += Stepped;
            AfcExhaust.ViewModel = ViewModel.ExAirFlowVm;
            AfcSupply.ViewModel = ViewModel.SupAirFlowVm;
            ViewModel.InitHadler += ViewModelInitHadler;
            // Drawing Enter before the real step gives NextButton a caption and border, because
            // several steps set no caption of their own. For example, if Step is AdjEx the button
            // keeps the Enter caption from this call.
            SetStepView(ManualCalibSteps.Enter);
            Stepped();
        }

        /// <summary>
        /// Every flag and highlight is cleared first, so each call draws a step from scratch
        /// whatever was shown before. Only Enter, AB, Exit and Repeat set the button caption, and
        /// only CountDown and ConMenEx change IsEnabled; the other steps keep whatever the previous
        /// step left on the button.
        /// </summary>
        void SetStepView(ManualCalibSteps step) {
            SivEnter.ViewModel.IsCurrent = false;
            SivAb.ViewModel.IsCurrent = false;
            SivCountDown.ViewModel.IsCurrent = false;
            SivConManEx.ViewModel.IsCurrent = false;
            SivEnDesEx.ViewModel.IsCurrent = false;
            SivAdjEx.ViewModel.IsCurrent = false;
            SivConManSp.ViewModel.IsCurrent = false;
            SivEnDesSp.ViewModel.IsCurrent = false;
            SivAdjSp.ViewModel.IsCurrent = false;
            SivExit.ViewModel.IsCurrent = false;

            SivEnter.ViewModel.IsDone = false;
            SivAb.ViewModel.IsDone = false;
            SivCountDown.ViewModel.IsDone = false;
            SivConManEx.ViewModel.IsDone = false;
            SivEnDesEx.ViewModel.IsDone = false;
            SivAdjEx.ViewModel.IsDone = false;
            SivConManSp.ViewModel.IsDone = false;
            SivEnDesSp.ViewModel.IsDone = false;
            SivAdjSp.ViewModel.IsDone = false;
            SivExit.ViewModel.IsDone = false;

            // Each air-flow step then selects Image, Pair and Speed in turn: on the exhaust
            // control for the Ex steps and on the supply control for the Sp steps.
            AfcExhaust.ViewModel.SetSelected(AirFlowSelection.None);
            AfcSupply.ViewModel.SetSelected(AirFlowSelection.None);
            // Zero is the default border; Enter uses thickness 1 and Exit thickness 5, both with a
            // margin of -5 that lets the border reach 5 units past its layout slot.
            BrdButton.BorderThickness = new Thickness(0);
            BrdButton.Margin = new Thickness(0);

            switch (step) {
                case ManualCalibSteps.Enter: {
                    SivEnter.ViewModel.IsCurrent = true;
                    NextButton.Content = new System.Windows.Controls.TextBlock { Text = Properties.Resources.ManualCalib_EnterButtonCaption };
                    BrdButton.BorderThickness = new Thickness(1);
                    BrdButton.Margin = new Thickness(-5);
                    break;
                }
                case ManualCalibSteps.AB: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsCurrent = true;
                    NextButton.Content = new System.Windows.Controls.TextBlock { Text = Properties.Resources.ManualCalib_NextButtonCaption };
                    break;
                }

                case ManualCalibSteps.CountDown: {
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsCurrent = true;
                    // Formatted with 15 so the first text matches the reset counter before any
                    // tick arrives.
                    SivCountDown.ViewModel.Message = String.Format(Properties.Resources.ManualCalib_Step_MaxRPM_Timer,15);
                    CountDown = 15;
                    timer.Start();
                    // Next and speed editing stay off during the countdown; TimerTick turns speed
                    // back on at zero, and Next is enabled again when the ConMenEx step is drawn.
                    NextButton.IsEnabled = false;
                    ViewModel.SetSpeedEnabled(false);
                    break;
                }
                // The first air-flow step: every step up to CountDown is done, and the exhaust
                // control highlights its image.
                case ManualCalibSteps.ConMenEx: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsCurrent = true;
                    AfcExhaust.ViewModel.SetSelected(AirFlowSelection.Image);
                    NextButton.IsEnabled = true;
                    break;
                }
                case ManualCalibSteps.EntDesEx: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsCurrent = true;
                    AfcExhaust.ViewModel.SetSelected(AirFlowSelection.Pair);
                    break;
                }
                case ManualCalibSteps.AdjEx: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsCurrent = true;
                    AfcExhaust.ViewModel.SetSelected(AirFlowSelection.Speed);
                    break;
                }
                // The supply side repeats the exhaust sequence, with all three exhaust steps now
                // shown as done.
                case ManualCalibSteps.ConMenSp: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsDone = true;
                    SivConManSp.ViewModel.IsCurrent = true;
                    AfcSupply.ViewModel.SetSelected(AirFlowSelection.Image);

                    break;
                }
                case ManualCalibSteps.EntDesSp: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsDone = true;
                    SivConManSp.ViewModel.IsDone = true;
                    SivEnDesSp.ViewModel.IsCurrent = true;
                    AfcSupply.ViewModel.SetSelected(AirFlowSelection.Pair);
                    break;
                }
                case ManualCalibSteps.AnjSp: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsDone = true;
                    SivConManSp.ViewModel.IsDone = true;
                    SivEnDesSp.ViewModel.IsDone = true;
                    SivAdjSp.ViewModel.IsCurrent = true;
                    AfcSupply.ViewModel.SetSelected(AirFlowSelection.Speed);
                    break;
                }
                // Every step before Exit is done, and the button gets the exit caption with the
                // thickest border.
                case ManualCalibSteps.Exit: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsDone = true;
                    SivConManSp.ViewModel.IsDone = true;
                    SivEnDesSp.ViewModel.IsDone = true;
                    SivAdjSp.ViewModel.IsDone = true;
                    SivExit.ViewModel.IsCurrent = true;
                    NextButton.Content = new System.Windows.Controls.TextBlock { Text = Properties.Resources.ManualCalib_ExitButtonCaption };
                    BrdButton.BorderThickness = new Thickness(5);
                    BrdButton.Margin = new Thickness(-5);
                    break;
                }
                // All ten indicators are done and none is current, so only the repeat caption on
                // the button marks this state.
                case ManualCalibSteps.Repeat: {
                    SivEnter.ViewModel.IsDone = true;
                    SivAb.ViewModel.IsDone = true;
                    SivCountDown.ViewModel.IsDone = true;
                    SivConManEx.ViewModel.IsDone = true;
                    SivEnDesEx.ViewModel.IsDone = true;
                    SivAdjEx.ViewModel.IsDone = true;
                    SivConManSp.ViewModel.IsDone = true;
                    SivEnDesSp.ViewModel.IsDone = true;
                    SivAdjSp.ViewModel.IsDone = true;
                    SivExit.ViewModel.IsDone = true;
                    NextButton.Content = new System.Windows.Controls.TextBlock { Text = Properties.Resources.ManualCalib_RepeatButtonCaption };
                    break;
                }
                // Any step value without a case above throws instead of leaving every indicator
                // cleared.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Handler for the view model's Stepped event; it redraws from ViewModel.Step, so the view
        /// model alone decides which step is shown.
        /// </summary>
        void Stepped() {
            SetStepView(ViewModel.Step);
        }
        void TimerTick(object sender, EventArgs e) {
            // Pre-decrement: the first tick shows 14 and the fifteenth tick reaches 0, which ends
            // the countdown about 15 seconds after it started.
            SivCountDown.ViewModel.Message = String.Format(Properties.Resources.ManualCalib_Step_MaxRPM_Timer, --CountDown);
            if (CountDown == 0) {
                SivCountDown.ViewModel.Message = Properties.Resources.ManualCalib_Step_MaxRPM;
                // At zero the timer text goes back to the plain caption, the view model moves to
                // ConMenEx, speed editing is turned back on and the timer stops, so later ticks
                // cannot drive the counter negative.
                ViewModel.SetStepConMenEx();
                ViewModel.SetSpeedEnabled(true);
                timer.Stop();
            }
        }
        /// <summary>
        /// Handler for the view model's InitHadler event: both fans share one speed range but each
        /// gets its own starting speed.
        /// </summary>
        void ViewModelInitHadler(double speedMax, double speedMin, double exSpeed, double supSpeed) {
            AfcExhaust.ViewModel.Speed = exSpeed;
            AfcExhaust.ViewModel.SpeedMax = speedMax;
            AfcExhaust.ViewModel.SpeedMin = speedMin;


            AfcSupply.ViewModel.Speed = supSpeed;
            AfcSupply.ViewModel.SpeedMax = speedMax;
            AfcSupply.ViewModel.SpeedMin = speedMin;

            // The exhaust control's ShowPresureDrop alone chooses the captions for both the
            // exhaust and supply steps: manometer wording when it is true, airflow measuring
            // wording when it is false.
            if (ViewModel.ExAirFlowVm.ShowPresureDrop) {
                SivConManEx.ViewModel.Message = ResourcesUniq.ManualCalib_Step_ConnectManometerCaption;
                SivAdjEx.ViewModel.Message= ResourcesUniq.ManualCalib_Step_AdjustExhaustFanSpeedCaption;
                SivConManSp.ViewModel.Message= ResourcesUniq.ManualCalib_Step_ConnectManometerCaption2;
                SivAdjSp.ViewModel.Message= ResourcesUniq.ManualCalib_Step_AdjustSupplyFanSpeedCaption;
            } else {
                SivConManEx.ViewModel.Message= Properties.Resources.ManualCalib_Step_MeasureTheAirFlow;
                SivAdjEx.ViewModel.Message = Properties.Resources.ManualCalib_Step_AdjustExhaustFanSpeed;
                SivConManSp.ViewModel.Message= Properties.Resources.ManualCalib_Step_MeasureTheAirFlow2;
                SivAdjSp.ViewModel.Message= Properties.Resources.ManualCalib_Step_AdjustSupplyFanSpeed;
            }
            
            
        }

    }

}
