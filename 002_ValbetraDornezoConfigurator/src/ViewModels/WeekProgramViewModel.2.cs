/*
 * Holds a two-part week program, one workday and one day-off DayProgramViewModel, and exposes them
 * as the base class's DayPrograms list. Workday, Dayoff and the list stay empty until Update is
 * first called.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class WeekProgramViewModel : BaseWeekProgramViewModel
    {
        readonly ObservableCollection<DayProgramViewModel> _daysprog; 

        public WeekProgramViewModel(WeekProgramNumbers number, string name)
            : base(number, name)
        {
            _daysprog = new ObservableCollection<DayProgramViewModel>();
        }   
    
        public DayProgramViewModel Dayoff { get; private set; }
        public DayProgramViewModel Workday { get; private set; }

        public override IEnumerable<DayProgramViewModel> DayPrograms
        {
            get
            {
                return _daysprog;
            }
        }
            
        /// <summary>
        /// Both day models are rebuilt from the given programs. The list is refilled workday first,
        /// day off second, before the Workday and Dayoff notifications go out.
        /// </summary>
        public void Update(DayProgram workdayProgramm, DayProgram dayoffProgramm)
        {
            Workday = new DayProgramViewModel(DayProgramKind.WorkDay, workdayProgramm);
            Dayoff = new DayProgramViewModel(DayProgramKind.WeekandDay, dayoffProgramm);

            RefrashProgs();

            RaisePropertyChanged("Workday");
            RaisePropertyChanged("Dayoff");
           
        }

        private void RefrashProgs()
        {
            _daysprog.Clear();
            _daysprog.Add(Workday);
            _daysprog.Add(Dayoff);
            RaisePropertyChanged("DayPrograms");
        }
    }
}
