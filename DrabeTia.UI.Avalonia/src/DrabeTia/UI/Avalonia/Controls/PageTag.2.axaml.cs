/*
 * Loads the paired XAML markup into a RadioButton subclass at construction, so its template,
 * underline and state styles all come from that markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PageTag: RadioButton
    {
        public PageTag()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

    }
}
