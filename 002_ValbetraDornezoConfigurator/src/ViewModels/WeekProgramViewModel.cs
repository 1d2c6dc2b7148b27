/*
 * Builds view models for weekly hour programs. A week program holds day programs, and each day
 * program holds one ProgramHourViewModel per hour, with the stored hour state turned into display
 * flags. UpdateCurrentSelectionByTime walks every day program and marks the cell for a given
 * weekday and hour as current; a day program may cover a single weekday or the work-day or weekend
 * group. HourProgramEditorViewModel edits one hour across all seven days, maps each stored state
 * to one of the option objects it was given, and raises Changed after Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Subclasses supply DayPrograms; Name and Number are fixed at construction.
    /// </summary>
    public abstract class BaseWeekProgramViewModel : ViewModelLocal
    {
        protected BaseWeekProgramViewModel(WeekProgramNumbers number, string name)
        {
            Name = name;
            Number = number;
        }

        public string Name { get; }

        public WeekProgramNumbers Number { get; }

        public abstract IEnumerable<DayProgramViewModel> DayPrograms { get; }

        /// <summary>
        /// After a call, a cell is current only if its day program covers dof and its hour equals
        /// h. For Tuesday at hour 9, both a Tuesday program and a WorkDay program mark hour 9, and
        /// every other cell is cleared.
        /// </summary>
        public void UpdateCurrentSelectionByTime(DayOfWeek dof, Hours h)
        {
            foreach (DayProgramViewModel dayProgram in DayPrograms)
            {
                Fill(dayProgram, dof, h);
            }
        }

        /// <summary>
        /// The first branch clears a current cell for another hour and the last clears the rest, so
        /// the result equals setting IsCurrent to the match. Because the IsCurrent setter always
        /// notifies, every cell raises a change on each call.
        /// </summary>
        static void Fill(DayProgramViewModel dp, DayOfWeek dof, Hours h)
        {
            foreach (ProgramHourViewModel hvm in dp.HourProgram)
            {
                if (hvm.HourKind != h && hvm.IsCurrent)
                {
                    hvm.IsCurrent = false;
                    continue;
                }

                if (FindMatch(dof, dp.Kind) && hvm.HourKind == h)
                {
                    hvm.IsCurrent = true;
                    continue;
                }

                hvm.IsCurrent = false;
            }
        }

        /// <summary>
        /// WorkDay covers Monday to Friday, and WeekandDay covers Saturday and Sunday. Any other
        /// DayProgramKind throws, so a new kind must be added here before
        /// UpdateCurrentSelectionByTime can handle it.
        /// </summary>
        static bool FindMatch(DayOfWeek dof, DayProgramKind dpk)
        {
            switch (dpk)
            {
                case DayProgramKind.Sunday:
                    if (dof == DayOfWeek.Sunday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Monday:
                    if (dof == DayOfWeek.Monday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Tuesday:
                    if (dof == DayOfWeek.Tuesday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Wednesday:
                    if (dof == DayOfWeek.Wednesday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Thursday:
                    if (dof == DayOfWeek.Thursday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Friday:
                    if (dof == DayOfWeek.Friday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.Saturday:
                    if (dof == DayOfWeek.Saturday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.WorkDay:
                    if (dof == DayOfWeek.Monday || dof == DayOfWeek.Tuesday || dof == DayOfWeek.Wednesday ||
                        dof == DayOfWeek.Thursday || dof == DayOfWeek.Friday)
                    {
                        return true;
                    }
                    break;

                case DayProgramKind.WeekandDay:
                    if (dof == DayOfWeek.Sunday || dof == DayOfWeek.Saturday)
                    {
                        return true;
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException("dpk");
            }

            return false;
        }
    }

    public class DayProgramViewModel
    {
        readonly ObservableCollection<ProgramHourViewModel> _hoursVm;

        /// <summary>
        /// Takes a snapshot of the day's entries in the order the DayProgram enumerates them; later
        /// changes to day are not reflected in HourProgram.
        /// </summary>
        public DayProgramViewModel(DayProgramKind dpk, DayProgram day)
        {
            Kind = dpk;
            _hoursVm = new ObservableCollection<ProgramHourViewModel>();
            foreach (KeyValuePair<Hours, WeekProgramHourState> pair in day)
            {
                _hoursVm.Add(new ProgramHourViewModel(pair.Key, pair.Value));
            }
        }

        public DayProgramKind Kind { get; }

        public IEnumerable<ProgramHourViewModel> HourProgram
        {
            get { return _hoursVm; }
        }
    }

    /// <summary>
    /// Adds no members; it only names a dictionary from weekday to day program.
    /// </summary>
    public sealed class DaysProgramViewModelCollection : Dictionary<DayOfWeek, DayProgramViewModel>
    {
    }

    public class HourProgramEditorViewModel : ViewModelLocal
    {
        /// <summary>
        /// HourStates must not be empty, since First throws InvalidOperationException on an empty
        /// sequence; every day starts on the first option. TimePeriod is built from the numeric
        /// value of hour, so 9 gives "09-10" and 23 gives "23-24".
        /// </summary>
        [Localizable(false)]
        public HourProgramEditorViewModel(Hours hour, IEnumerable<IWeekProgramHourStateViewModel> hss)
        {
            HourStates = hss;
            var item = HourStates.First();
            Program = new WeekProgramCollection {
                {DayOfWeek.Monday, item},
                {DayOfWeek.Tuesday, item},
                {DayOfWeek.Wednesday, item},
                {DayOfWeek.Thursday, item},
                {DayOfWeek.Friday, item},
                {DayOfWeek.Saturday, item},
                {DayOfWeek.Sunday, item}
            };
            HourId = hour;
            var dh = (byte) hour;
            TimePeriod = string.Format("{0:D2}-{1:D2}", dh, dh + 1);
        }

        public Hours HourId { get; }

        public IEnumerable<IWeekProgramHourStateViewModel> HourStates { get; }

        /// <summary>
        /// Each day property reads and writes one entry of Program and raises both its own name and
        /// Program; unlike Update, these setters do not raise Changed.
        /// </summary>
        public IWeekProgramHourStateViewModel FridayProgram
        {
            get { return Program[DayOfWeek.Friday]; }
            set
            {
                Program[DayOfWeek.Friday] = value;
                RaisePropertyChanged("FridayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel MondayProgram
        {
            get { return Program[DayOfWeek.Monday]; }
            set
            {
                Program[DayOfWeek.Monday] = value;
                RaisePropertyChanged("MondayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel SaturdayProgram
        {
            get { return Program[DayOfWeek.Saturday]; }
            set
            {
                Program[DayOfWeek.Saturday] = value;
                RaisePropertyChanged("SaturdayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel SundayProgram
        {
            get { return Program[DayOfWeek.Sunday]; }
            set
            {
                Program[DayOfWeek.Sunday] = value;
                RaisePropertyChanged("SundayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel ThursdayProgram
        {
            get { return Program[DayOfWeek.Thursday]; }
            set
            {
                Program[DayOfWeek.Thursday] = value;
                RaisePropertyChanged("ThursdayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel TuesdayProgram
        {
            get { return Program[DayOfWeek.Tuesday]; }
            set
            {
                Program[DayOfWeek.Tuesday] = value;
                RaisePropertyChanged("TuesdayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public IWeekProgramHourStateViewModel WednesdayProgram
        {
            get { return Program[DayOfWeek.Wednesday]; }
            set
            {
                Program[DayOfWeek.Wednesday] = value;
                RaisePropertyChanged("WednesdayProgram");
                RaisePropertyChanged("Program");
            }
        }

        public string TimePeriod { get; }

        public WeekProgramCollection Program { get; }

        /// <summary>
        /// Replaces all seven days at once, then raises every day property and fires Changed once.
        /// </summary>
        public void Update(WeekProgramHourState monday, WeekProgramHourState tuesday,
            WeekProgramHourState wednesday, WeekProgramHourState thursday,
            WeekProgramHourState friday, WeekProgramHourState saturday,
            WeekProgramHourState sunday)
        {
            Program[DayOfWeek.Monday] = GetItem(monday, HourStates);
            Program[DayOfWeek.Tuesday] = GetItem(tuesday, HourStates);
            Program[DayOfWeek.Wednesday] = GetItem(wednesday, HourStates);
            Program[DayOfWeek.Thursday] = GetItem(thursday, HourStates);
            Program[DayOfWeek.Friday] = GetItem(friday, HourStates);
            Program[DayOfWeek.Saturday] = GetItem(saturday, HourStates);
            Program[DayOfWeek.Sunday] = GetItem(sunday, HourStates);
            RaisePropertyChanged("Program");
            RaisePropertyChanged("MondayProgram");
            RaisePropertyChanged("TuesdayProgram");
            RaisePropertyChanged("WednesdayProgram");
            RaisePropertyChanged("ThursdayProgram");
            RaisePropertyChanged("FridayProgram");
            RaisePropertyChanged("SaturdayProgram");
            RaisePropertyChanged("SundayProgram");
            OnChanged();
        }

        /// <summary>
        /// Replaces one day but raises all seven day properties, since any of them may be the one
        /// that changed.
        /// </summary>
        public void Update(DayOfWeek dof, WeekProgramHourState wphs)
        {
            Program[dof] = GetItem(wphs, HourStates);
            RaisePropertyChanged("Program");
            RaisePropertyChanged("MondayProgram");
            RaisePropertyChanged("TuesdayProgram");
            RaisePropertyChanged("WednesdayProgram");
            RaisePropertyChanged("ThursdayProgram");
            RaisePropertyChanged("FridayProgram");
            RaisePropertyChanged("SaturdayProgram");
            RaisePropertyChanged("SundayProgram");
            OnChanged();
        }

        /// <summary>
        /// Returns the first option whose State equals hs, so days with equal states share one
        /// instance. First throws InvalidOperationException when no option matches, so HourStates
        /// must offer every state that Update receives.
        /// </summary>
        static IWeekProgramHourStateViewModel GetItem(WeekProgramHourState hs,
            IEnumerable<IWeekProgramHourStateViewModel> items)
        {
            IWeekProgramHourStateViewModel item =
                items.First(i => i.State == hs);
            if (item == null)
            {
                throw new ArgumentNullException("BUG!");
            }
            return item;
        }

        /// <summary>
        /// Fired once per call by each Update overload.
        /// </summary>
        public event Action Changed;

        void OnChanged()
        {
            Action handler = Changed;
            if (handler != null) handler();
        }
    }

    /// <summary>
    /// Maps each weekday to the option chosen for it; the editor's constructor fills all seven
    /// keys.
    /// </summary>
    public class WeekProgramCollection : Dictionary<DayOfWeek, IWeekProgramHourStateViewModel>
    {
    }

    public class ProgramHourViewModel : ViewModelLocal
    {
        bool _isCurrent;

        /// <summary>
        /// FanStep flags are cumulative, so FanStep3 sets steps 1 to 3. Demand1 to Demand3 set
        /// IsDemand plus their own flag, while Demand4 and Demand5 set only IsDemand. None keeps
        /// the None caption, and any other value, including Incorrect, gets the Incorrect caption
        /// and sets IsIncorrect. The Hour label is formatted like TimePeriod, so 9 gives "09-10".
        /// </summary>
        public ProgramHourViewModel(Hours hVal, WeekProgramHourState hsVal)
        {
            HourKind = hVal;
            var hour = (byte) hVal;
            Hour = string.Format("{0:D2}-{1:D2}", hour, hour + 1);
            _isCurrent = false;
            FanStep1 = false;
            FanStep2 = false;
            FanStep3 = false;
            FanStep4 = false;
            IsDemand = false;
            IsDemand1 = false;
            IsDemand2 = false;
            IsDemand3 = false;
            Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.None);
            IsIncorrect = false;
            switch (hsVal)
            {
                case WeekProgramHourState.FanStep1:
                    FanStep1 = true;
                    break;

                case WeekProgramHourState.FanStep2:
                    FanStep1 = true;
                    FanStep2 = true;
                    break;

                case WeekProgramHourState.FanStep3:
                    FanStep1 = true;
                    FanStep2 = true;
                    FanStep3 = true;
                    break;

                case WeekProgramHourState.FanStep4:
                    FanStep1 = true;
                    FanStep2 = true;
                    FanStep3 = true;
                    FanStep4 = true;
                    break;
                case WeekProgramHourState.Demand1:
                    IsDemand = true;
                    IsDemand1 = true;
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Demand1);
                    break;
                case WeekProgramHourState.Demand2:
                    IsDemand = true;
                    IsDemand2 = true;
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Demand2);
                    break;
                case WeekProgramHourState.Demand3:
                    IsDemand = true;
                    IsDemand3 = true;
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Demand3);
                    break;
                case WeekProgramHourState.Demand4:
                    IsDemand = true;
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Demand4);
                    break;
                case WeekProgramHourState.Demand5:
                    IsDemand = true;
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Demand5);
                    break;
                case WeekProgramHourState.None:
                    break;

                default:
                    Demand = WeepProgramHourStateUtility.GetGuiName(WeekProgramHourState.Incorrect);
                    IsIncorrect = true;
                    break;
            }
        }

        public bool FanStep1 { get; }

        public bool FanStep2 { get; }

        public bool FanStep3 { get; }

        public bool FanStep4 { get; }

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                RaisePropertyChanged("IsCurrent");
            }
        }

        public bool IsDemand { get; }

        public bool IsDemand1 { get; }

        public bool IsDemand2 { get; }

        public bool IsDemand3 { get; }

        public bool IsIncorrect { get; }

        public Hours HourKind { get; }

        public string Demand { get; }

        public string Hour { get; }
    }
}
