/*
 * A borderless, topmost window with no taskbar entry, owned by the main window, that sizes itself
 * to one child shown inside a bordered frame. Callers set Child, then call Open with a reference
 * visual. Open shows the window, then moves it next to that visual using the visual's screen
 * position and size plus the offsets.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.MarkupExtensions;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PopupWindow : WindowImplBase
    {
        private bool _isOpened;
        private readonly Border _mainBorder;
        private System.Timers.Timer _delayClosedTimer; //延迟关闭动画播放完成的时间
        /// <summary>
        /// Child lives inside the bordered frame rather than directly in Content, so the one-pixel
        /// border always surrounds it.
        /// </summary>
        public Control? Child
        {
            get => _mainBorder.Child;
            set => _mainBorder.Child = value;
        }

        public PopupWindow()
        {
            _isOpened = false;

            //父窗口
            var parentWindow = (global::Avalonia.Application.Current!.ApplicationLifetime as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)!.MainWindow;

            SystemDecorations = SystemDecorations.None;
            WindowState = WindowState.Normal;
            TransparencyLevelHint = new List<WindowTransparencyLevel> { WindowTransparencyLevel.Transparent };
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            Topmost = true;

            this[!BackgroundProperty] = new DynamicResourceExtension("Brush.F2");

            _mainBorder = new Border()
            {
                BorderThickness = new Thickness(1)
            };
            _mainBorder[!Border.BorderBrushProperty] = new DynamicResourceExtension("Brush.C4");

            // Owner comes from the classic desktop lifetime's main window; building this outside
            // such a lifetime makes the null-forgiving access throw.
            Owner = parentWindow;
            Content = _mainBorder;
        }

        /// <summary>
        /// 打开弹出框
        /// </summary>
        /// <param name="visual">参考对象</param>
        /// <param name="placementMode">放置模式</param>
        /// <param name="horizontalOffset">横向偏移</param>
        /// <param name="verticalOffset">纵向偏移</param>
        public void Open(Visual visual, PlacementMode placementMode = PlacementMode.Bottom,
            int horizontalOffset = 0, int verticalOffset = 0)
        {
            //Popup窗口是否打开了
            if (!IsVisible)
            {
                // A call while the window is already visible does nothing, so the window is not
                // moved to a new reference.
                _isOpened = true;
                // Show comes before the position is computed, because the Top and Left cases read
                // this window's own Bounds.
                Show();
                Position = GetPosition(visual, placementMode, horizontalOffset, verticalOffset);
            }
        }

        private PixelPoint GetPosition(Visual visual, PlacementMode placementMode,
            int horizontalOffset, int verticalOffset)
        {
            var position = visual.PointToScreen(new Point());
            // width holds the reference's height and height holds its width; the cases below use
            // them under these swapped names.
            var width = visual.Bounds.Height;
            var height = visual.Bounds.Width;
            switch (placementMode)
            {
                //如果用户想要窗口在下侧
                case PlacementMode.Bottom:
                    {
                        // Example: a reference at screen (100, 200) that is 30 high, with offsets
                        // (5, 4), gives (105, 234), just below it.
                        position = visual.PointToScreen(new Point(horizontalOffset, width + verticalOffset));
                        break;
                    }
                case PlacementMode.Top:
                    {
                        // Subtracts this window's height from the reference's top; a result below
                        // 0 is clamped to 0.
                        position = visual.PointToScreen(new Point(horizontalOffset, verticalOffset - Bounds.Height));
                        //确定不超过底线
                        position = new PixelPoint(position.X, Math.Max(position.Y, 0));
                        break;
                    }
                case PlacementMode.Right:
                    {
                        position = visual.PointToScreen(new Point(height + horizontalOffset, verticalOffset));
                        break;
                    }
                case PlacementMode.Left:
                    {
                        position = visual.PointToScreen(new Point(horizontalOffset - Bounds.Width, verticalOffset));
                        break;
                    }
            }
            // Any other placement mode skips every case and returns the reference's top-left
            // corner, ignoring the offsets.
            return position;
        }
    }
}
