/*
 * Keeps a flow scope and a pressure scope in step through a conversion table, and turns bursts of
 * speed edits into one delayed notification. When either scope reports a new value, its handler
 * converts that value with the current table and writes the result into the other scope.
 * SetConvertTable swaps the table and resets both scopes to the table's range and minimum point.
 * Each Speed assignment restarts a 1.5-second DispatcherTimer, and the Tick handler stops the
 * timer and raises SpeedChanged with the latest speed. SetSelected only forwards its argument to
 * Selected subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Localizable(true)]
    public class AirFlowViewModel : ViewModelLocal
    {
        /// <summary>
        /// Debounce timer for Speed; it runs on the dispatcher thread, so Tick runs on the UI
        /// thread that owns this object.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private readonly FlowPressureConverter _converter;
        private bool _speedEnabled;
        private double _speed;
        private double _speedmax;
        private double _speedmin;

        /// <summary>
        /// Table used by both value-changed handlers; it changes only through SetConvertTable.
        /// </summary>
        private FlowPressureTable _table;
        public event Action<AirFlowSelection> Selected;
        private string _imagePath;
        private string _title;
        private bool _showPresureDrop = true;

        public AirFlowViewModel()
        {
            _converter = new FlowPressureConverter();
            Flow = new ScopeViewModel();
            Pressure = new ScopeViewModel();
            // Both handlers are subscribed before SetConvertTable runs, so the table's initial
            // values already go through the converter.
            Flow.ValueChanged += FlowValueChanged;
            Pressure.ValueChanged += PressureValueChanged;
            SetConvertTable(FlowPressureTable.Default);
            // The timer is enabled here, so a first Tick comes about 1.5 s after construction and
            // reports the current _speed even if Speed was never assigned.
            _timer = new DispatcherTimer
            {
                Interval =  new TimeSpan(0, 0, 0, 1, 500),
                IsEnabled = true
            };
            _timer.Tick += TimerTick;
        }

        public bool ShowPresureDrop
        {
            get { return _showPresureDrop; }
            set
            {
                _showPresureDrop = value;
                RaisePropertyChanged("ShowPresureDrop");
            }
        }

        public bool SpeedEnabled
        {
            get { return _speedEnabled; }
            set
            {
                _speedEnabled = value;
                RaisePropertyChanged("SpeedEnabled");
            }
        }

        public double Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                RaisePropertyChanged("Speed");
                // Raises the property change at once, but SpeedChanged is deferred until edits
                // stop for 1.5 s.
                SpeedTake();
            }
        }

        [Localizable(false)]
        public double SpeedMax
        {
            get { return _speedmax; }
            set
            {
                _speedmax = value;
                RaisePropertyChanged("SpeedMax");
            }
        }
        [Localizable(false)]
        public double SpeedMin
        {
            get { return _speedmin; }
            set
            {
                _speedmin = value;
                RaisePropertyChanged("SpeedMin");
            }
        }
        public ScopeViewModel Flow { get; private set; }
        public ScopeViewModel Pressure { get; private set; }

        public string ImagePath
        {
            get { return _imagePath; }
            set 
            {
                _imagePath = value;
                RaisePropertyChanged("ImagePath");
            }
        }

        public string Title
        {
            get { return _title; }
            set 
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Each scope gets Min and Max before Value, and both values start at the table's Min
        /// point; Pressure is set before Flow.
        /// </summary>
        public void SetConvertTable(FlowPressureTable newTable)
        {
            _table = newTable;
            Pressure.Min = _table.Min.Pressure;
            Pressure.Max = _table.Max.Pressure;
            Pressure.Value = _table.Min.Pressure;
            Flow.Min = _table.Min.Flow;
            Flow.Max = _table.Max.Flow;
            Flow.Value = _table.Min.Flow;
        }

        public void SetSelected(AirFlowSelection sel)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null invocation.
            var selected = Selected;
            if (selected != null)
                selected(sel);
        }

        private void FlowValueChanged(double flowValue)
        {
            // Pressure follows the edited flow through the current table.
            Pressure.Value = _converter.ConvertToPressure(_table, flowValue);
        }

        private void PressureValueChanged(double pressValue)
        {
            // Flow follows the edited pressure through the same table.
            Flow.Value = _converter.ConvertToFlow(_table, pressValue);
        }

        public event Action<double> SpeedChanged;

        private void SpeedTake()
        {
            // Stop then Start restarts the countdown: with Speed set at 0 s, 1 s and 2 s,
            // SpeedChanged fires once, at about 3.5 s, with the value set at 2 s.
            _timer.Stop();
            _timer.Start();
        } 

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping first makes one burst of edits give exactly one SpeedChanged, until Speed
            // is set again.
            _timer.Stop();
            var changed = SpeedChanged;
            if (changed != null)
                changed(_speed);
        }
        }
}
