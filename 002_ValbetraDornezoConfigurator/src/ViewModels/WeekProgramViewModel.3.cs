/*
 * Week schedule view models that mark which hour slot is current. For a given weekday and hour,
 * the base class walks the day programs a subclass exposes. It sets IsCurrent on the matching hour
 * slot of every program whose kind covers that weekday, including the Monday-to-Friday and
 * Saturday-Sunday group kinds. WeekProgram11ViewModel keeps one day program per weekday in a
 * dictionary and mirrors it into an observable list for binding.
 */
using Valbetra.Dornezo.Configurator.Models;
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static System.Enum;
#endregion

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public abstract class BaseWeekProgramViewModel : ViewModelLocal
    {
        private readonly string name;
        private readonly WeekProgramNumbers number;

        protected BaseWeekProgramViewModel(WeekProgramNumbers number, string name)
        {
            this.name = name;
            this.number = number;
        }

        public string Name { get { return name; } }
        public WeekProgramNumbers Number { get { return number; } }
        public abstract IEnumerable<DayProgramViewModel> DayPrograms { get; }

        /// <summary>
        /// Clears the current mark everywhere else, so calling it again with a new time moves the
        /// mark.
        /// </summary>
        public void UpdateCurrentSelectionByTime(DayOfWeek dof, Hours h)
        {
            foreach (var dp in DayPrograms)
            {
                Fill(dp, dof, h);
            }
        }

        private static void Fill(DayProgramViewModel dp, DayOfWeek dof, Hours h)
        {

            foreach (var hp in dp.HourProgram)
            {

                // The three branches reduce to one rule: a slot is current only when its hour
                // equals h and its program's kind covers dof. For example, Tuesday at h marks the
                // h slot in a Tuesday program and in a WorkDay program, and clears every other
                // slot.
                if (hp.HourKind != h && hp.IsCurrent)
                {
                    hp.IsCurrent = false;
                }
                else if (FindMatch(dof, dp.Kind) && hp.HourKind == h)
                {
                    hp.IsCurrent = true;
                }
                else
                {
                    hp.IsCurrent = false;
                }
            }

        }

        /// <summary>
        /// An unknown kind throws ArgumentOutOfRangeException rather than returning false.
        /// </summary>
        private static bool FindMatch(DayOfWeek dof, DayProgramKind dpk)
        {
            switch (dpk)
            {
                case DayProgramKind.Sunday:
                    if (dof == DayOfWeek.Sunday)
                        return true;
                    break;
                case DayProgramKind.Monday:
                    if (dof == DayOfWeek.Monday)
                        return true;
                    break;
                case DayProgramKind.Tuesday:
                    if (dof == DayOfWeek.Tuesday)
                        return true;
                    break;
                case DayProgramKind.Wednesday:
                    if (dof == DayOfWeek.Wednesday)
                        return true;
                    break;
                case DayProgramKind.Thursday:
                    if (dof == DayOfWeek.Thursday)
                        return true;
                    break;
                case DayProgramKind.Friday:
                    if (dof == DayOfWeek.Friday)
                        return true;
                    break;
                case DayProgramKind.Saturday:
                    if (dof == DayOfWeek.Saturday)
                        return true;
                    break;
                case DayProgramKind.WorkDay:
                    if (dof == DayOfWeek.Monday ||
                        dof == DayOfWeek.Tuesday ||
                        dof == DayOfWeek.Wednesday ||
                        dof == DayOfWeek.Thursday ||
                        dof == DayOfWeek.Friday)
                        return true;
                    break;
                case DayProgramKind.WeekandDay:
                    if (dof == DayOfWeek.Sunday || dof == DayOfWeek.Saturday)
                        return true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("dpk");
            }
            return false;
        }
    }

    public sealed class DaysProgramViewModelCollection :
        Dictionary<DayOfWeek, DayProgramViewModel>
    {
    }

    public class WeekProgram11ViewModel : BaseWeekProgramViewModel
    {
        private readonly DaysProgramViewModelCollection days;
        private readonly ObservableCollection<DayProgramViewModel> daysprog;


        public WeekProgram11ViewModel(WeekProgramNumbers number, string name)
            : base(number, name)
        {
            this.days = new DaysProgramViewModelCollection()
            {
                { DayOfWeek.Monday,     new DayProgramViewModel(DayProgramKind.Monday,    DayProgram.CreateEmpty()) },
                { DayOfWeek.Tuesday,    new DayProgramViewModel(DayProgramKind.Tuesday,   DayProgram.CreateEmpty()) },
                { DayOfWeek.Wednesday,  new DayProgramViewModel(DayProgramKind.Wednesday, DayProgram.CreateEmpty()) },
                { DayOfWeek.Thursday,   new DayProgramViewModel(DayProgramKind.Thursday,  DayProgram.CreateEmpty()) },
                { DayOfWeek.Friday,     new DayProgramViewModel(DayProgramKind.Friday,    DayProgram.CreateEmpty()) },
                { DayOfWeek.Saturday,   new DayProgramViewModel(DayProgramKind.Saturday,  DayProgram.CreateEmpty()) },
                { DayOfWeek.Sunday,     new DayProgramViewModel(DayProgramKind.Sunday,    DayProgram.CreateEmpty()) },
            };

            // Created once and afterwards only cleared and refilled, so views bound to DayPrograms
            // keep the same collection instance.
            daysprog = new ObservableCollection<DayProgramViewModel>();

            RefrashDayProgs();
        }

        public DaysProgramViewModelCollection Days { get { return days; } }
        public override IEnumerable<DayProgramViewModel> DayPrograms => daysprog;


        /// <summary>
        /// Replaces all seven day view models, so the IsCurrent marks are lost. Call
        /// UpdateCurrentSelectionByTime again afterwards to restore them.
        /// </summary>
        public void Update(DayProgramCollection programms)
        {
            foreach (DayOfWeek dof in GetValues(typeof(DayOfWeek)))
                UpdatePrivate(dof, programms[dof]);

            RefrashDayProgs();
            RaisePropertyChanged("Days");
        }

        private void UpdatePrivate(DayOfWeek dof, DayProgram dp)
        {
            // Casting DayOfWeek to DayProgramKind relies on both enums using the same number for
            // each day, from Sunday = 0 to Saturday = 6.
            days[dof] = new DayProgramViewModel((DayProgramKind)dof, dp);

        }

        public void Update(DayOfWeek dof, DayProgram dp)
        {
            UpdatePrivate(dof, dp);
            RefrashDayProgs();
            RaisePropertyChanged("Days");
        }

        private void RefrashDayProgs()
        {
            // Clear raises a Reset and each Add raises an item notification, so bound lists
            // rebuild in the dictionary's enumeration order.
            daysprog.Clear();

            foreach (var d in Days)
            {
                daysprog.Add(d.Value);
            }

            RaisePropertyChanged("DayPrograms");
        }



    }
}
