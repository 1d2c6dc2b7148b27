/*
 * Code-behind for the import and export settings panel; it only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ImportExportSettingsControl.xaml
    /// </summary>
    public partial class ImportExportSettingsControl : UserControl
    {
        public ImportExportSettingsControl()
        {
            InitializeComponent();
        }
    }
}
