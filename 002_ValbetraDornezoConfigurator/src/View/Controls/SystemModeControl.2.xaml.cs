/*
 * Forwards clicks on its C1 split button to the OnClick method of the data context when that
 * context is a SplButtonViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Helpers;
using Valbetra.Dornezo.Configurator.ViewModels;
using C1.WPF;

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

            this.c1SplitButton1.Click += C1SplitButton1Click;
        }

        private SplButtonViewModel ViewModel
        {
            get { return this.DataContext as SplButtonViewModel; }
        }
        /// <summary>
        /// The view model is read at click time, so a context set after construction is honored; a
        /// null or other context makes the click do nothing.
        /// </summary>
        private void C1SplitButton1Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                viewModel.OnClick();
            }
        }
    }
}
