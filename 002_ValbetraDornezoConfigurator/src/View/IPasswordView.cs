/*
 * Password view contract: it receives its view model and can be closed.
 */
namespace Valbetra.Dornezo.Configurator.View
{
    using ViewModels;
    public interface IPasswordView
    {
        void Close();

        void SetViewModel(IPasswordViewModel vm);
    }
}
