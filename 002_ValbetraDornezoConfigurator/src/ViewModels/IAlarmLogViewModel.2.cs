/*
 * Declares the alarm-log screen contract: alarm entries filled from an IAlarmStorage through the
 * inherited log members, plus acknowledge and erase commands whose requests leave through
 * AcknowledgeSelected, which carries a DateTime, and EraseSelected.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb.Logs;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface IAlarmLogViewModel : ILogViewModel<IAlarmStorage>, ICitizen, IObserver
    {
        ICommand AcknowledgeCommand { get; }

        IEnumerable<AlarmEntryViewModel> Entries { get; }

        ICommand EraseCommand { get; }

        event System.Action<System.DateTime> AcknowledgeSelected;

        event System.Action EraseSelected;

        bool IsEraseEnabled { get; }
    }
}
