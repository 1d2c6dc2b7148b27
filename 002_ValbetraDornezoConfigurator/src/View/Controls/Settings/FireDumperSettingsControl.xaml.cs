/*
 * Code-behind for the fire damper settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for FireDumperSettingsControl.xaml
    /// </summary>
    public partial class FireDumperSettingsControl : UserControl
    {
        public FireDumperSettingsControl()
        {
            InitializeComponent();
        }
    }
}
