/*
 * Builds the data template that draws each title entry of the trend chart as one horizontal row:
 * name, a colon, the content text and a small arrow. Every child binds by path to the item, so the
 * row's text, colour and visibility follow what the item reports through change notices.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 带时间坐标图
    /// </summary>
    public partial class SecurityTrendChart : PrivotecControl
    {
        private IDataTemplate CreateTitleItemTemplate()
        {
            // The template accepts any item type, and the bindings carry no source, so each path
            // resolves against the templated item as its data context.
            return new FuncDataTemplate<object>((item, scope) =>
            {
                StackPanel panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(4, 0, 4, 0)
                };
                panel.Bind(IsVisibleProperty, new Binding("IsVisible"));

                TextBlock nameText = new TextBlock();
                nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
                nameText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(nameText);

                TextBlock separatorText = new TextBlock { Text = ":" };
                separatorText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(separatorText);

                TextBlock contentText = new TextBlock();
                contentText.Bind(TextBlock.TextProperty, new Binding("Content"));
                contentText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(contentText);

                TextBlock arrowText = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Bottom,
                    FontSize = 10
                };
                arrowText.Bind(TextBlock.TextProperty, new Binding("Arrow"));
                // The arrow's colour is its own text run through the converter resource, which is
                // looked up from this control each time a row is built, so the resource must be
                // reachable here before rows are created.
                arrowText.Bind(TextBlock.ForegroundProperty, new Binding("Arrow")
                {
                    Converter = (IValueConverter)this.FindResource("ArrowColorConver_C")
                });
                panel.Children.Add(arrowText);

                return panel;
            });
        }
    }
}
