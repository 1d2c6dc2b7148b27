/*
 * Keeps the settings tab control in step with the bound settings view model: each time the view
 * model reports a part change, the tab whose Tag equals the part's CitizenId is selected.
 * Selecting a part can also prompt a message for the external override or week program part, and
 * it shows or hides the reset controls depending on the part. The PartChanged subscription moves
 * from the old view model to the new one on each DataContext change.
 */
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Логика взаимодействия для SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            InitializeComponent();
            this.DataContextChanged += this.SettingsControlDataContextChanged;
            this.IsVisibleChanged += this.SettingsControl_IsVisibleChanged;
        }        

        public void SettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is SettingsViewModel && ((bool)e.NewValue))
            {
                int index = this.TabCtrlSettings.SelectedIndex;
            }
            return;
        }

        /// <summary>
        /// Scans all tabs rather than stopping at the first match, so every tab whose Tag matches
        /// is selected and processed; items that are not TabItem are skipped.
        /// </summary>
        private void PartChanged(SettingPartViewModel obj)
        {
            foreach (object item in this.TabCtrlSettings.Items)
            {
                TabItem ti = item as TabItem;
                {
                    if (ti != null && (CitizenId)ti.Tag == obj.Id)
                    {
                        ti.IsSelected = true;

                        if (obj.Id == CitizenId.SettingExternalOverride)
                        {
                            ExternalOverrideSettingsViewModel extvm = obj as ExternalOverrideSettingsViewModel;

                            // The message appears when either digital input is set to fan step
                            // zero or fan step four.
                            if ((extvm.DI1.Selected.Value.Equals(DigitalInput1Kind.FanStepZero) ||
                                extvm.DI1.Selected.Value.Equals(DigitalInput1Kind.FanStepFour)) ||
                                (extvm.DI2.Selected.Value.Equals(DigitalInput2Kind.FanStepZero) ||
                                extvm.DI2.Selected.Value.Equals(DigitalInput2Kind.FanStepFour)))
                            {
                                extvm.ShowMessage(null);
                            }
                        }
                        if (obj.Id == CitizenId.SettingWeekProg11)
                        {
                            SettingsViewModel svm = this.DataContext as SettingsViewModel;
                            if (svm != null)
                            {
                                svm.WeekProgramShowMessage();
                            }
                        }

                        // These four parts hide the reset button and its border, and every other
                        // part shows them again, so their state follows the last selected part.
                        if (obj.Id == CitizenId.SettingUnitSettings 
                            || obj.Id == CitizenId.SettingDefrost
                            || obj.Id == CitizenId.SettingFireDumper
                            || obj.Id == CitizenId.SettingComfortTemperature)
                        {
                            ResetSettings.Visibility = System.Windows.Visibility.Hidden;
                            BorderSettings.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            ResetSettings.Visibility = System.Windows.Visibility.Visible;
                            BorderSettings.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }

        private void SettingsControlDataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Subscribing to the new view model and unsubscribing from the old one keeps a
            // replaced view model from still driving tab selection here.
            var svm = e.NewValue as ISettingsViewModel;
            if (svm != null)
            {
                svm.PartChanged += this.PartChanged;
            }

            var vmDeep = e.OldValue as ISettingsViewModel;
            if (vmDeep != null)
            {
                vmDeep.PartChanged -= this.PartChanged;
            }
        }
    }
}
