/*
 * Backs the about tab with the version of the running assembly as text and a command that starts a
 * process for the configured help address. The constructor registers the view model with its base
 * under CitizenId.TabAbout, then builds the command and reads the version once.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using System.Reflection;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using System.Diagnostics;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class HelpViewModel: CitizenViewModel, IHelpViewModel
    {
        private readonly Version version;
        private readonly RelayCommand helpCommand;

        private string curLang = "";
        private string newLang = "";

        public HelpViewModel():base(CitizenId.TabAbout)
        {
            helpCommand = new RelayCommand(OpenHelp);
            // Read once here, so each Version get only formats it, for example as 1.2.0.0.
            version = Assembly.GetExecutingAssembly().GetName().Version;
        }

        public event Action LanguageChanged;

        public event Action<string, string> LanguageChangedNew;

        public string Version
        {
            get
            {
                return version.ToString();
            }
        }

        public RelayCommand HelpCommand
        {
            get
            {
                return helpCommand;
            }
        }

        public ComboBoxItem SelectedLanguage { set { } }

        private void OpenHelp()
        {
            // The setting is read on every invocation, so a changed help address applies on the
            // next click.
            Process.Start(new System.Diagnostics.ProcessStartInfo(Settings.Default.HelpUri));
        }
    }
}
