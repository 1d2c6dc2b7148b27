/*
 * Code-behind for a settings user control. After loading its markup-defined content, the control
 * subscribes a handler to its own visibility changes; that handler reads the data context and the
 * new visibility value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    public partial class AutoSetpointSettingsControl : UserControl
    {
        public AutoSetpointSettingsControl()
        {
            InitializeComponent();
            this.IsVisibleChanged += AutoSetpointSettingsControl_IsVisibleChanged;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void AutoSetpointSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = DataContext;
            var visible = (bool)e.NewValue;
        }
    }
}
