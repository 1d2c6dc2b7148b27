using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for NightModeControl.xaml
    /// </summary>
    public partial class NightModeControl : UserControl
    {
        /// <summary>
        /// Loads its XAML and adds no behaviour of its own.
        /// </summary>
        public NightModeControl()
        {
            InitializeComponent();
        }
    }
}
