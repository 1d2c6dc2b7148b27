/*
 * Week program days: the seven weekdays from Sunday (0) to Saturday (6), then WorkDay (7) and
 * WeekandDay (8).
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{

    /// <summary>
    /// Определяет день недельной программы
    /// </summary>
    public enum DayProgramKind
    {
        Sunday,

        Monday,

        Tuesday,

        Wednesday,

        Thursday,

        Friday,

        Saturday,

        WorkDay,

        WeekandDay
    }
}
