/*
 * Holds a week program as seven per-day view models, one per DayOfWeek, and mirrors them into the
 * flat DayPrograms list the base class exposes. Update replaces day entries with new
 * DayProgramViewModel objects built from model data. It then rebuilds the list and raises change
 * notifications for Days and DayPrograms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class WeekProgram11ViewModel : BaseWeekProgramViewModel
    {
        readonly ObservableCollection<DayProgramViewModel> _daysprog; 

        public WeekProgram11ViewModel(WeekProgramNumbers number, string name)
            : base(number, name)
        {
            // Each day starts with an empty program, so every DayOfWeek key exists before the
            // first Update.
            Days = new DaysProgramViewModelCollection
            {
                {DayOfWeek.Monday, new DayProgramViewModel(DayProgramKind.Monday, DayProgram.CreateEmpty())},
                {DayOfWeek.Tuesday, new DayProgramViewModel(DayProgramKind.Tuesday, DayProgram.CreateEmpty())},
                {DayOfWeek.Wednesday, new DayProgramViewModel(DayProgramKind.Wednesday, DayProgram.CreateEmpty())},
                {DayOfWeek.Thursday, new DayProgramViewModel(DayProgramKind.Thursday, DayProgram.CreateEmpty())},
                {DayOfWeek.Friday, new DayProgramViewModel(DayProgramKind.Friday, DayProgram.CreateEmpty())},
                {DayOfWeek.Saturday, new DayProgramViewModel(DayProgramKind.Saturday, DayProgram.CreateEmpty())},
                {DayOfWeek.Sunday, new DayProgramViewModel(DayProgramKind.Sunday, DayProgram.CreateEmpty())},
            };
            _daysprog = new ObservableCollection<DayProgramViewModel>();
            RefrashDayProgs();
        }   
    
        public DaysProgramViewModelCollection Days { get; private set; }

        public override IEnumerable<DayProgramViewModel> DayPrograms
        {
            get
            {
                return _daysprog;
            }
        }
            
        public void Update(DayProgramCollection programms)
        {
            // Enum.GetValues yields all seven DayOfWeek values, so programms is indexed once for
            // every day of the week.
            foreach (DayOfWeek dof in Enum.GetValues(typeof(DayOfWeek)))
            {
                UpdatePrivate(dof, programms[dof]);
            }
            RefrashDayProgs();
            RaisePropertyChanged("Days");
        }

        public void Update(DayOfWeek dof, DayProgram dp)
        {
            UpdatePrivate(dof, dp);
            RefrashDayProgs();
            RaisePropertyChanged("Days");
        }

        /// <summary>
        /// The same ObservableCollection instance is cleared and refilled, so views bound to
        /// DayPrograms keep their binding. They see a reset followed by one add per day, in the
        /// order Days enumerates.
        /// </summary>
        private void RefrashDayProgs()
        {
            _daysprog.Clear();
            foreach (var day in Days)
                _daysprog.Add(day.Value);

            RaisePropertyChanged("DayPrograms");
        }

        private void UpdatePrivate(DayOfWeek dof, DayProgram dp)
        {
            // The entry is replaced rather than edited. Its kind comes from casting the DayOfWeek
            // value, so it depends on DayProgramKind using the same numbers for the days.
            Days[dof] = new DayProgramViewModel((DayProgramKind)dof, dp);
        }
    }
}
