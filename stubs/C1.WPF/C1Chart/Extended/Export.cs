// Stand-in for ComponentOne's chart image export (C1.WPF.C1Chart.Extended): renders a WPF element
// as it is laid out into a bitmap and writes it to a stream as BMP, JPEG or PNG.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.C1Chart.Extended
{
    public enum ImageFormat
    {
        Bmp,
        Jpeg,
        Png
    }

    public static class Export
    {
        public static void SaveImage(this UIElement element, Stream stream, ImageFormat format)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var size = element.RenderSize;
            if (size.Width < 1 || size.Height < 1)
            {
                // Not laid out yet (not shown): lay it out at the size it asks for.
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                size = element.DesiredSize;
                element.Arrange(new Rect(size));
            }
            var width = Math.Max(1, (int)Math.Ceiling(size.Width));
            var height = Math.Max(1, (int)Math.Ceiling(size.Height));

            // Draw through a brush so the element's own offset in its parent does not shift the
            // picture; a white background keeps formats without transparency readable.
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var rect = new Rect(0, 0, width, height);
                dc.DrawRectangle(Brushes.White, null, rect);
                var brush = new VisualBrush(element) { Viewbox = rect, ViewboxUnits = BrushMappingMode.Absolute, Stretch = Stretch.Fill };
                dc.DrawRectangle(brush, null, rect);
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            BitmapEncoder encoder;
            switch (format)
            {
                case ImageFormat.Jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
