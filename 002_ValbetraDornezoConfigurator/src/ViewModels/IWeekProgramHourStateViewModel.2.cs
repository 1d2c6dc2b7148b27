/*
 * One hour cell of a week program: its WeekProgramHourState, a title and an enabled flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    
    public interface IWeekProgramHourStateViewModel
    {
        WeekProgramHourState State { get; }
        string Title { get; }
        bool IsEnabled { get; }
    }
}
