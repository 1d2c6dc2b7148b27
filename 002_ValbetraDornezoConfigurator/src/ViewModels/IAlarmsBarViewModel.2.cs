/*
 * Declares the alarm bar contract: text for the current and last alarms, a visibility flag, and a
 * command whose acknowledge request leaves as an event carrying a uint.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using System.Windows.Input;

    public interface IAlarmsBarViewModel : IRtdbDependent
    {
        string CurrentAlarms { get; }

        bool IsAlarmsVibible { get; }

        System.Windows.Input.ICommand ActiveAcknowledjeCommand { get; }

        string LastAlarm { get; }

        event System.Action<uint> AcknowledjeLastActiveAlarmRequest;
    }
}
