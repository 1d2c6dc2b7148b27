/*
 * Code-behind for the preheat test view; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for PreheatTestControl.xaml
    /// </summary>
    public partial class PreheatTestControl : UserControl
    {
        public PreheatTestControl()
        {
            InitializeComponent();
        }
    }
}
