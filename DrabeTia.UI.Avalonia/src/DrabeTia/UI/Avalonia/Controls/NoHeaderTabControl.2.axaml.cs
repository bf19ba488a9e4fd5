/*
 * A TabControl whose look is loaded from its paired XAML and whose keyboard handling is turned
 * off.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls;

public class NoHeaderTabControl : TabControl
{
    public NoHeaderTabControl()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// The empty override skips the base TabControl key handling, so key presses do not change
    /// tabs.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
    }
}
