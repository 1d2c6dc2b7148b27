/*
 * Code-behind for the demand mode view; it only loads the XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for DemandModeControl.xaml
    /// </summary>
    public partial class DemandModeControl : UserControl
    {
        public DemandModeControl()
        {
            InitializeComponent();
        }
    }
}
