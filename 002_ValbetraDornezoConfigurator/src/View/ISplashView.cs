/*
 * Splash view contract that exposes the view model it was given.
 */
namespace Valbetra.Dornezo.Configurator.View
{
    using ViewModels;
    internal interface ISplashView
    {
        ISplashViewModel ViewModel { get; }

        void SetViewModel(ISplashViewModel vm);
    }
}
