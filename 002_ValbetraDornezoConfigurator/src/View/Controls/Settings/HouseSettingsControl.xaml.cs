/*
 * Code-behind for the house settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for HouseSettingsControl.xaml
    /// </summary>
    public partial class HouseSettingsControl : UserControl
    {
        public HouseSettingsControl()
        {
            InitializeComponent();
        }
    }
}
