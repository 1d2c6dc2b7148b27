// Stand-in for ComponentOne's chart data holder (C1.WPF.C1Chart): the series of a chart. In
// XAML the series are written as its content; the configurator enumerates Children as
// DataSeries.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
    [ContentProperty(nameof(Children))]
    public class ChartData
    {
        public ObservableCollection<DataSeries> Children { get; } = new ObservableCollection<DataSeries>();
    }
}
