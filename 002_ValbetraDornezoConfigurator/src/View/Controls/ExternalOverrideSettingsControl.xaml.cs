/*
 * Code-behind for the external override settings control. Each time the control becomes visible,
 * it sets the IsVisibleMessage flag of both the DI1 and DI2 entries of its view model back to
 * true. The constructor also creates a thread-pool timer bound to ShowMessage, and subscribes the
 * visibility handler.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    public partial class ExternalOverrideSettingsControl : UserControl
    {
        private Timer stateTimer;
        private bool isVisibleMessage = true;

        public ExternalOverrideSettingsControl()
        {
            InitializeComponent();
            TimerCallback kitchenCallback = new TimerCallback(ShowMessage);

            // Both the due time and the period are Timeout.Infinite, so the timer is created
            // disabled. ShowMessage runs only if the timer is later started through Change.
            stateTimer = new Timer(kitchenCallback, null, Timeout.Infinite, Timeout.Infinite);
            this.IsVisibleChanged += ExternalOverrideSettingsControl_IsVisibleChanged;
        }

        public void ExternalOverrideSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as cast yields null for any other data context, including none, so in that case
            // neither flag is touched.
            var viewmodel = DataContext as ExternalOverrideSettingsViewModel;
            if (viewmodel != null)
            {
                var visible = (bool)e.NewValue;
                // Only the switch to visible sets the flags; hiding the control leaves them as
                // they are.
                if (visible)
                {
                    viewmodel.DI1.IsVisibleMessage = true;
                    viewmodel.DI2.IsVisibleMessage = true;
                }
            }
        }

        private void ShowMessage(Object sender)
        {
        }
    }

}
