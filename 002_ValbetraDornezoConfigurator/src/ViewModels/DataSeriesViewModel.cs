/*
 * Binds one trend to its axis and to a chart DataSeries. When the trend's Taken event fires, it
 * shows or hides the DataSeries and clears the selection if the trend is dropped. TikeTrand
 * toggles the selection, which raises SelectChanged and then PropertyChanged.
 */
using C1.WPF.C1Chart;
using System;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DataSeriesViewModel : ViewModelLocal
    {
        #region Private fields

        private bool isSelected;

        #endregion Private fields

        #region Constructors

        public DataSeriesViewModel(AxisViewModel axis, TrandViewModel trand)
        {
            // View must be assigned before the trend raises Taken, because TrandTaken writes to
            // View.Visibility.
            Axis = axis;
            Trand = trand;
            Trand.Taken += TrandTaken;
            isSelected = false;

        }

        #endregion Constructors

        #region Public events

        public event Action<DataSeriesViewModel> SelectChanged;

        #endregion Public events

        #region Public properties

        public AxisViewModel Axis { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            // Only TikeTrand and TrandTaken change this. SelectChanged listeners run before the
            // property change is raised.
            private set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnSelectChanged();
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public DataSeries View { get; set; }

        public TrandViewModel Trand { get; }

        #endregion Public properties

        #region Public methods

        public void TikeTrand()
        {
            IsSelected = !IsSelected;
        }

        #endregion Public methods

        #region Private methods

        private void OnSelectChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the check and the call
            // cannot leave a null invocation.
            var sc = SelectChanged;
            if (sc != null)
                sc(this);
        }

        private void TrandTaken(bool obj)
        {
            // In WPF, Hidden keeps the series' layout space, whereas Collapsed would give it up.
            View.Visibility = obj ? Visibility.Visible : Visibility.Hidden;

            // A trend that is no longer taken cannot stay selected; taking it again does not
            // reselect it.
            if (!obj && IsSelected)
                IsSelected = false;
        }

        #endregion Private methods
    }
}
