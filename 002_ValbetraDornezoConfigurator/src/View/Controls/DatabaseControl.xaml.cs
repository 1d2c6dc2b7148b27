using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for DatabaseControl.xaml
    /// </summary>
    public partial class DatabaseControl : UserControl
    {
        /// <summary>
        /// Loads its XAML and adds no behaviour of its own.
        /// </summary>
        public DatabaseControl()
        {
            InitializeComponent();
        }
    }
}
