/*
 * Code-behind for the bypass settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for BypassSettingsControl.xaml
    /// </summary>
    public partial class BypassSettingsControl : UserControl
    {
        public BypassSettingsControl()
        {
            InitializeComponent();
        }
    }
}
