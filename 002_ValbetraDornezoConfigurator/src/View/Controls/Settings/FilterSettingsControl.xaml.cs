/*
 * Code-behind for the filter settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for FilterSettingsControl.xaml
    /// </summary>
    public partial class FilterSettingsControl : UserControl
    {
        public FilterSettingsControl()
        {
            InitializeComponent();
        }
    }
}
