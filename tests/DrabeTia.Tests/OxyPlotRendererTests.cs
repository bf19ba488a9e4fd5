using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Platform;
using OxyPlot;
using OxyPlot.Avalonia;
using Xunit;

namespace DrabeTia.Tests
{
    // The chart panes are OxyPlot plots drawn by the renderer stand-in; a series bound to the
    // chart's data shows in its colour, and a style change (as the indicator settings make)
    // repaints it in the new one.
    public class OxyPlotRendererTests
    {
        [AvaloniaFact]
        public void Plot_DrawsLineSeriesInItsColour_AndRedrawsOnStyleChange()
        {
            var line = new TrendSeries { Color = Colors.Red, StrokeThickness = 4 };
            line.Bind(ItemsControl.ItemsSourceProperty, new Binding("Points"));
            var plot = new Plot { PlotMargins = new Thickness(30), Background = Brushes.White };
            plot.Series.Add(line);
            var window = new Window { Width = 240, Height = 180, Content = plot };
            // The apps' Default.xaml templates the plot with a background border; the series stays drawn above it.
            window.Styles.Add(new StyleInclude(new Uri("avares://DrabeTia.UI.Avalonia/")) { Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/Default.xaml") });
            window.DataContext = new { Points = new[] { new DataPoint(0, 0), new DataPoint(5, 8), new DataPoint(10, 10) } };
            window.Show();
            Assert.NotNull(plot.ZoomRectangleTemplate);

            plot.ActualModel.InvalidatePlot(true);
            Assert.True(CountPixels(window, 255, 0, 0) > 100);

            line.Color = Colors.Blue;
            Assert.True(CountPixels(window, 0, 0, 255) > 100);
            Assert.Equal(0, CountPixels(window, 255, 0, 0));
        }

        internal static int CountPixels(Window window, byte r, byte g, byte b)
        {
            using var frame = window.CaptureRenderedFrame();
            using var fb = frame.Lock();
            var bytes = new byte[fb.RowBytes * fb.Size.Height];
            Marshal.Copy(fb.Address, bytes, 0, bytes.Length);
            var (first, last) = fb.Format == PixelFormat.Rgba8888 ? (r, b) : (b, r);
            var count = 0;
            for (var y = 0; y < fb.Size.Height; y++)
                for (var x = 0; x < fb.Size.Width; x++)
                {
                    var i = y * fb.RowBytes + x * 4;
                    if (bytes[i] == first && bytes[i + 1] == g && bytes[i + 2] == last)
                        count++;
                }
            return count;
        }
    }
}
