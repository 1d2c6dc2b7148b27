/*
 * Code-behind for the network settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for NetworkSettingsControl.xaml
    /// </summary>
    public partial class NetworkSettingsControl : UserControl
    {
        public NetworkSettingsControl()
        {
            InitializeComponent();
        }
    }
}
