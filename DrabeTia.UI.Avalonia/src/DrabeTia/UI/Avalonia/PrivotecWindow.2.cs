/*
 * Custom-chrome window behavior: the window hosts caller content inside a named border and draws
 * its own edge handling and caption buttons. Pointer moves over the body set a resize cursor, and
 * a press there starts a platform resize drag, both using GetEdgeOfWindow to turn the pointer
 * position into an edge zone range units deep. A header press starts a move drag and keeps its
 * event args, which a later double-tap on Linux passes to the platform's non-public
 * BeginMoveResize before toggling maximize. The close button closes the window unless
 * CloseHandleAction has been supplied, in which case that action runs instead.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Metadata;
using Avalonia.Threading;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia
{
    public partial class PrivotecWindow : Window
    {
        /// <summary>
        /// Last header press that began a move drag; null until the first such press, and
        /// Panel_DoubleTapped only uses it when set.
        /// </summary>
        private PointerPressedEventArgs _pressedEventArgs;
        /// <summary>
        /// Named controls resolved by InitializeComponent; border is the slot that holds the
        /// caller's content.
        /// </summary>
        private Border border;
        private DockPanel panel;
        private Grid grid;
        /// <summary>
        /// Depth in window coordinates of the edge zone tested by GetEdgeOfWindow.
        /// </summary>
        private double range;
        #region ???
        /// <summary>
        /// ???????
        /// </summary>
        public static readonly StyledProperty<bool> CanMinProperty = AvaloniaProperty.Register<PrivotecWindow, bool>("CanMin", true);

        /// <summary>
        /// ???????
        /// </summary>
        public bool CanMin
        {
            // Defaults to true from the property registration.
            get => GetValue(CanMinProperty);
            set => SetValue(CanMinProperty, value);
        }

        /// <summary>
        /// ??????????????
        /// </summary>
        public Action CloseHandleAction { get; set; }
        #endregion
        #region ????
        /// <summary>
        /// The content is placed only after the chained constructor has run, so border must already
        /// have been resolved by then or this assignment throws.
        /// </summary>
        public PrivotecWindow(string title, IControl content, bool InitScaling = true) : this(InitScaling)
        {
            Title = title;
            border.Child = content;
        }

        public PrivotecWindow() : this(true)
        {
        }

        /// <summary>
        /// ?????µ???
        /// </summary>
        /// <returns></returns>
        public IControl GetContent()
        {
            // Returns null rather than throwing if the border was not found.
            return border?.Child;
        }

        /// <summary>
        /// ????????
        /// </summary>
        /// <param name="content"></param>
        public void SetContent(IControl content)
        {
            border.Child = content;
        }
        private void PrivotecWindow_PointerMoved(object sender, PointerEventArgs e)
        {
            // The cursor is only changed while resizing is allowed and the window is neither
            // maximized nor minimized; otherwise it keeps whatever it last was.
            if (CanResize && WindowState == WindowState.Normal)
            {
                Point pp = e.GetPosition(this);
                CustomWindowEdge edge = GetEdgeOfWindow(pp);
                var cursorType = edge switch
                {
                    CustomWindowEdge.Left => StandardCursorType.LeftSide,
                    CustomWindowEdge.Top => StandardCursorType.TopSide,
                    CustomWindowEdge.Right => StandardCursorType.RightSide,
                    CustomWindowEdge.Bottom => StandardCursorType.BottomSide,
                    CustomWindowEdge.LeftTop => StandardCursorType.TopLeftCorner,
                    CustomWindowEdge.RightTop => StandardCursorType.TopRightCorner,
                    CustomWindowEdge.RightBottom => StandardCursorType.BottomRightCorner,
                    CustomWindowEdge.LeftBottom => StandardCursorType.BottomLeftCorner,
                    _ => StandardCursorType.Arrow
                };
                // A new Cursor is created on every pointer move that reaches this line, including
                // moves that stay inside one zone.
                Cursor = new Cursor(cursorType);
            }
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            #region ????? 
            panel = this.FindControl<DockPanel>("panel");
            grid = this.FindControl<Grid>("grid");
            border = this.FindControl<Border>("border");
            #endregion
        }

        /// <summary>
        /// ?п??????????????????????????????
        /// </summary>
        /// <param name="p">???λ??</param>
        /// <returns>??????????С?????</returns>
        /// <remarks>?й??????????С?????????</remarks>
        private CustomWindowEdge GetEdgeOfWindow(Point p)
        {
            //????????????
            CustomWindowEdge leftOrRight = CustomWindowEdge.None;
            // A point is on the left edge when it is within range of x = 0, for example 0 to 5
            // when range is 5.
            if (p.X <= range && p.X >= 0)
            {
                leftOrRight = CustomWindowEdge.Left;
            }
            else if (p.X >= (Bounds.Width - range))
            {
                // With Width 800 and range 5, X 797 is Right; X beyond 800 (outside the bounds)
                // stays None.
                if (p.X <= Bounds.Width)
                {
                    leftOrRight = CustomWindowEdge.Right;
                }
            }
            //?????????
            CustomWindowEdge topOrBottom = CustomWindowEdge.None;
            if (p.Y <= range && p.Y >= 0)
            {
                topOrBottom = CustomWindowEdge.Top;
            }
            else if (p.Y >= (Bounds.Height - range))
            {
                if (p.Y <= Bounds.Height)
                {
                    topOrBottom = CustomWindowEdge.Bottom;
                }
            }
            // Combines the horizontal and vertical results with a bitwise OR, so a point such as
            // (797, 2) yields the right and top results together; the callers' switches send any
            // value they do not match to their default arm.
            return leftOrRight | topOrBottom;
        }
        #endregion
        #region ???????
        private async void Header_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            var p = e.GetPosition(this);
            // Presses in the edge zone are left to Body_PointerPressed so the header does not
            // start a move when the user meant to resize.
            if (GetEdgeOfWindow(p) == CustomWindowEdge.None)
            {
                BeginMoveDrag(e);
                // The press is kept for the Linux double-tap path, which needs pointer event args
                // to hand to the platform call.
                _pressedEventArgs = e;
            }
        }

        private void Body_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (CanResize && WindowState == WindowState.Normal)
            {
                Point pp = e.GetPosition(this);
                CustomWindowEdge edge = GetEdgeOfWindow(pp);
                // Returning leaves the press unhandled when the pointer is away from every edge.
                if (edge == CustomWindowEdge.None)
                {
                    return;
                }

                WindowEdge windowEdge = edge switch
                {
                    CustomWindowEdge.Left => WindowEdge.West,
                    CustomWindowEdge.Top => WindowEdge.North,
                    CustomWindowEdge.Right => WindowEdge.East,
                    CustomWindowEdge.Bottom => WindowEdge.South,
                    CustomWindowEdge.LeftTop => WindowEdge.NorthWest,
                    CustomWindowEdge.RightTop => WindowEdge.NorthEast,
                    CustomWindowEdge.RightBottom => WindowEdge.SouthEast,
                    CustomWindowEdge.LeftBottom => WindowEdge.SouthWest,
                    _ => WindowEdge.SouthEast
                };
                // Any unmatched edge value falls back to a south-east resize.
                BeginResizeDrag(windowEdge, e);
            }
        }

        #endregion
        #region ???ò???
        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            // When no action is supplied the window closes itself; when one is, only the action
            // runs and closing is up to it.
            if (CloseHandleAction == null)
            {
                Close();
                return;
            }
            CloseHandleAction?.Invoke();
        }

        private void MinimizeHandle(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeHandle(object sender, RoutedEventArgs e)
        {
            ToggleMaxiSize();
        }

        private void Panel_DoubleTapped(object sender, RoutedEventArgs e)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                //IWindowImpl.BeginMoveResize????????Windows?????????????
                MethodInfo methodInfo = PlatformImpl.GetType().GetMethod("BeginMoveResize", BindingFlags.NonPublic | BindingFlags.Instance);
                if (_pressedEventArgs != null)
                {
                    // The non-public method is looked up by name, so the call is skipped silently
                    // if the platform implementation lacks it or no header press has been
                    // recorded.
                    methodInfo?.Invoke(PlatformImpl, new object[] { 11, _pressedEventArgs });
                }
            }
            ToggleMaxiSize();
        }

        private void ToggleMaxiSize()
        {
            // Maximize toggling is ignored entirely when the window cannot be resized.
            if (CanResize)
            {
                // The state flip is posted to the UI thread rather than run inline, so it takes
                // effect after the current input handler returns.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    WindowState = WindowState == WindowState.Maximized
                        ? WindowState.Normal
                        : WindowState.Maximized;
                });
            }
        }
        #endregion
    }
}
