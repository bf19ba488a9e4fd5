/*
 * Code-behind that only builds the markup-defined notice panel.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets;

public partial class HongKongPrompt : PrivotecControl
{
    /// <summary>
    /// Loads the markup; the buttons then bind RegisterCommand and LoginCommand.
    /// </summary>
    private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public HongKongPrompt() => InitializeComponent();
}
