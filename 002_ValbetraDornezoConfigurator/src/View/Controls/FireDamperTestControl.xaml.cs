/*
 * Shows a five-step fire damper test as five step views and highlights the one matching the view
 * model's current step. Captions come from resources at construction. When the data context
 * changes, the control moves its Stepped subscription from the old FireDamperTestViewModel to the
 * new one and refreshes the highlight at once, then again on each Stepped event.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for FireDamperTestControl.xaml
    /// </summary>
    public partial class FireDamperTestControl : UserControl
    {
        public FireDamperTestControl()
        {
            InitializeComponent();

            // The step views are created by InitializeComponent, and each creates its own view
            // model, so Message can only be set after that call.
            this.step1.ViewModel.Message = Properties.Resources.FireDamperTest_Step1;
            this.step2.ViewModel.Message = Properties.Resources.FireDamperTest_Step2;
            this.step3.ViewModel.Message = Properties.Resources.FireDamperTest_Step3;
            this.step4.ViewModel.Message = Properties.Resources.FireDamperTest_Step4;
            this.step5.ViewModel.Message = Properties.Resources.FireDamperTest_Step5;

            this.DataContextChanged += FireDamperTestControlDataContextChanged;
        }

        private void FireDamperTestControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous view model stops it from moving the highlight after it has
            // been replaced.
            var oldViewModel = e.OldValue as FireDamperTestViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.Stepped -= Stepped;
            }

            // A null or non-matching context leaves the control with no subscription and the
            // highlight unchanged.
            if (this.ViewModel == null)
            {
                return;
            }

            this.ViewModel.Stepped += Stepped;

            // Called once directly so the highlight matches the new view model's step without
            // waiting for its next event.
            Stepped();
        }

        private void Stepped()
        {
            this.SetStepView(this.ViewModel.Step);
        }

        private FireDamperTestViewModel ViewModel
        {
            get { return this.DataContext as FireDamperTestViewModel; }
        }

        /// <summary>
        /// All five flags are cleared first so at most one step is current; a step value outside
        /// Step1 to Step5 leaves none highlighted.
        /// </summary>
        private void SetStepView(FireDamperTestStep step)
        {
            this.step1.ViewModel.IsCurrent = false;
            this.step2.ViewModel.IsCurrent = false;
            this.step3.ViewModel.IsCurrent = false;
            this.step4.ViewModel.IsCurrent = false;
            this.step5.ViewModel.IsCurrent = false;
            switch (step)
            {
                case FireDamperTestStep.Step1:
                    this.step1.ViewModel.IsCurrent = true;
                    break;
                case FireDamperTestStep.Step2:
                    this.step2.ViewModel.IsCurrent = true;
                    break;
                case FireDamperTestStep.Step3:
                    this.step3.ViewModel.IsCurrent = true;
                    break;
                case FireDamperTestStep.Step4:
                    this.step4.ViewModel.IsCurrent = true;
                    break;
                case FireDamperTestStep.Step5:
                    this.step5.ViewModel.IsCurrent = true;
                    break;
            }
        }
    }
}
