/*
 * Links the chart's data series, declared in XAML under charData and charDataLive, to the series
 * view models of the bound IPlotViewModel's Chart and ChartLive, and mirrors their selection state
 * in the drawing. When the DataContext changes, each series is matched to its view model by the
 * integer value of the SeriesKind in its Tag, given a click handler and hidden. A click on a
 * series runs TikeTrand on the view models. Each SelectChanged from a view model then shows or
 * hides its axis, sets its trend's selection and restyles the series. The chart can also be saved
 * as an image file.
 */
using C1.WPF;
using C1.WPF.C1Chart;
using C1.WPF.C1Chart.Extended;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    ///     Логика взаимодействия для PlotControl.xaml
    /// </summary>
    public partial class PlotControl : UserControl
    {
        public PlotControl()
        {
            InitializeComponent();
            // The wiring happens on DataContext change rather than here, because the view models
            // it links to arrive only with the DataContext.
            DataContextChanged += PlotControlDataContextChanged;
        }

        private IPlotViewModel ViewModel
        {
            // Null when the DataContext is not an IPlotViewModel; only
            // PlotControlDataContextChanged checks for that.
            get { return DataContext as IPlotViewModel; }
        }

        private void child_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void child_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Relies on each Series array being indexed by SeriesKind value, the same mapping that
        /// PlotControlDataContextChanged uses.
        /// </summary>
        private void ChildMouseUp(object sender, MouseButtonEventArgs e)
        {
            var c1DataSeries = sender as DataSeries;
            var sk = (SeriesKind)c1DataSeries.Tag;

            // The same click is applied to Chart and then to ChartLive, since both hold the series
            // for a given kind at the same index.
            for (var i = 0; i < ViewModel.Chart.Series.Length; i++)
            {
                var series = ViewModel.Chart.Series[i];
                if (series == null)
                {
                    continue;
                }

                // TikeTrand runs on the clicked kind and on every other non-null series that is
                // currently selected; for example, clicking kind 2 while kind 5 is selected calls
                // TikeTrand on both, while unselected others are left alone.
                if (sk == (SeriesKind)i)
                {
                    series.TikeTrand();
                }
                else
                {
                    if (series.IsSelected)
                    {
                        series.TikeTrand();
                    }
                }
            }

            for (var i = 0; i < ViewModel.ChartLive.Series.Length; i++)
            {
                var series = ViewModel.ChartLive.Series[i];
                if (series == null)
                {
                    continue;
                }

                if (sk == (SeriesKind)i)
                {
                    series.TikeTrand();
                }
                else
                {
                    if (series.IsSelected)
                    {
                        series.TikeTrand();
                    }
                }
            }
        }

        /// <summary>
        /// Offers BMP, JPEG and PNG with PNG preselected, then writes c1Chart1 to the chosen file
        /// in the format of the filter the user ended on.
        /// </summary>
        private void ExportBottonClick(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
                          {
                              FileName = "chart",
                              Filter =
                                  "Bitmap (bmp) |*.bmp|JPEG (jpg)|*.jpg;*.jpeg|PNG (png)|*.png",
                              AddExtension = true,
                              FilterIndex = 3,
                              Title = Properties.Resources.Plot_SavePlotImageDialogTitle
                          };
            var result = dlg.ShowDialog(Application.Current.MainWindow);
            // A cancelled or closed dialog yields false or null, and nothing is written.
            if (result.GetValueOrDefault())
            {
                // FilterIndex is 1-based and matches the three filter entries in order; BMP stays
                // the format for any other index.
                var imageFormat = ImageFormat.Bmp;
                if (dlg.FilterIndex == 1)
                {
                    imageFormat = ImageFormat.Bmp;
                }

                if (dlg.FilterIndex == 2)
                {
                    imageFormat = ImageFormat.Jpeg;
                }

                if (dlg.FilterIndex == 3)
                {
                    imageFormat = ImageFormat.Png;
                }

                try
                {
                    // File.Create overwrites an existing file with that name.
                    using (var stream = File.Create(dlg.FileName))
                    {
                        Export.SaveImage(c1Chart1, stream, imageFormat);
                    }
                }
                catch (Exception exc)
                {
                    // Errors from creating or writing the file are shown to the user with the
                    // exception message appended and are not rethrown.
                    CustomMessageBox.Show(
                        Properties.Resources.Plot_ErrorSaveFileMessage + exc.Message, 
                        Properties.Resources.ErrorMessageDialogTitel);
                }
            }
        }

        /// <summary>
        /// Maps a series kind to the key of a tooltip template in the control's resources: the
        /// point template for most listed kinds, a digit template for the two digital inputs and a
        /// bypass template for the bypass state; unlisted kinds get an empty key.
        /// </summary>
        private string GetTooltipTemplateBySeriesKind(SeriesKind sk)
        {
            switch (sk)
            {
                case SeriesKind.RamIdxT5:
                case SeriesKind.RamIdxT1:
                case SeriesKind.RamIdxT2:
                case SeriesKind.RamIdxT3:
                case SeriesKind.RamIdxT4:
                case SeriesKind.HALTaho1:
                case SeriesKind.HALTaho2:
                    return "tooltipPointKey";
                case SeriesKind.HALDI1:
                case SeriesKind.HALDI2:
                    return "tooltipPointDigitKey";
                case SeriesKind.HALByp_St:
                    return "tooltipPointBypassKey";
                case SeriesKind.RamIdxRh3Corrected:
                case SeriesKind.VOC:
                case SeriesKind.HACCO2Val:
                case SeriesKind.PreheaterDutyCycle:
                    return "tooltipPointKey";
                default:
                    return string.Empty;
            }
        }

        private void PlotControlDataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Also reached when the DataContext is cleared; the series then keep their earlier
            // view model links.
            if (ViewModel == null)
            {
                return;
            }

            foreach (var child in charData.Children)
            {
                var c1DataSeries = child;
                var sk = (SeriesKind)c1DataSeries.Tag;

                var svm = ViewModel.Chart.Series[(int)sk];
                svm.View = c1DataSeries;
                c1DataSeries.MouseLeave += child_MouseLeave;
                c1DataSeries.MouseEnter += child_MouseEnter;
                // MouseUp and SelectChanged are removed before being added, so a repeated
                // DataContext change does not stack duplicate handlers on the same series or view
                // model.
                c1DataSeries.MouseUp -= ChildMouseUp;
                c1DataSeries.MouseUp += ChildMouseUp;
                // Every series starts in the unselected style and hidden, whatever its view
                // model's current selection.
                ViewUnSel(c1DataSeries);
                svm.SelectChanged -= SvmSelectChanged;
                svm.SelectChanged += SvmSelectChanged;
                c1DataSeries.Visibility = Visibility.Hidden;
            }

            // Same wiring for the live chart, against ChartLive.
            foreach (var child in charDataLive.Children)
            {
                var c1DataSeries = child;
                var sk = (SeriesKind)c1DataSeries.Tag;

                var svm = ViewModel.ChartLive.Series[(int)sk];
                svm.View = c1DataSeries;
                c1DataSeries.MouseLeave += child_MouseLeave;
                c1DataSeries.MouseEnter += child_MouseEnter;
                c1DataSeries.MouseUp -= ChildMouseUp;
                c1DataSeries.MouseUp += ChildMouseUp;
                ViewUnSel(c1DataSeries);
                svm.SelectChanged -= SvmSelectChanged;
                svm.SelectChanged += SvmSelectChanged;
                c1DataSeries.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Keeps the axis visibility, the trend's selection and the series style in step with the
        /// view model's IsSelected.
        /// </summary>
        private void SvmSelectChanged(DataSeriesViewModel obj)
        {
            if (obj.IsSelected)
            {
                obj.Axis.IsVisible = true;
                obj.Trand.IsSelected = true;
                ViewSel(obj.View);
            }
            else
            {
                obj.Axis.IsVisible = false;
                obj.Trand.IsSelected = false;
                ViewUnSel(obj.View);
            }
        }

        /// <summary>
        /// Selected style uses strokes of 3 and 10×10 symbols, against 1.5 and 7×7 in ViewUnSel.
        /// </summary>
        private void ViewSel(DataSeries ds)
        {
            ds.ConnectionStrokeThickness = 3;
            ds.SymbolStrokeThickness = 3;
            ds.SymbolSize = new Size(10, 10);
            // Clearing the template first means the assignment below sets the property anew even
            // when the looked-up template is the same object.
            ds.PointTooltipTemplate = null;
            ds.PointTooltipTemplate =
                (DataTemplate)
                Resources[GetTooltipTemplateBySeriesKind((SeriesKind)ds.Tag)];
        }

        private void ViewUnSel(DataSeries ds)
        {
            ds.ConnectionStrokeThickness = 1.5;
            ds.SymbolStrokeThickness = 1.5;
            ds.SymbolSize = new Size(7, 7);
            ds.PointTooltipTemplate = null;
            ds.PointTooltipTemplate =
                (DataTemplate)
                Resources[GetTooltipTemplateBySeriesKind((SeriesKind)ds.Tag)];
        }
    }
}
