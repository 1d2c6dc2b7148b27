/*
 * Shows one step of a multi-step test. It creates its own StepInfoViewModel with a default
 * caption, so a parent can set Message and IsCurrent through the ViewModel property right after
 * construction.
 */
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for StepInfoView.xaml
    /// </summary>
    public partial class StepInfoView : UserControl
    {
        public StepInfoView()
        {
            InitializeComponent();

            this.DataContext = new StepInfoViewModel()
            {
                Message = Properties.Resources.StepInfoView_DefaultCaption
            };
        }

        public StepInfoViewModel ViewModel
        {
            get { return this.DataContext as StepInfoViewModel; }
        }
    }
}
