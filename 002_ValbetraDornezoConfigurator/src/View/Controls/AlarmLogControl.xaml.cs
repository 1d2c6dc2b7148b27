/*
 * Code-behind for the alarm log view that only initializes its XAML-defined components; its
 * selection-changed and loaded handlers take no action.
 */
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;


namespace Valbetra.Dornezo.Configurator.View.Controls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    /// <summary>
    /// Interaction logic for AlarmLogControl.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AlarmLogControl
    {
        public AlarmLogControl()
        {
            this.InitializeComponent();

           
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
