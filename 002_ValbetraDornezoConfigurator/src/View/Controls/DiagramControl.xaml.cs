/*
 * Code-behind for the diagram control that takes its view model from DataContext and reacts to it.
 * When DataContext changes, the handler detaches from the previous DiagramViewModel and attaches
 * to the new one, storing it in diagramVm. Every PropertyChanged then reruns one handler that sets
 * CO2 or VOC tooltips and enables the three level indicators according to CO2Value. A mouse-down
 * on the fan border asks the view model to raise the fan value.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Resources;
using System.Security;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for DiagramControl.xaml
    /// </summary>
    public partial class DiagramControl : UserControl
    {
        DiagramViewModel diagramVm;
        /// <summary>
        /// Thresholds for the level indicators: above 600 enables only Co2Level3, from 800 also
        /// Co2Level2, and from 1200 all three.
        /// </summary>
        uint levelBoard1 = 600;
        uint levelBoard2 = 800;
        uint levelBoard3 = 1200;
        
        public DiagramControl()
        {
            InitializeComponent();
            this.DataContextChanged += new
            DependencyPropertyChangedEventHandler(DiagramControl_DataContextChanged);
            Borderfan.AddHandler(MouseDownEvent, new MouseButtonEventHandler(Chart_MouseDown));
        }

        private void Chart_MouseDown(object sender, MouseButtonEventArgs args)
        {
            // Only clicks whose original source is the Border raise the fan level. Its Transparent
            // background keeps it hit-testable, and the fan number inside it is not hit-testable,
            // so clicks on the number reach the Border too.
            if (args.OriginalSource is Border)
            {
                // DataContext is read again at click time, so the click reaches whichever view
                // model is current, and without a DiagramViewModel the click is ignored.
                diagramVm = this.DataContext as DiagramViewModel;
                if (diagramVm != null)
                {
                    diagramVm.UpFanValue();
                }
            }
        }

        private void DiagramControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DiagramViewModel oldVm = e.OldValue as DiagramViewModel;
            if (oldVm != null)
            {
                // Detaching first keeps a replaced view model from still updating this control and
                // from holding it alive through the subscription.
                oldVm.PropertyChanged -= DiagramVm_PropertyChanged;
            }
            diagramVm = this.DataContext as DiagramViewModel;
            if (diagramVm != null)
            {
                diagramVm.PropertyChanged += new
                                         PropertyChangedEventHandler(DiagramVm_PropertyChanged);
            }
        }
       
        private void DiagramVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
            // The property name is not checked, so any change refreshes tooltips and indicators
            // together; diagramVm here is the field set when DataContext changed.
            if(!diagramVm.IsCo2)
            {
                Co2Icon.ToolTip = Properties.Resources.Diagram_VOCLevelsHint;
                Co2Value.ToolTip = Properties.Resources.Diagram_VOCValueHint;
            }
            else
            {
                Co2Icon.ToolTip = Properties.Resources.Diagram_CO2LevelsHint;
                Co2Value.ToolTip = Properties.Resources.Diagram_CO2ValueHint;
            }
            
            // Example: 700 enables only level 3, and 1000 enables levels 2 and 3; exactly 600
            // fails the strict lower bound and falls to the last branch, which disables all three.
            if (diagramVm.CO2Value > levelBoard1 && diagramVm.CO2Value < levelBoard2)
            {
                Co2Level1.IsEnabled = false;
                Co2Level2.IsEnabled = false;
                Co2Level3.IsEnabled = true;
            }
            else if (diagramVm.CO2Value >= levelBoard2 && diagramVm.CO2Value < levelBoard3)
            {
                Co2Level1.IsEnabled = false;
                Co2Level2.IsEnabled = true;
                Co2Level3.IsEnabled = true;
            }
            else if (diagramVm.CO2Value >= levelBoard3)
            {
                Co2Level1.IsEnabled = true;
                Co2Level2.IsEnabled = true;
                Co2Level3.IsEnabled = true;
            }
            else 
            {
                Co2Level1.IsEnabled = false;
                Co2Level2.IsEnabled = false;
                Co2Level3.IsEnabled = false;
            }
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
