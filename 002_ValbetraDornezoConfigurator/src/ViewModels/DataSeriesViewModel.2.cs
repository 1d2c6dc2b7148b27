/*
 * Ties one trend to the chart axis it is drawn on and to its chart DataSeries. When the trend
 * raises Taken, the series is shown or hidden, and untaking it also clears the selection.
 * Selection changes only through TikeTrand, which toggles IsSelected; each change raises
 * SelectChanged before the property notification.
 */
using C1.WPF.C1Chart;
using System;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DataSeriesViewModel : ViewModelLocal
    {
        private readonly AxisViewModel axis;
        private readonly TrandViewModel trand;
        private bool isSelected;

        public DataSeriesViewModel(AxisViewModel axis, TrandViewModel trand)
        {
            this.axis = axis;

            this.trand = trand;
            this.trand.Taken += TrandTaken;

            this.isSelected = false;
        }


        /// <summary>
        /// View must be assigned before the trend first raises Taken, since it is used here without
        /// a check.
        /// </summary>
        private void TrandTaken(bool obj)
        {
            View.Visibility = obj ? Visibility.Visible : Visibility.Hidden;

            if (!obj)
            {
                if (IsSelected)
                {
                    IsSelected = false;
                }
            }
        }

        public AxisViewModel Axis { get { return axis; } }

        public DataSeries View { get; set; }

        public TrandViewModel Trand { get { return trand; } }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            private set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnSelectChanged();
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public void TikeTrand()
        {
            this.IsSelected = !this.IsSelected;
        }


        public event Action<DataSeriesViewModel> SelectChanged;

        private void OnSelectChanged()
        {
            if (SelectChanged != null)
            {
                SelectChanged(this);
            }
        }
    }
}
