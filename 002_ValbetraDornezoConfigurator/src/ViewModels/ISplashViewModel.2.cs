/*
 * Start window contract: device-found text, next, demo and rescan commands, a write-only language
 * choice with a SelectionChanged handler, and a HideWindow event.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;

    public interface ISplashViewModel
    {
        event Action HideWindow;

        string DeviceFound { get; }

        ICommand NextCommand { get; }
        ICommand DemoCommand { get; }

        ICommand RescanCommand { get; }
        ComboBoxItem SelectedLanguage { set; }
        /// <summary>
        /// Has the WPF SelectionChanged handler signature, so it can be attached straight to a
        /// ComboBox.
        /// </summary>
        void Combo_SelectedLanguage(object sender, System.Windows.Controls.SelectionChangedEventArgs args);
    }
}
