// Stand-in for ComponentOne's C1.WPF.C1Chart.DataSeries: one series of a chart, a plain WPF
// element (Tag, Visibility and the mouse events come from FrameworkElement) with the line and
// symbol settings the configurator sets. ValueBinding picks its value from each item of the
// chart data's ItemsSource; the series draws those values as one plain polyline across its
// width, scaled from its own lowest value (bottom) to its highest (top), ConnectionStrokeThickness
// wide. It draws no axes, symbols or tooltips.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    public class DataSeries : FrameworkElement
    {
        // Holds one item's value while it is read through ValueBinding.
        private static readonly DependencyProperty PointValueProperty = DependencyProperty.RegisterAttached(
            "PointValue", typeof(object), typeof(DataSeries));

        public static readonly DependencyProperty ConnectionStrokeThicknessProperty = DependencyProperty.Register(
            nameof(ConnectionStrokeThickness), typeof(double), typeof(DataSeries),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SymbolStrokeThicknessProperty = DependencyProperty.Register(
            nameof(SymbolStrokeThickness), typeof(double), typeof(DataSeries),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SymbolSizeProperty = DependencyProperty.Register(
            nameof(SymbolSize), typeof(Size), typeof(DataSeries),
            new FrameworkPropertyMetadata(new Size(5, 5), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty PointTooltipTemplateProperty = DependencyProperty.Register(
            nameof(PointTooltipTemplate), typeof(DataTemplate), typeof(DataSeries),
            new FrameworkPropertyMetadata(null));

        public double ConnectionStrokeThickness
        {
            get { return (double)GetValue(ConnectionStrokeThicknessProperty); }
            set { SetValue(ConnectionStrokeThicknessProperty, value); }
        }

        public double SymbolStrokeThickness
        {
            get { return (double)GetValue(SymbolStrokeThicknessProperty); }
            set { SetValue(SymbolStrokeThicknessProperty, value); }
        }

        public Size SymbolSize
        {
            get { return (Size)GetValue(SymbolSizeProperty); }
            set { SetValue(SymbolSizeProperty, value); }
        }

        public DataTemplate PointTooltipTemplate
        {
            get { return (DataTemplate)GetValue(PointTooltipTemplateProperty); }
            set { SetValue(PointTooltipTemplateProperty, value); }
        }

        public Binding ValueBinding { get; set; }

        /// <summary>
        /// The chart data whose ItemsSource the series plots; set by the chart that shows it.
        /// </summary>
        internal ChartData Data { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Data == null || Data.ItemsSource == null || ValueBinding == null)
                return;
            var values = Data.ItemsSource.Cast<object>().Select(ValueOf).ToList();
            if (values.Count < 2)
                return;
            var min = values.Min();
            var span = values.Max() - min;
            if (span == 0)
                span = 1;
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                for (var i = 0; i < values.Count; i++)
                {
                    var point = new Point(i * RenderSize.Width / (values.Count - 1),
                        RenderSize.Height * (1 - (values[i] - min) / span));
                    if (i == 0)
                        context.BeginFigure(point, false, false);
                    else
                        context.LineTo(point, true, false);
                }
            }
            drawingContext.DrawGeometry(null, new Pen(Brushes.Black, ConnectionStrokeThickness), geometry);
        }

        private double ValueOf(object item)
        {
            var probe = new DependencyObject();
            BindingOperations.SetBinding(probe, PointValueProperty,
                new Binding { Path = ValueBinding.Path, Converter = ValueBinding.Converter, Source = item });
            return Convert.ToDouble(probe.GetValue(PointValueProperty), CultureInfo.InvariantCulture);
        }
    }
}
