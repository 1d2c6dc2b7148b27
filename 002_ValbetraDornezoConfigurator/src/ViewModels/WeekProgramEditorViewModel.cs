/*
 * Backs a grid editor for an hourly week program, with one ProgramHourEditViewModel cell per day
 * and hour. SetSpeedCommand writes a chosen state into the selected cells, and
 * SetCurrentRawProgramFromBoard pushes a whole DayProgramCollection into the cells and
 * ResultProgram. Both scan the cells from Monday to Sunday, looking for runs of FanStep4 or None
 * hours; they set Is44Hours and Is04Hours and show warnings. The bShow fields stop a warning from
 * repeating until its condition clears. Sensor flags from SetDepending gate Demand states, and the
 * housing kind decides whether None is allowed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class WeekProgramEditorViewModel : ViewModelLocal
    {
        private static readonly Hours[] HoursValues = (Hours[])Enum.GetValues(typeof(Hours));
        private static readonly DayOfWeek[] DayOfWeeksValues = new[]
        {
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday,
            DayOfWeek.Sunday
        };
        /// <summary>
        /// Cells are laid out day by day. With N hour values, Monday fills indexes 0 to N-1,
        /// Tuesday's first hour sits at N and Sunday's last at 7N-1. Scans follow this order, so a
        /// run can carry over from one day's last hour into the next day's first.
        /// </summary>
        private readonly ProgramHourEditViewModel[] hours;
        /// <summary>
        /// OnSetSpeed sets this to true once any Demand state appears in the edited program;
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool bDemand = false;
        /// <summary>
        /// bShow04Hours and bShow44Hours record that the None and FanStep4 warnings have already
        /// appeared. Each scan clears them when it finds the matching condition gone, so the
        /// warning can appear again.
        /// </summary>
        public bool bShow04Hours = false;
        public bool bShow44Hours = false;
        private bool bShowDemand = false;
        public WeekProgramEditorViewModel()
        {
            // Starts as NonSocial, so None is refused by CanSetSpeed and reported as FanStep1 by
            // GetWeek11Program until UpdateBySocial changes the kind.
            housingKind = HousingKind.NonSocial;

            hours = new ProgramHourEditViewModel[HoursValues.Length*DayOfWeeksValues.Length];
            var counter = 0;
            foreach (var day in DayOfWeeksValues)
            {
                foreach (var hour in HoursValues)
                {
                    hours[counter] = new ProgramHourEditViewModel(day, 
                        hour, 
                        WeekProgramHourState.None);
                    counter++;
                }
            }

            // Holds seven empty days until SetCurrentRawProgramFromBoard first fills it.
            ResultProgram = new WeekProgram11ViewModel(WeekProgramNumbers.P11, "");
            
            SetSpeedCommand = new RelayCommand<WeekProgramHourState>(OnSetSpeed, CanSetSpeed);
        }

        
        /// <summary>
        /// CO2Enabled, RHEnabled and VOCEnabled are updated by the handlers attached in
        /// SetDepending. While all three are false, OnSetSpeed refuses or warns about Demand
        /// states.
        /// </summary>
        private bool cO2Enabled;
        public bool CO2Enabled
        {
            get => cO2Enabled;

            set
            {
                cO2Enabled = value;
                RaisePropertyChanged("CO2Enabled");
            }
        }
        
        public bool Is04Hours { get; private set; }
        public bool Is44Hours { get; private set; }

        private bool rHEnabled;
        public bool RHEnabled
        {
            get => rHEnabled;

            set
            {
                rHEnabled = value;
                RaisePropertyChanged("RHEnabled");
            }
        }

        private bool vOCEnabled;
        public bool VOCEnabled
        {
            get => vOCEnabled;

            set
            {
                vOCEnabled = value;
                RaisePropertyChanged("VOCEnabled");
            }
        }

        public ICommand SetSpeedCommand { get; private set; }

        public IEnumerable<ProgramHourEditViewModel> HoursVm
        {
            get { return hours; }
        }

        public WeekProgram11ViewModel ResultProgram { get; private set; }

        /// <summary>
        /// Copies the current cell states into a new collection. For NonSocial housing a None cell
        /// is reported as FanStep1, while the cell itself keeps None.
        /// </summary>
        public DayProgramCollection GetWeek11Program()
        {
            
            var res = DayProgramCollection.CreateEmpty();
            foreach (var hvm in HoursVm)
            {
                if (housingKind == HousingKind.NonSocial && hvm.HourState == WeekProgramHourState.None)
                    res[hvm.DayOfWeek][hvm.HourKind] = WeekProgramHourState.FanStep1;
                else
                    res[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;
            }

            return res;
        }

        /// <summary>
        /// Sets every cell to FanStep3, then passes the result through
        /// SetCurrentRawProgramFromBoard so that ResultProgram and the warning flags follow.
        /// </summary>
        public void ResetWeekProgram()
        {
            var res = DayProgramCollection.CreateEmpty();
            foreach (var hvm in HoursVm)
            {
                hvm.Update(WeekProgramHourState.FanStep3);
                res[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;
            }
            SetCurrentRawProgramFromBoard(res);
        }

        /// <summary>
        /// The integer is cast straight to WeekProgramHourState. A value with no case in
        /// ProgramHourEditViewModel.Update leaves every cell marked IsIncorrect.
        /// </summary>
        public void ResetWeekProgram(int FanStep)
        {
            var res = DayProgramCollection.CreateEmpty();
            foreach (var hvm in HoursVm)
            {
                hvm.Update((WeekProgramHourState)FanStep);
                res[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;
            }
            SetCurrentRawProgramFromBoard(res);
        }

        /// <summary>
        /// ResultProgram is updated first, then each cell, and the passed collection is written
        /// back with each cell's state. The scan sets Is44Hours once four FanStep4 hours follow one
        /// another. It sets Is04Hours as soon as a single None hour appears.
        /// </summary>
        public void SetCurrentRawProgramFromBoard(DayProgramCollection wp11)
        {
            int Max44 = 0, Max04 = 0;
            Is44Hours = false;
            Is04Hours = false;
            ResultProgram.Update(wp11);
            foreach (var hvm in HoursVm)
            {
                hvm.Update(wp11[hvm.DayOfWeek][hvm.HourKind]);
                wp11[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;

                // Example: FanStep4, FanStep4, FanStep4, FanStep2, FanStep4 counts 1, 2, 3, 0, 1
                // and leaves Is44Hours false. Four FanStep4 in a row reach 4 and set it, after
                // which counting stops and the flag stays true for the rest of the scan.
                if (wp11[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.FanStep4)
                {
                    if(Is44Hours == false)
                        Max44++;
                    
                    if (Max44 == 4)
                    {
                        Is44Hours = true;
                    }
                }
                else
                {
                    if (Max44 > 0)
                    {
                        Max44 = 0;
                    }
                }

                if (wp11[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.None)
                {
                    if (Is04Hours == false)
                        Max04++;

                    if (Max04 == 1)
                    {
                        Is04Hours = true;
                    }
                }
                else
                {
                    if (Max04 > 0)
                    {
                        Max04 = 0;
                    }
                }
            }

            // Clearing the shown flags lets WeekProgramShowMessage warn again the next time the
            // condition returns.
            if (Is04Hours == false)
                bShow04Hours = false;
            if (Is44Hours == false)
                bShow44Hours = false;

            RaisePropertyChanged("Is44Hours");
            RaisePropertyChanged("Is04Hours");
            RaisePropertyChanged("ResultProgram");
        }

        /// <summary>
        /// The sensor flags change only when the Changed events fire, so they stay false until each
        /// component list reports a change.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            var cmpnts = dataManager.Components;
            cmpnts.Changed += () =>
                              {
                                  VOCEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
                                  RHEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
            };
            var hacCmpn = dataManager.Hac1Components;
            hacCmpn.Changed += () => 
            {
                CO2Enabled = hacCmpn.CheckComponent(Components.CO2Sensor);
            };
        }

        private HousingKind housingKind;

        /// <summary>
        /// Switching to NonSocial turns every None cell into FanStep1 and reapplies the program.
        /// Any other kind is only recorded, and the cells stay as they are.
        /// </summary>
        public void UpdateBySocial(HousingKind hk)
        {
            if (hk == HousingKind.NonSocial)
            {
                var res = DayProgramCollection.CreateEmpty();
                foreach (var hvm in HoursVm)
                {
                    if (hvm.HourState == WeekProgramHourState.None)
                        hvm.Update(WeekProgramHourState.FanStep1);
                    res[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;
                }

                SetCurrentRawProgramFromBoard(res);
            }

            housingKind = hk;
        }
        /// <summary>
        /// Shows at most one warning per call, chosen by Is04Hours and Is44Hours: the None text,
        /// the FanStep4 text, or both joined by a newline when both hold. No dialog appears when
        /// every text it would contain was already shown, and the matching shown flags are set
        /// either way.
        /// </summary>
        public void WeekProgramShowMessage()
        {
            if (Is04Hours == true && Is44Hours == false)
            {
                if (bShow04Hours == false)
                {
                    View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.Resources.WeekProgramSettings_AttensionStep00Message, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    msgBox.ShowDialog();
                }
                bShow04Hours = true;
            }
            if (Is04Hours == true && Is44Hours == true)
            {
                if (bShow04Hours == false || bShow44Hours == false)
                {
                    View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.Resources.WeekProgramSettings_AttensionStep00Message + "\n" + Properties.ResourcesUniq.WeekProgramSettings_AttensionStep04Message, 
                                                                                         Resources.Splash_WarningMessageWindowTitle,
                                                                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                    msgBox.ShowDialog();
                }
                bShow04Hours = true;
                bShow44Hours = true;
            }
            if (Is04Hours == false && Is44Hours == true)
            {
                if (bShow44Hours == false)
                {
                    View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.ResourcesUniq.WeekProgramSettings_AttensionStep04Message,
                                                                                         Resources.Splash_WarningMessageWindowTitle,
                                                                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                    msgBox.ShowDialog();
                }
                bShow44Hours = true;
            }
        }

        /// <summary>
        /// None is refused for NonSocial housing. Any other state is allowed only while at least
        /// one cell is selected.
        /// </summary>
        private bool CanSetSpeed(WeekProgramHourState speed)
        {
            if (speed == WeekProgramHourState.None
                && housingKind == HousingKind.NonSocial)
                return false;

            var isOneAnySelected = false;
            foreach (var ph in HoursVm)
            {
                if (ph.IsSelected)
                {
                    isOneAnySelected = true;
                }
            }


            return isOneAnySelected;
        }
        
        /// <summary>
        /// Writes the chosen state into every selected cell, then rescans the whole week into the
        /// new collection er. A fifth FanStep4 in a row, or a second None in a row, puts the last
        /// selected cell met so far back to its snapshot value. A warning is shown if it has not
        /// been shown yet. The cells take the reverted values when er goes through
        /// SetCurrentRawProgramFromBoard at the end.
        /// </summary>
        private void OnSetSpeed(WeekProgramHourState speed)
        {
            #region Check Demand
            // With no sensor enabled, a Demand state is refused outright: a warning is shown and
            // no cell changes.
            if (VOCEnabled == false && RHEnabled == false && CO2Enabled == false)
            {
                if (speed == WeekProgramHourState.Demand1 || speed == WeekProgramHourState.Demand2 || speed == WeekProgramHourState.Demand3 || speed == WeekProgramHourState.Demand4 || speed == WeekProgramHourState.Demand5)
                {
                    View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.Resources.WeekProgramSettings_AttensionStepDemand, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    msgBox.ShowDialog();
                    return;
                }
            }
            #endregion

            int Max44 = 0, Max04 = 0;
            // Snapshot of the states before the change, used to undo a cell. For NonSocial
            // housing, None cells already appear here as FanStep1.
            var week11Programm = GetWeek11Program();
            var er = DayProgramCollection.CreateEmpty();
            Is44Hours = false;
            Is04Hours = false;

            ProgramHourEditViewModel undoProgHour = null;


            foreach (var hvm in HoursVm)
            {
                if (hvm.IsSelected)
                {
                    hvm.Update(speed);
                    // Only the latest selected cell reached by the scan is kept. At most one cell
                    // is reverted per limit hit, and only if a selected cell comes at or before
                    // the hour that completes the run.
                    undoProgHour = hvm;
                }

                er[hvm.DayOfWeek][hvm.HourKind] = hvm.HourState;
               

                if (er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.FanStep4)
                {
                    if (Is44Hours == false)
                        Max44++;

                    // Example: with four FanStep4 hours in a row, selecting only the hour after
                    // them and setting FanStep4 brings the count to 5 there. That hour goes back
                    // to its old state and the FanStep4 warning appears once.
                    if (Max44 == 5)
                    {
                        Is44Hours = true;
                        if (undoProgHour != null)
                        {
                            er[undoProgHour.DayOfWeek][undoProgHour.HourKind] = week11Programm[undoProgHour.DayOfWeek][undoProgHour.HourKind];
                            if (bShow44Hours == false)
                            {
                                View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.ResourcesUniq.WeekProgramSettings_AttensionStep04Message,
                                                                                         Resources.Splash_WarningMessageWindowTitle,
                                                                                         MessageBoxButton.OK, MessageBoxImage.Warning);
                                msgBox.ShowDialog();
                            }
                            bShow44Hours = true;
                        }
                    }
                }
                else
                {
                    if (Max44 > 0)
                    {
                        Max44 = 0;
                    }

                    // Unlike Is04Hours, Is44Hours is cleared at any hour that is not FanStep4.
                    // After the loop it is true only if a run that reached the limit lasts to the
                    // last cell of the week.
                    Is44Hours = false;
                }

                if (er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.None)
                {
                    if (Is04Hours == false)
                        Max04++;

                    // Two None hours in a row trigger the same undo with the None warning.
                    // Is04Hours then stays true for the rest of the scan.
                    if (Max04 == 2)
                    {
                        Is04Hours = true;
                        if (undoProgHour != null)
                        {
                            er[undoProgHour.DayOfWeek][undoProgHour.HourKind] = week11Programm[undoProgHour.DayOfWeek][undoProgHour.HourKind];
                            if (bShow04Hours == false)
                            {
                                View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.Resources.WeekProgramSettings_AttensionStep00Message,
                                                                                     Resources.Splash_WarningMessageWindowTitle,
                                                                                     MessageBoxButton.OK, MessageBoxImage.Warning);
                                msgBox.ShowDialog();
                            }
                            bShow04Hours = true;
                        }
                    }
                }
                else
                {
                    if (Max04 > 0)
                    {
                        Max04 = 0;
                    }
                }

                if (er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.Demand1 || er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.Demand2
                    || er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.Demand3 || er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.Demand4
                    || er[hvm.DayOfWeek][hvm.HourKind] == WeekProgramHourState.Demand5)
                    bDemand = true;
            }

            // These values come from this scan. SetCurrentRawProgramFromBoard below recomputes
            // Is44Hours and Is04Hours with its limits of four and one, and those are the values
            // that remain.
            if (Is04Hours == false)
                bShow04Hours = false;
            if (Is44Hours == false)
                bShow44Hours = false;
            if (bDemand == false)
                bShowDemand = false;

            RaisePropertyChanged("Is44Hours");
            RaisePropertyChanged("Is04Hours");

            SetCurrentRawProgramFromBoard(er);
            if (bDemand == true && VOCEnabled == false && RHEnabled == false && CO2Enabled == false && bShowDemand == false)
            {
                View.Controls.CustomMessageBoxWindow msgBox = new View.Controls.CustomMessageBoxWindow(Properties.Resources.WeekProgramSettings_AttensionStepDemand, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                msgBox.ShowDialog();
            }
        }
       
    }

    /// <summary>
    /// One cell of the editor grid: a day, an hour, its state, and display flags derived from that
    /// state.
    /// </summary>
    public class ProgramHourEditViewModel : ViewModelLocal
    {
        private bool isSelected;

        public ProgramHourEditViewModel(DayOfWeek dow, Hours hVal, WeekProgramHourState hsVal)
        {
            HourKind = hVal;
            DayOfWeek = dow;
            HourState = hsVal;
            isSelected = false;
            FanStep1 = false;
            FanStep2 = false;
            FanStep3 = false;
            FanStep4 = false;
            IsDemand = false;
            IsIncorrect = false;
            
            Update(hsVal);
        }

        public bool FanStep1 { get; private set; }
        public bool FanStep2 { get; private set; }
        public bool FanStep3 { get; private set; }
        public bool FanStep4 { get; private set; }
        public bool IsDemand { get; private set; }
        public bool IsIncorrect { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public DayOfWeek DayOfWeek { get; private set; }

        public Hours HourKind { get; private set; }

        public WeekProgramHourState HourState { get; private set; }

        /// <summary>
        /// Fan-step flags are cumulative: FanStep3 sets FanStep1 to FanStep3, and FanStep4 sets all
        /// four. Demand1 sets only IsDemand, None sets nothing, and any state without a case here
        /// sets IsIncorrect.
        /// </summary>
        public void Update(WeekProgramHourState hsVal)
        {
            HourState = hsVal;
            FanStep1 = false;
            FanStep2 = false;
            FanStep3 = false;
            FanStep4 = false;
            IsDemand = false;
            IsIncorrect = false;

            switch (hsVal)
            {
                case WeekProgramHourState.FanStep1:
                    FanStep1 = true;
                    break;
                case WeekProgramHourState.FanStep2:
                    FanStep2 = true;
                    FanStep1 = true;
                    break;
                case WeekProgramHourState.FanStep3:
                    FanStep3 = true;
                    FanStep2 = true;
                    FanStep1 = true;
                    break;
                case WeekProgramHourState.FanStep4:
                    FanStep4 = true;
                    FanStep3 = true;
                    FanStep2 = true;
                    FanStep1 = true;
                    break;
                case WeekProgramHourState.Demand1:
                    IsDemand = true;
                    break;
                case WeekProgramHourState.None:
                    break;
                default:
                    IsIncorrect = true;
                    break;
            }

            // All seven notifications are raised because the state and any of the flags may have
            // changed.
            RaisePropertyChanged("HourState");
            RaisePropertyChanged("FanStep1");
            RaisePropertyChanged("FanStep2");
            RaisePropertyChanged("FanStep3");
            RaisePropertyChanged("FanStep4");
            RaisePropertyChanged("IsDemand");
            RaisePropertyChanged("IsIncorrect");
        }
    }
}
