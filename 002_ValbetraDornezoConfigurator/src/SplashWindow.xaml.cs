/*
 * Code-behind for the splash window: it takes its view model as DataContext and closes itself when
 * that view model raises HideWindow.
 */
using System.Windows;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window, ISplashView
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
        public ISplashViewModel ViewModel => (ISplashViewModel)DataContext;

        public void SetViewModel(ISplashViewModel vm)
        {
            // The previous view model's handler is removed before the swap, so a replaced view
            // model can no longer close this window; passing null just detaches it.
            ISplashViewModel viewModel = DataContext as ISplashViewModel;

            if (viewModel != null)
            {
                viewModel.HideWindow -= HideWindow;
            }
            DataContext = vm;
            viewModel = DataContext as ISplashViewModel;

            if (viewModel != null)
            {
                viewModel.HideWindow += HideWindow;
            }
        }
        void HideWindow()
        {
            Close();
        }
    }    
}
