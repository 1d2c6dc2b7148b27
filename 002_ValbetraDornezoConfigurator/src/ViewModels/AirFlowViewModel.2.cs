/*
 * Keeps two linked chart values, flow and pressure, in step through a FlowPressureConverter and
 * the current FlowPressureTable, and holds display settings for a fan curve chart. When either
 * ScopeViewModel changes, its handler computes the other value from the table. SetConvertTable
 * resets both ranges and values to the table's bounds. Speed changes are debounced by a
 * DispatcherTimer: each set of Speed restarts the timer, and SpeedChanged is raised with the
 * latest speed only when the timer ticks. SetSelected just forwards a curve selection to
 * subscribers of Selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представлений вентиляторов. Строит графи кривой давления.
    /// </summary>
    [Localizable(true)]
    public class AirFlowViewModel : ViewModelLocal
    {
        #region Атрибуты (поля)

        private readonly FlowPressureConverter converter;

        private readonly ScopeViewModel flow;
        private readonly ScopeViewModel pressure;
        /// <summary>
        /// Debounce timer for Speed. It is started in the constructor, so SpeedChanged is raised
        /// once about 1.5 s after construction even if Speed is never set.
        /// </summary>
        private readonly DispatcherTimer timer;

        private string imagePath;
        private bool speedEnabled;
        private double speed;
        private double speedmax;
        private double speedmin;
        private bool showPresureDrop = true;
        /// <summary>
        /// Lookup table for both conversions. It is set only through SetConvertTable and read by
        /// the two ValueChanged handlers.
        /// </summary>
        private FlowPressureTable table;
        private string title;

        #endregion // поля

        public AirFlowViewModel()
        {
            this.converter = new FlowPressureConverter();

            this.flow = new ScopeViewModel();
            this.pressure = new ScopeViewModel();

            // The handlers are attached before SetConvertTable runs, so any ValueChanged raised
            // while that method resets the values is already handled.
            this.flow.ValueChanged += this.FlowValueChanged;
            this.pressure.ValueChanged += this.PressureValueChanged;

            this.SetConvertTable(FlowPressureTable.Default);

            // The interval is 1 s 500 ms. IsEnabled = true starts the timer at once; Tick is
            // attached on the next line, long before the first tick is due.
            this.timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 1, 500), IsEnabled = true };
            this.timer.Tick += this.TimerTick;
        }

        /// <summary>
        /// Заголовок графика.
        /// </summary>
        public string Title
        {
            get { return this.title; }

            set
            {
                this.title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Флаг указывающий на разрешает показывать в финальном отчете сниженеия давления.
        /// </summary>
        public bool ShowPresureDrop
        {
            get { return this.showPresureDrop; }

            set
            {
                this.showPresureDrop = value;
                this.RaisePropertyChanged("ShowPresureDrop");
            }
        }

        /// <summary>
        /// Путь к растровому изображению для графика.
        /// </summary>
        public string ImagePath
        {
            get { return this.imagePath; }

            set
            {
                this.imagePath = value;
                this.RaisePropertyChanged("ImagePath");
            }
        }

        /// <summary>
        /// Включена регулировка скорости вентиляторов.
        /// </summary>
        public bool SpeedEnabled
        {
            get { return this.speedEnabled; }

            set
            {
                this.speedEnabled = value;
                this.RaisePropertyChanged("SpeedEnabled");
            }
        }

        /// <summary>
        /// Регулировка скорости вентиляторов.
        /// </summary>
        public double Speed
        {
            get { return this.speed; }

            set
            {
                this.speed = value;
                this.RaisePropertyChanged("Speed");
                // Restarts the debounce window. Setting Speed to 10, 20 and 30 less than 1.5 s
                // apart raises SpeedChanged once, with 30, 1.5 s after the last set.
                this.SpeedTake();
            }
        }

        /// <summary>
        /// Минимальная скорость вентилятора.
        /// </summary>
        [Localizable(false)]
        public double SpeedMin
        {
            get { return this.speedmin; }

            set
            {
                this.speedmin = value;
                this.RaisePropertyChanged("SpeedMin");
            }
        }

        /// <summary>
        /// Максимальная скорость вентилятора.
        /// </summary>
        [Localizable(false)]
        public double SpeedMax
        {
            get { return this.speedmax; }

            set
            {
                this.speedmax = value;
                this.RaisePropertyChanged("SpeedMax");
            }
        }

        /// <summary>
        /// Значение расхода на оси Y графика.
        /// </summary>
        public ScopeViewModel Flow
        {
            get { return this.flow; }
        }

        /// <summary>
        /// Значение давления на оси X графика.
        /// </summary>
        public ScopeViewModel Pressure
        {
            get { return this.pressure; }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping here makes the periodic DispatcherTimer act as a one-shot. It runs again
            // only when SpeedTake restarts it.
            this.timer.Stop();
            Action<double> handler = this.SpeedChanged;
            if (handler != null)
            {
                // Sends the speed field as it is at tick time, which is the last value assigned.
                handler(this.speed);
            }
        }

        /// <summary>
        /// Событие изменения скорости вентилятоа.
        /// </summary>
        public event Action<double> SpeedChanged;

        private void SpeedTake()
        {
            // Stop followed by Start resets the elapsed time, so the 1.5 s countdown always begins
            // at the latest change.
            this.timer.Stop();
            this.timer.Start();
        }

        private void PressureValueChanged(double pressValue)
        {
            // A pressure set on the chart becomes the matching flow on the current table.
            this.Flow.Value = this.converter.ConvertToFlow(this.table, pressValue);
        }

        private void FlowValueChanged(double flowValue)
        {
            // A flow set on the chart becomes the matching pressure on the current table.
            this.Pressure.Value = this.converter.ConvertToPressure(this.table, flowValue);
        }

        /// <summary>
        /// Событие запрос или восстановления кривой избранную из базы данных.
        /// </summary>
        public event Action<AirFlowSelection> Selected;

        /// <summary>
        /// Метод запроса или восстановления кривой избранную из базы данных.
        /// </summary>
        /// <param name="sel"></param>
        public void SetSelected(AirFlowSelection sel)
        {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null handler to invoke.
            Action<AirFlowSelection> handler = this.Selected;
            if (handler != null)
            {
                handler(sel);
            }
        }

        /// <summary>
        /// Установка нового набора для строения графика.
        /// </summary>
        /// <param name="newTable">Новый набор рассчётных данных.</param>
        public void SetConvertTable(FlowPressureTable newTable)
        {
            // The table is stored before the scopes change, so any conversion triggered by the new
            // values below uses the new table.
            this.table = newTable;

            // Pressure is reset before Flow. Each scope takes the table's min and max and starts
            // at the min.
            this.Pressure.Min = this.table.Min.Pressure;
            this.Pressure.Max = this.table.Max.Pressure;
            this.Pressure.Value = this.table.Min.Pressure;

            this.Flow.Min = this.table.Min.Flow;
            this.Flow.Max = this.table.Max.Flow;
            this.Flow.Value = this.table.Min.Flow;
        }
    }
}
