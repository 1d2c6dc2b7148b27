/*
 * Code-behind that only loads the control's XAML layout and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for BypassTestControl.xaml
    /// </summary>
    public partial class BypassTestControl : UserControl
    {
        public BypassTestControl()
        {
            InitializeComponent();


        }
    }
}
