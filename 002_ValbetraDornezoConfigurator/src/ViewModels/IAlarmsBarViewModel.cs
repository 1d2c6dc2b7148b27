/*
 * Alarm bar contract: current and last alarm texts, a visibility flag, and an acknowledge command
 * beside an event carrying a uint for the last active alarm.
 */
using System;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IAlarmsBarViewModel : IRtdbDependent
    {
        bool IsAlarmsVibible { get; }

        ICommand ActiveAcknowledjeCommand { get; }
        string CurrentAlarms { get; }
        string LastAlarm { get; }

        event Action<uint> AcknowledjeLastActiveAlarmRequest;
    }
}
