/*
 * View contract that takes a configurator view model, can be shown, and exposes its WPF
 * dispatcher.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator
{
    public interface IConfiguratorView
    {
        Dispatcher Dispatcher { get; }

        void SetViewModel(IConfiguratorViewModel vm);
        void Show();
    }
}
