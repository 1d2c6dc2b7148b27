/*
 * Highlights one of three bordered regions of the control in response to the view model's Selected
 * event. Setting ViewModel makes it the DataContext and subscribes to that event. Each event first
 * clears all three borders, then thickens the one that matches the selection, and leaves all three
 * plain for None.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Interaction logic for AirFlowControl.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class AirFlowControl : UserControl
    {
        public AirFlowControl()
        {
            this.InitializeComponent();
        }
        public AirFlowViewModel ViewModel
        {
            get { return DataContext as AirFlowViewModel; }
            set
            {
                DataContext = value;
                // Each assignment adds another subscription to the given view model's Selected
                // event.
                value.Selected += afvm_Selected;
            }
        }

        private void afvm_Selected(AirFlowSelection obj)
        {
            // All borders are reset first, so at most one highlight remains after the selection
            // changes.
            this.ClearStyle(this.BrdImage);
            this.ClearStyle(this.BrdPair);
            this.ClearStyle(this.BrdSpeed);
           
            switch (obj)
            {
                case AirFlowSelection.Image:
                    this.SetStyle(this.BrdImage);
                    break;
                case AirFlowSelection.Pair:
                    this.SetStyle(this.BrdPair);
                    break;
                case AirFlowSelection.Speed:
                    this.SetStyle(this.BrdSpeed);
                    break;
                case AirFlowSelection.None:
                    
                    break;
                default:
                    // Any value other than the four handled members raises
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException("obj");
            }
        }

        private void ClearStyle(Border brdr)
        {
            brdr.BorderThickness = new Thickness(0, 0, 0, 0);
            brdr.Margin = new Thickness(0, 0, 0, 0);
        }

        private void SetStyle(Border brdr)
        {
            brdr.BorderThickness = new Thickness(5);
            // The -5 margin grows the border outward by the same 5 units its thickness takes, so
            // the content keeps its size and position while the frame is drawn around it.
            brdr.Margin = new Thickness(-5);
        }
    }
}
