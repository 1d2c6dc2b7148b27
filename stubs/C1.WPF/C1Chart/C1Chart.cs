// Stand-in for ComponentOne's C1.WPF.C1Chart.C1Chart: a plain control that holds a ChartData
// (its XAML content, kept as a logical child so its bindings see the DataContext) and lays its
// series out on top of each other over the whole chart, so they take part in layout, visibility,
// mouse input and rendering (Export.SaveImage). Each series draws its own curve (DataSeries).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    [ContentProperty(nameof(Data))]
    public class C1Chart : Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            nameof(Data), typeof(ChartData), typeof(C1Chart),
            new FrameworkPropertyMetadata(null, OnDataChanged));

        private readonly Grid host = new Grid();

        public C1Chart()
        {
            AddLogicalChild(host);
            AddVisualChild(host);
        }

        public ChartData Data
        {
            get { return (ChartData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return (Data == null ? new object[] { host } : new object[] { host, Data }).GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return host;
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (C1Chart)d;
            var oldData = e.OldValue as ChartData;
            var newData = e.NewValue as ChartData;
            if (oldData != null)
            {
                oldData.Children.CollectionChanged -= chart.OnSeriesChanged;
                chart.RemoveLogicalChild(oldData);
            }
            if (newData != null)
            {
                newData.Children.CollectionChanged += chart.OnSeriesChanged;
                chart.AddLogicalChild(newData);
            }
            chart.ShowSeries();
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSeries();
        }

        private void ShowSeries()
        {
            host.Children.Clear();
            if (Data == null)
                return;
            foreach (var series in Data.Children)
            {
                series.Data = Data;
                host.Children.Add(series);
            }
        }
    }
}
