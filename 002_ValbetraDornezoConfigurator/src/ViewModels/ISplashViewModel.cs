/*
 * Start screen contract: a language choice, the found device text, next, demo and rescan commands,
 * and a HideWindow event.
 */
using System;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ISplashViewModel
    {
        LanguageItem SelectedLanguage { get; set; }

        ICommand DemoCommand { get; }

        ICommand NextCommand { get; }

        ICommand RescanCommand { get; }

        string DeviceFound { get; }

        event Action HideWindow;
    }
}
