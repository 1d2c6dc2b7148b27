using System.Windows;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>
    /// Interaction logic for ConfiguratorWindow.xaml
    /// </summary>
    public partial class ConfiguratorWindow : Window, IConfiguratorView
    {
        public ConfiguratorWindow()
        {
            InitializeComponent();
            // ConfiguratorViewModel builds a second, never shown window for its dispatcher; that
            // window would keep the application running after this one closes.
            Closed += (sender, args) => Application.Current.Shutdown();
        }

        public void SetViewModel(IConfiguratorViewModel vm)
        {
            DataContext = vm;
        }
    }
}
