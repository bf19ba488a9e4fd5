/*
 * A borderless, topmost popup window that holds caller content inside a one-pixel themed border
 * and places itself next to a given visual on screen. The constructor sets the window chrome and
 * the owner. Open shows the window once, then moves it to the point GetPosition computes from the
 * visual's top-left screen point and the placement mode.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using DrabeTia.Util;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls;

public class PopupWindow : Window
{
    /// <summary>
    /// Gets and sets the inner border's content, so the frame stays around whatever is assigned.
    /// </summary>
    public IControl Child
    {
        get => _mainBorder.Child;
        set => _mainBorder.Child = value;
    }

    private bool _isOpened;

    private readonly Border _mainBorder;

    private System.Timers.Timer? _delayClosedTimer;

    public PopupWindow()
    {
        // This cast requires a classic desktop lifetime and throws under any other lifetime.
        var owner = ((IClassicDesktopStyleApplicationLifetime) Application.Current!.ApplicationLifetime!).MainWindow;
        this.InitScaling();
        SystemDecorations = SystemDecorations.None;
        WindowState = WindowState.Normal;
        TransparencyLevelHint = WindowTransparencyLevel.Transparent;
        SizeToContent = SizeToContent.WidthAndHeight;
        ShowInTaskbar = false;
        Topmost = true;
        // Dynamic resource bindings let the background and border brushes follow resource changes
        // at runtime.
        this[!BackgroundProperty] = new DynamicResourceExtension("Brush.F2");
        _mainBorder = new Border
        {
            BorderThickness = new Thickness(1),
            [!Border.BorderBrushProperty] = new DynamicResourceExtension("Brush.C4")
        };
        Owner = owner;
        Content = _mainBorder;
    }

    public void Open(global::Avalonia.VisualTree.IVisual visual, PlacementMode placementMode = PlacementMode.Bottom,
        int horizontalOffset = 0, int verticalOffset = 0)
    {
        // If the window is already visible, the call does nothing and the window keeps its current
        // position.
        if (!IsVisible)
        {
            _isOpened = true;
            Show();
            // The position is set after Show because the Top and Left cases read this window's own
            // Bounds.
            Position = GetPosition(visual, placementMode, horizontalOffset, verticalOffset);
        }
    }

    private PixelPoint GetPosition(global::Avalonia.VisualTree.IVisual visual, PlacementMode placementMode,
        int horizontalOffset, int verticalOffset)
    {
        var position = visual.PointToScreen(new Point());
        var height = visual.Bounds.Height;
        var width = visual.Bounds.Width;
        // Example: a visual at (100,200) with height 30, placed Bottom with no offsets, gives
        // (100,230). Top with a 250-high popup gives 200-250=-50, which is clamped to 0. Any other
        // mode returns the visual's top-left point unchanged.
        switch (placementMode)
        {
            case PlacementMode.Bottom:
                position = new PixelPoint(position.X + horizontalOffset, Convert.ToInt32(position.Y + height + verticalOffset));
                break;
            case PlacementMode.Top:
                var yp = Convert.ToInt32(position.Y - Bounds.Height + verticalOffset);
                yp = Math.Max(yp, 0);
                position = new PixelPoint(position.X + horizontalOffset, yp);
                break;
            case PlacementMode.Right:
                position = new PixelPoint(Convert.ToInt32(position.X + width + horizontalOffset), position.Y + verticalOffset);
                break;
            case PlacementMode.Left:
                position = new PixelPoint(Convert.ToInt32(position.X - Bounds.Width + horizontalOffset), position.Y + verticalOffset);
                break;
        }
        return position;
    }
}
