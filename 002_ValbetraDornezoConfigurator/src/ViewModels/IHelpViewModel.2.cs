/*
 * Help panel contract: version text, a write-only selected language, a help command, and two
 * language-change events, the second carrying two strings.
 */
using System;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IHelpViewModel
    {
        event Action LanguageChanged;
        event System.Action<string, string> LanguageChangedNew;
        string Version { get; }
        ComboBoxItem SelectedLanguage { set; }
        GalaSoft.MvvmLight.Command.RelayCommand HelpCommand { get; }
    }
}
