/*
 * Code-behind for the plot settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for PlotSettingsControl.xaml
    /// </summary>
    public partial class PlotSettingsControl : UserControl
    {
        public PlotSettingsControl()
        {
            InitializeComponent();
        }
    }
}
