/*
 * Asks the user to confirm before editing the serial number text box, once per visible period of
 * the control. The flag bTextch is set by the visibility handler when the control is shown and
 * cleared when it is hidden. The KeyDown handler on TextBoxSerial shows an OK/Cancel warning while
 * the flag is set.
 */
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaktionslogik für UnitTypeSettingsControl.xaml
    /// </summary>
    public partial class UnitTypeSettingsControl : UserControl
    {
        /// <summary>
        /// The field initializer value is overwritten in the constructor, so the effective start
        /// state is false.
        /// </summary>
        bool bTextch = true;

        public UnitTypeSettingsControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, so no prompt is due until the first IsVisibleChanged
            // reports the control visible.
            bTextch = false;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(UnitTypeSettingsControl_IsVisibleChanged);
            TextBoxSerial.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Trace: after the control is shown, the first key prompts. Cancel leaves the flag
            // true, so the next key prompts again. OK clears the flag, and later keys pass without
            // a prompt until the control is hidden and shown again.
            if (bTextch)
            {
                var result = CustomMessageBox.Show(Properties.Resources.Message_change_serial_number, Properties.Resources.Splash_WarningMessageWindowTitle,
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        {
                            // Marks the routed KeyDown event handled, so later handlers of this
                            // event skip it; the flag stays true.
                            e.Handled = true;
                            break;
                        }
                    // Any result other than Cancel, including OK, is treated as consent.
                    default:
                        {
                            bTextch = false;
                            e.Handled = false;
                            break;
                        }
                }
            }
        }

        public void UnitTypeSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                bTextch = true;
            }
            else
            {
                bTextch = false;
            }
        }
    }
}
