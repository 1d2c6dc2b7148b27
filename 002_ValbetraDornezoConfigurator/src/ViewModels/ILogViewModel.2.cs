/*
 * Generic contract for log screens: LoadCommand sits alongside the LoadRequestCommand event, and
 * the filled storage of type TStorage comes back in through UpdateLogData.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb.Logs;
    using System.Windows.Input;

    /// <summary>
    /// LoadRequestCommand uses this handler, which takes a single LoadRequestCommandEventArgs and
    /// returns nothing.
    /// </summary>
    public delegate void LoadRequestCommandEventHandler(LoadRequestCommandEventArgs args);

    public interface ILogViewModel<TStorage>: ICitizen
    {
        ICommand LoadCommand { get; }

        event LoadRequestCommandEventHandler LoadRequestCommand;

        void UpdateLogData(TStorage storage);
    }
}
