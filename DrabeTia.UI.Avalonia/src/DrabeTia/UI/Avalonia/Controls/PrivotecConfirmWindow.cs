/*
 * Builds a fixed-size confirmation dialog in code: the two-argument constructor sets the title and
 * message, then lays out a text row above a right-aligned button row and wires the buttons.
 * Confirm closes the window with true and Cancel with false, which a caller awaiting the dialog
 * receives as its result.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls;

public class PrivotecConfirmWindow : PrivotecWindow
{
    private readonly Grid _mainGrid;

    private readonly DockPanel _bottomDockPanel;

    private readonly TextBlock _confirmTextBlock;

    private readonly Button _confirmButton;

    private readonly Button _cancelButton;

    public PrivotecConfirmWindow()
    {
        _mainGrid = new Grid();
        _bottomDockPanel = new DockPanel();
        _confirmTextBlock = new TextBlock();
        _confirmButton = new Button()
        {
            Content="确定",
            Width=78,
            Height=30,
            Classes={"DarkTheme"}
        };
        _cancelButton = new Button()
        {
            Content="取消",
            Width=78,
            Height=30,
            Classes={"DarkTheme"}
        };
        Width = 300;
        Height = 200;
        CanMin = false;
    }

    /// <summary>
    /// Only this constructor calls InitUI; the parameterless one creates the controls and sets the
    /// size but attaches no layout, content or click handlers.
    /// </summary>
    public PrivotecConfirmWindow(string title, string content):this()
    {
        Title = title;
        _confirmTextBlock.Text = content;
        InitUI();
    }

    private void InitUI()
    {
        _confirmTextBlock.VerticalAlignment = VerticalAlignment.Center;
        _confirmTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
        _cancelButton.Margin = new Thickness(0, 0, 5, 0);
        _cancelButton.HorizontalAlignment = HorizontalAlignment.Right;
        _confirmButton.Margin = new Thickness(0, 0, 5, 0);
        // Binds Background to the resource key, so the brush follows later changes to that
        // resource.
        _confirmButton[!BackgroundProperty]=new DynamicResourceExtension("Brush.T2");
        _confirmButton.HorizontalAlignment = HorizontalAlignment.Right;
        // Star rows split the grid's height 3:1; at 200 px the message gets 150 and the buttons
        // 50.
        _mainGrid.RowDefinitions.Add(new RowDefinition(3, GridUnitType.Star));
        _mainGrid.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
        Grid.SetRow(_confirmTextBlock, 0);
        Grid.SetRow(_bottomDockPanel, 1);
        DockPanel.SetDock(_cancelButton, Dock.Right);
        DockPanel.SetDock(_confirmButton, Dock.Right);
        // Both dock right, so Cancel, added first, sits at the far right; Confirm is the last
        // child, so DockPanel's default LastChildFill gives it the remaining width, and its fixed
        // width and right alignment keep it beside Cancel.
        _bottomDockPanel.Children.Add(_cancelButton);
        _bottomDockPanel.Children.Add(_confirmButton);
        _mainGrid.Children.Add(_confirmTextBlock);
        _mainGrid.Children.Add(_bottomDockPanel);
        _confirmButton.Click+=ConfirmButton_Click;
        _cancelButton.Click+=CancelButton_Click;
        SetContent(_mainGrid);
    }

    private void CancelButton_Click(object? sender, RoutedEventArgs e)
    {
        this.Close(false);
    }

    private void ConfirmButton_Click(object? sender, RoutedEventArgs e)
    {
        this.Close(true);
    }
}
