/*
 * Declares a user control that loads its paired XAML when constructed and exposes three styled
 * properties, a title alignment, a title content and a body content, for styles and bindings to
 * use; the plain properties at the end only get and set those styled values.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class TitleGrid : UserControl
    {
        public static readonly StyledProperty<HorizontalAlignment> TitleHorizontalAlignmentProperty =
   AvaloniaProperty.Register<TitleGrid, HorizontalAlignment>("TitleHorizontalAlignmentProperty");

        public static readonly StyledProperty<object?> TitleContentProperty =
            AvaloniaProperty.Register<TitleGrid, object?>("TitleContentProperty");

        public static readonly StyledProperty<object?> BodyContentProperty =
            AvaloniaProperty.Register<TitleGrid, object?>("BodyContentProperty");

        public TitleGrid()
        {
            // Runs in the constructor so the styles from the paired XAML file are applied before
            // the control is used.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public HorizontalAlignment TitleHorizontalAlignment { get => GetValue(TitleHorizontalAlignmentProperty); set => SetValue(TitleHorizontalAlignmentProperty, value); }

        public object? TitleContent { get => GetValue(TitleContentProperty); set => SetValue(TitleContentProperty, value); }
        public object? BodyContent { get => GetValue(BodyContentProperty); set => SetValue(BodyContentProperty, value); }
    }
}
