/*
 * One hour of a week program: its WeekProgramHourState, a title and an enabled flag.
 */
using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IWeekProgramHourStateViewModel
    {
        bool IsEnabled { get; }
        string Title { get; }
        WeekProgramHourState State { get; }
    }
}
