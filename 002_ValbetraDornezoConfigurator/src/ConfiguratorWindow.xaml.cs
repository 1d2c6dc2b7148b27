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
        }

        public void SetViewModel(IConfiguratorViewModel vm)
        {
            DataContext = vm;
        }
    }
}
