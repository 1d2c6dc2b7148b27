/*
 * Factory reset window contract: it receives its view model and can be closed.
 */
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View
{
    public interface IFactoryResetWindow
    {
        void Close();
        void SetViewModel(IFactoryResetViewModel vm);
    }
}
