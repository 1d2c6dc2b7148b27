/*
 * Code-behind for the week program settings control. It forwards a routed command to the week
 * program editor's SetSpeedCommand, and it calls WeekProgramEditorSet4Hours on the view model
 * whenever visibility changes. Both handlers act only when the data context is a SettingsViewModel
 * with a non-null WeekProgramEditorViewModel; otherwise they do nothing.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaktionslogik für WeekProgramSettingsControl.xaml
    /// </summary>
    public partial class WeekProgramSettingsControl : UserControl
    {
        public WeekProgramSettingsControl()
        {
            InitializeComponent();
            this.IsVisibleChanged += WeekProgramSettingsControl_IsVisibleChanged;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var viewmodel = this.DataContext as SettingsViewModel;
            if (viewmodel != null && viewmodel.WeekProgramEditorViewModel != null)
            {
                // The command parameter is passed through unchanged, so whatever value the command
                // source supplied reaches SetSpeedCommand.
                viewmodel.WeekProgramEditorViewModel.SetSpeedCommand.Execute(e.Parameter);
            }
        }
        public void WeekProgramSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewmodel = this.DataContext as SettingsViewModel;
            if (viewmodel != null && viewmodel.WeekProgramEditorViewModel != null)
            {
                // e.NewValue is not consulted, so this call runs both when the control is shown
                // and when it is hidden.
                viewmodel.WeekProgramEditorSet4Hours();
            }
        }

        private void WeekProgramEditor_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
