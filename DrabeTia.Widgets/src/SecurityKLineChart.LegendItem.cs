/*
 * Builds in code a horizontal legend entry whose parts all bind by property name to the data
 * context they inherit, so any object with IsVisible, Name, Brush, Content and Arrow can drive it.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using System;


namespace DrabeTia.Widgets
{
    /// <summary>
    /// 单个品种K线图
    /// </summary>
    public partial class SecurityKLineChart : PrivotecControl
    {
        private Control BuildIndicatorLegendItem()
        {
            // These bindings have no explicit source, so they resolve only once the panel gets a
            // data context.
            var panel = new StackPanel
            {
                [!Visual.IsVisibleProperty] = new Binding("IsVisible"),
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(4, 0, 4, 0)
            };
            panel.Children.Add(new TextBlock() { [!TextBlock.TextProperty] = new Binding("Name"), [!TextBlock.ForegroundProperty] = new Binding("Brush") });
            panel.Children.Add(new TextBlock() { Text = ":", [!TextBlock.ForegroundProperty] = new Binding("Brush") });
            panel.Children.Add(new TextBlock() { [!TextBlock.TextProperty] = new Binding("Content"), [!TextBlock.ForegroundProperty] = new Binding("Brush") });
            // The arrow's colour converter is looked up once here; if the resource is missing or
            // is not an IValueConverter, the cast yields null and the colour binding runs
            // unconverted.
            panel.Children.Add(new TextBlock()
            {
                [!TextBlock.TextProperty] = new Binding("Arrow"),
                [!TextBlock.ForegroundProperty] = new Binding("Arrow") { Converter = this.FindResource("ArrowColorConver_C") as IValueConverter },
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = 10d
            });
            return panel;
        }
    }
}
