// Stand-in for ComponentOne's chart data holder (C1.WPF.C1Chart): the series of a chart and the
// items they plot. In XAML the series are written as its content; the configurator enumerates
// Children as DataSeries. ItemsSource holds one item per point; each series takes its value from
// an item through its ValueBinding. A new ItemsSource, or a change announced by it, redraws the
// series. The chart makes it a logical child, so a binding on ItemsSource sees the chart's
// DataContext.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
    [ContentProperty(nameof(Children))]
    public class ChartData : FrameworkContentElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(ChartData),
            new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public ObservableCollection<DataSeries> Children { get; } = new ObservableCollection<DataSeries>();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var data = (ChartData)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (oldItems != null)
                oldItems.CollectionChanged -= data.OnItemsChanged;
            if (newItems != null)
                newItems.CollectionChanged += data.OnItemsChanged;
            data.Redraw();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw();
        }

        private void Redraw()
        {
            foreach (var series in Children)
                series.InvalidateVisual();
        }
    }
}
