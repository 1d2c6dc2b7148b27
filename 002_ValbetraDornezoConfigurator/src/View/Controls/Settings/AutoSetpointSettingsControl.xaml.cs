/*
 * Hosts the auto setpoint settings view defined in XAML; the constructor subscribes to
 * IsVisibleChanged, and both that handler and the Loaded handler have empty bodies, so the
 * code-behind adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls.Settings
{
    /// <summary>
    /// Логика взаимодействия для AutoSetpointSettingsControl.xaml
    /// </summary>
    public partial class AutoSetpointSettingsControl : UserControl
    {
        public AutoSetpointSettingsControl()
        {
            InitializeComponent();
            IsVisibleChanged += AutoSetpointSettingsControl_IsVisibleChanged;
        }

        public void AutoSetpointSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
