/*
 * Keeps the selected tab in step with the test view model: it listens to PartChanged on whichever
 * ITestViewModel is the data context and selects the tab whose Tag holds the part's Id.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for TestControl.xaml
    /// </summary>
    public partial class TestControl : UserControl
    {
        public TestControl()
        {
            InitializeComponent();

            this.DataContextChanged += TestControlDataContextChanged;
        }

        /// <summary>
        /// Hooks the new view model before unhooking the old one, so events from a replaced view
        /// model no longer reach this control.
        /// </summary>
        private void TestControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tvm = e.NewValue as ITestViewModel;
            if (tvm != null)
            {
                tvm.PartChanged += PartChanged;
            }
            var otvm = e.OldValue as ITestViewModel;
            if (otvm != null)
            {
                otvm.PartChanged -= PartChanged;
            }
        }

        /// <summary>
        /// Non-TabItem items are skipped, and each TabItem's Tag must be a CitizenId or the cast
        /// throws. If no tag matches, the current selection stays as it is.
        /// </summary>
        private void PartChanged(TestPartViewModel obj)
        {
            foreach (var item in this.tabCtrlTests.Items)
            {
                var tabItem = item as TabItem;
                if (tabItem != null)
                {
                    var id = (CitizenId) tabItem.Tag;
                    if (id == obj.Id)
                    {
                        tabItem.IsSelected = true;
                    }
                }
            }
        }
    }
}
