/*
 * Forwards clicks on the control's split button to whichever SplButtonViewModel is the current
 * DataContext, and does nothing when the DataContext is null or some other type.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for SystemModeControl.xaml
    /// </summary>
    public partial class SystemModeControl : UserControl
    {
        public SystemModeControl()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, which creates the button field.
            C1SplitButton1.Click += new RoutedEventHandler(C1SplitButton1Click);
        }

        private SplButtonViewModel ViewModel
        {
            // Read on every click, so a rebound DataContext takes effect with no resubscribing.
            get { return this.DataContext as SplButtonViewModel; }
        }


        private void C1SplitButton1Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.OnClick();
        }
    }
}
