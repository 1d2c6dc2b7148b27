/*
 * Splash window that uses an ISplashViewModel as its DataContext and closes itself when that view
 * model raises HideWindow. It also offers a UI-language combo box. The constructor preselects the
 * item whose Tag matches the saved culture and records it in currItem, the baseline for detecting
 * a change. Choosing another language asks the user to confirm. Confirming saves the culture,
 * restarts the process and shuts the current one down. Cancelling restores both the selection and
 * the thread's UI culture.
 */
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window, ISplashView
    {
        /// <summary>
        /// The item matching the saved culture, or null when none matched. In that case any
        /// selection counts as a change.
        /// </summary>
        private ComboBoxItem currItem;

        private readonly string[] newfiles = new string[]
        {
            "CustomerSettings.xml",
            "DefaultRtdb_352441_HCV300 ALU-A-BP-RH_E.xml",
            "DefaultRtdb_352442_HCV500 ALU-A-BP-RH_E.xml",
            "DefaultRtdb_352443_HCV700 ALU-A-BP-RH_D.xml",
            "DefaultRtdb_352444_HCC 2 ALU_E.xml",
            "DefaultRtdb_352444_HCC 2 E1_D.xml",
            "DefaultRtdb_352444_HCC 2 PLA-A-BP_F.xml",
            "DefaultRtdb_352444_HCC260 P1-A-BP_D.xml",
            "DefaultRtdb_352444_HCC260 P1-E1_B.xml",
            "DefaultRtdb_352444_HCC360 E1-A-BP-RH_C.xml",
            "DefaultRtdb_352444_HCC360 P2-A-BP-RH_C.xml",
            "DefaultRtdb_352480_HCV400 E1-A-BP-RH-PH_E.xml",
            "DefaultRtdb_352480_HCV400 P1-A-BP-RH_D.xml",
            "DefaultRtdb_352480_HCV400 P1-E1_B.xml",
            "DefaultRtdb_352480_HCV400 P2-A-BP-RH_E.xml",
            "DefaultRtdb_352480_HCV460 P2-A-BP-RH_G.xml",
            "DefaultRtdb_352480_HCV460 P2-E1_B.xml",
            "DefaultRtdb_352482_RCV320-9a-1-S0.1-CP02-BP-RH-FC01-FE0.1_C.xml",
            "RTDBInstaller.xml",
            "Unit_HCC 2 ALU_E.xml",
            "Unit_HCC 2 E1_D.xml",
            "Unit_HCC 2 PLA_F.xml",
            "Unit_HCC260 P1-E1_B.xml",
            "Unit_HCC260 P1_D.xml",
            "Unit_HCC360 E1_C.xml",
            "Unit_HCC360 P2_C.xml",
            "Unit_HCV300 ALU_E.xml",
            "Unit_HCV400 E1_E.xml",
            "Unit_HCV400 P1-E1_B.xml",
            "Unit_HCV400 P1_D.xml",
            "Unit_HCV400 P2_E.xml",
            "Unit_HCV460 P2-E1_B.xml",
            "Unit_HCV460 P2_G.xml",
            "Unit_HCV500 ALU_E.xml",
            "Unit_HCV700 ALU_D.xml",
            "Unit_RCV320 P2_B.xml"
        };

        public SplashWindow()
        {
            this.InitializeComponent();

            foreach (ComboBoxItem item in this.SplashLanguageComboBox.Items)
            {
                // Tags are compared as strings with the saved culture name. The loop stops at the
                // first match, so later items with a duplicate tag are never selected.
                if ((string)item.Tag == Settings.Default.UICulture)
                {
                    this.SplashLanguageComboBox.SelectedItem = item;
                    this.currItem = item;
                    break;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Follow the MVVM.")]
        public ISplashViewModel ViewModel
        {
            // Throws InvalidCastException if DataContext holds an object that is not an
            // ISplashViewModel; returns null when DataContext is null.
            get { return (ISplashViewModel)this.DataContext; }
        }

        public void SetViewModel(ISplashViewModel vm)
        {
            // The handler is detached from the previous view model first, so a replaced view model
            // can no longer close this window. Passing the same view model twice also leaves only
            // one subscription.
            ISplashViewModel viewModel = this.DataContext as ISplashViewModel;
            if (viewModel != null)
            {
                viewModel.HideWindow -= this.HideWindow;
            }

            this.DataContext = vm;
            viewModel = this.DataContext as ISplashViewModel;
            if (viewModel != null)
            {
                viewModel.HideWindow += this.HideWindow;
            }
        }

        private void HideWindow()
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Acts only once the drop-down has really closed.
            if (!this.SplashLanguageComboBox.IsDropDownOpen)
            {
                if (this.DataContext is ISplashViewModel)
                {
                    ComboBoxItem newItem = (ComboBoxItem)this.SplashLanguageComboBox.SelectedItem;
                    // Reference comparison: reopening the list and keeping the current item does
                    // nothing.
                    if (newItem != this.currItem)
                    {
                        string uiCulture = (string)newItem.Tag;
                        CultureInfo previousCulture = Thread.CurrentThread.CurrentUICulture;
                        // Switched before the prompt is built, so the resource lookups for its
                        // text use the newly chosen culture.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCulture);
                        MessageBoxResult result = CustomMessageBox.Show(Properties.Resources.Main_RestartApplicationMessage, Properties.Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.Cancel)
                        {
                            this.SplashLanguageComboBox.SelectedItem = this.currItem;
                            // Reverts to the baseline item's culture. If there was no baseline, it
                            // reverts to the culture active before the switch.
                            Thread.CurrentThread.CurrentUICulture = this.currItem != null ? new CultureInfo((string)this.currItem.Tag) : previousCulture;
                        }
                        else
                        {
                            // Saved before restarting, so the new process's InitializeCultures
                            // reads the chosen culture.
                            Settings.Default.UICulture = uiCulture;
                            Settings.Default.Save();
                            // Restart launches a new instance. Shutdown then ends this WPF
                            // application so the old process does not keep running.
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                }
            }
        }
    }
}
