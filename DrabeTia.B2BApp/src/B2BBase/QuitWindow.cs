/*
 * Implements a fixed-size, borderless, always-on-top confirmation dialog centered on its owner,
 * with a header row, a replaceable body and a bottom button row. The constructor creates the
 * panels, then sets window properties and theme brushes before building the layout. The button
 * handlers close the dialog with true for the Quit button and false for Cancel or Close, which
 * gives the caller a yes/no answer.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;

namespace DrabeTia.B2BApp.B2BBase;

internal partial class QuitWindow : Window
{
    private readonly DockPanel _mainDockPanel;
    private readonly DockPanel _topDockPanel;
    private readonly Grid _bodyGrid;
    private readonly Border _bodyBorder;
    private readonly DockPanel _bottomDockPanel;
    private readonly Image _productImage;
    private readonly TextBlock _titleTextBlock;
    private readonly PrivotecIcon _closeButton;

    public QuitWindow()
    {
        _mainDockPanel = new DockPanel()
        {
            LastChildFill = true,
        };
        _topDockPanel = new DockPanel();
        _bodyGrid = new Grid();
        _bodyBorder = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        _bottomDockPanel = new DockPanel
        {
            VerticalAlignment = VerticalAlignment.Bottom,
            Height = 50
        };
        _productImage = new Image
        {
            Width = 25,
            Height = 25,
            Margin = new Thickness(5, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        _titleTextBlock = new TextBlock
        {
            Margin = new Thickness(5, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        _closeButton = new PrivotecIcon
        {
            HorizontalAlignment = HorizontalAlignment.Right
        };
        // Scaling is initialized before the window size and other properties are set.
        this.InitScaling();

        Title = B2BProduct.Current.ProductName;
        FontFamily = FontFamily.Default;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // With no system decorations the window has no native title bar, so dragging and closing
        // come from the custom header below.
        SystemDecorations = SystemDecorations.None;
        CanResize = false;
        Topmost = true;
        Width = 580;
        Height = 320;
        // Binding the background to a dynamic resource, instead of assigning a brush, lets it
        // follow theme changes while the window is open.
        this[!BackgroundProperty] = new DynamicResourceExtension(BrushKeys.F2);
        InitUI();
    }

    public void SetBody(Control control)
    {
        // The Border holds one child, so each call replaces the previous body content.
        _bodyBorder.Child = control;
    }

    /// <summary>
    /// Header (product image, title, close icon) on top, the Quit and Cancel buttons at the bottom,
    /// the body in between.
    /// </summary>
    private void InitUI()
    {
        _titleTextBlock.Text = Title;
        _topDockPanel.Height = 36;
        _topDockPanel.PointerPressed += TopDockPanel_PointerPressed;
        _closeButton[!PrivotecIcon.IconGeometryProperty] = new DynamicResourceExtension("DrawingGroup.CloseBtn");
        _closeButton.Click += CloseButton_Click;
        DockPanel.SetDock(_closeButton, Dock.Right);
        DockPanel.SetDock(_productImage, Dock.Left);
        _topDockPanel.Children.AddRange(new Control[] { _closeButton, _productImage, _titleTextBlock });

        var quitButton = new Button { Content = "退出", Width = 80, Margin = new Thickness(10), HorizontalContentAlignment = HorizontalAlignment.Center };
        quitButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.Blue4);
        quitButton.Click += QuitButton_Click;
        quitButton.PointerMoved += QuitButton_PointerMoved;
        quitButton.PointerExited += QuitButton_PointerLeave;
        var cancelButton = new Button { Content = "取消", Width = 80, Margin = new Thickness(10), HorizontalContentAlignment = HorizontalAlignment.Center };
        cancelButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.F3);
        cancelButton.Click += CancelButton_Click;
        cancelButton.PointerEntered += CancelButton_PointerEnter;
        cancelButton.PointerExited += CancelButton_PointerLeave;
        DockPanel.SetDock(cancelButton, Dock.Right);
        DockPanel.SetDock(quitButton, Dock.Right);
        _bottomDockPanel.Children.AddRange(new Control[] { cancelButton, quitButton });

        _bodyGrid.Children.Add(_bodyBorder);
        DockPanel.SetDock(_topDockPanel, Dock.Top);
        DockPanel.SetDock(_bottomDockPanel, Dock.Bottom);
        _mainDockPanel.Children.AddRange(new Control[] { _topDockPanel, _bottomDockPanel, _bodyGrid });
        Content = _mainDockPanel;
    }

    private void CancelButton_PointerLeave(object sender, PointerEventArgs e)
    {
        if (sender is Button cancelButton)
        {
            // The Cancel button returns to its resting brush F3 on leave and switches to F4 on
            // enter.
            cancelButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.F3);
        }
    }

    private void CancelButton_PointerEnter(object sender, PointerEventArgs e)
    {
        if (sender is Button cancelButton)
        {
            cancelButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.F4);
        }
    }

    private void QuitButton_PointerLeave(object sender, PointerEventArgs e)
    {
        if (sender is Button quitButton)
        {
            quitButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.Blue4);
        }
    }

    private void QuitButton_PointerMoved(object sender, PointerEventArgs e)
    {
        if (sender is Button quitButton)
        {
            // This runs on every pointer move, so the hover brush Blue5 is reapplied repeatedly
            // until PointerLeave restores Blue4.
            quitButton[!Button.BackgroundProperty] = new DynamicResourceExtension(BrushKeys.Blue5);
        }
    }

    private void TopDockPanel_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // A press anywhere on the header starts a system move drag, which takes the place of the
        // missing title bar.
        BeginMoveDrag(e);
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close(false);
    }

    private void QuitButton_Click(object sender, RoutedEventArgs e)
    {
        // Only this path closes with true; every other exit yields false.
        Close(true);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Close(false);
    }
}
