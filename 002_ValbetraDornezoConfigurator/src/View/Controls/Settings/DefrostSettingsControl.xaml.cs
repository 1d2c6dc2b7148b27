/*
 * Code-behind for the defrost settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for DefrostSettingsControl.xaml
    /// </summary>
    public partial class DefrostSettingsControl : UserControl
    {
        public DefrostSettingsControl()
        {
            InitializeComponent();
        }
    }
}
