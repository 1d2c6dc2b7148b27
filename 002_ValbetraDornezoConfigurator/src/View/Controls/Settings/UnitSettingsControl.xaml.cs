/*
 * Code-behind for the unit settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for UnitSettingsControl.xaml
    /// </summary>
    public partial class UnitSettingsControl : UserControl
    {
        public UnitSettingsControl()
        {
            InitializeComponent();
        }
    }
}
