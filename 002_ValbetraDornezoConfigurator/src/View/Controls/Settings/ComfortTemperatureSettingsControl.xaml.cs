/*
 * Code-behind for the comfort temperature settings panel; it only loads the XAML layout through
 * InitializeComponent, with nothing else.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ComfortTemperatureSettingsControl.xaml
    /// </summary>
    public partial class ComfortTemperatureSettingsControl : UserControl
    {
        public ComfortTemperatureSettingsControl()
        {
            InitializeComponent();
        }
    }
}
