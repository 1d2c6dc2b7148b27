// Stand-in for ComponentOne's C1.WPF.C1Chart.DataSeries: one series of a chart, a plain WPF
// element (Tag, Visibility and the mouse events come from FrameworkElement) with the line and
// symbol settings the configurator sets. It draws nothing itself.
using System.Windows;

namespace C1.WPF.C1Chart
{
    public class DataSeries : FrameworkElement
    {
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
    }
}
