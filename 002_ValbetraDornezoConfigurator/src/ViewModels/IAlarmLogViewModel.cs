/*
 * Alarm log view contract. It adds acknowledge and erase commands, an erase-enabled flag and alarm
 * entries to the log loading that ILogViewModel provides over an IAlarmStorage. User choices leave
 * through AcknowledgeSelected, which carries a DateTime, and through EraseSelected, which carries
 * no data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IAlarmLogViewModel
        : ILogViewModel<IAlarmStorage>
        , ICitizen
        , Core.IObserver
    {
        bool IsEraseEnabled { get; }

        ICommand AcknowledgeCommand { get; }

        ICommand EraseCommand { get; }

        IEnumerable<AlarmEntryViewModel> Entries { get; }

        event Action<DateTime> AcknowledgeSelected;

        event Action EraseSelected;
    }
}
