/*
 * Code-behind for the date and time settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for DateTimeSettingsControl.xaml
    /// </summary>
    public partial class DateTimeSettingsControl : UserControl
    {
        public DateTimeSettingsControl()
        {
            InitializeComponent();
        }
    }
}
