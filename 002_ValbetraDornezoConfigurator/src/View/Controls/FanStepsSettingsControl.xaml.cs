/*
 * Shows a warning message box the first time a numeric box value changes after the control is
 * constructed or shown again. The isVisibleMessage flag carries this once-only state between the
 * value-change handler, which clears it, and the visibility handler, which sets it again.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows;
using System.Windows.Controls;
using C1.WPF;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaktionslogik für FanStepsSettingsControl.xaml
    /// </summary>
    public partial class FanStepsSettingsControl : UserControl
    {
        /// <summary>
        /// True while the warning is still due. It starts true, so the first value change after
        /// construction warns.
        /// </summary>
        bool isVisibleMessage = true;

        public FanStepsSettingsControl()
        {
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FanStepsSettingsControl_VisibleChanged);
        }
        /// <summary>
        /// Uses the ComponentOne PropertyChangedEventArgs of double, so it matches the value-change
        /// event of the C1NumericBox.
        /// </summary>
        private void C1NumericBox_ValueChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (isVisibleMessage)
            {
                CustomMessageBox.Show(
                            Properties.Resources.Warning_message_Userdefined_override,
                            Properties.Resources.Splash_WarningMessageWindowTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                // The flag is cleared after Show returns, whatever the result, so later value
                // changes stay silent until the control becomes visible again.
                isVisibleMessage = false;
            }
        }

        private void Userdefined_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public void FanStepsSettingsControl_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible resets the flag. For example, the sequence change, hide, show,
            // change produces two warnings, while change, change produces one.
            if ((bool)e.NewValue)
                isVisibleMessage = true;
        }
    }
}
