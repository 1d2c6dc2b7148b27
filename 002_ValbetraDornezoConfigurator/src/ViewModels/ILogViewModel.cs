/*
 * Log view contract shared by the alarm, calibration and plot view models: a load command, a load
 * request event, and UpdateLogData, which takes a storage of type TStorage.
 */
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ILogViewModel<TStorage> : ICitizen
    {
        ICommand LoadCommand { get; }

        event LoadRequestCommandEventHandler LoadRequestCommand;

        void UpdateLogData(TStorage storage);
    }
}
