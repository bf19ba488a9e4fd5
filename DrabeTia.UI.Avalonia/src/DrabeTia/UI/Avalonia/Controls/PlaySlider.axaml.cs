/*
 * Keeps a progress value between 0 and 1 and draws it on a canvas whose track is inset 6 pixels on
 * each side, placing the round thumb and stretching the progress rectangle to match. Pressing the
 * thumb starts a drag: the pointer is captured, moves update the position while the left button is
 * held, and release or capture loss ends the drag and raises ProgressChanged. Clicking the canvas
 * jumps to that point and reports at once. Setting CurrentProgress from code moves the visuals but
 * raises no event, and nothing is positioned while the canvas is narrower than 12.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Controls.Shapes;
using ReactiveUI;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 可拖拽进度条
    /// </summary>
    public partial class PlaySlider : UserControl
    {
        private bool _isDragging = false;
        private double _currentProgress = 0.0;

        /// <summary>
        /// 进度变化事件
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// 拖拽开始事件
        /// </summary>
        public event Action DragStarted;

        /// <summary>
        /// 拖拽结束事件
        /// </summary>
        public event Action DragCompleted;

        /// <summary>
        /// 当前进度（0-1）
        /// </summary>
        public double CurrentProgress
        {
            get => _currentProgress;
            set
            {
                // Clamps before comparing, so 1.3 becomes 1 and -0.2 becomes 0; assigning the
                // value already held skips the redraw.
                var newValue = Math.Max(0, Math.Min(1, value));
                if (_currentProgress != newValue)
                {
                    _currentProgress = newValue;
                    UpdateSliderPosition();
                }
            }
        }

        public PlaySlider()
        {
            InitializeComponent();
            // OnIsEnabledChanged later swaps the progress bar and thumb fills, but the background
            // bar keeps the brush set here.
            ProgressBar.Fill = PrivotecTheme.Brushes[BrushKeys.Blue6];
            BackgroundBar.Fill = PrivotecTheme.Brushes[BrushKeys.Gray6];
            SliderThumb.Fill = PrivotecTheme.Brushes[BrushKeys.C4];

            // 初始化位置
            Canvas.SetLeft(BackgroundBar, 6);
            // In the 12-high canvas, the 2-high background bar at top 5, the 4-high progress bar
            // at top 4 and the 8-high thumb at top 2 share a centre line at 6; both bars start 6
            // in, matching the 12 subtracted from the width elsewhere.
            Canvas.SetTop(BackgroundBar, 5);
            Canvas.SetLeft(ProgressBar, 6);
            Canvas.SetTop(ProgressBar, 4);
            Canvas.SetLeft(SliderThumb, 0);
            Canvas.SetTop(SliderThumb, 2);
            ProgressBar.Height = 4;
            BackgroundBar.Height = 2;

            // The thumb must sit above both bars so it stays visible and receives the pointer
            // first.
            BackgroundBar.ZIndex = 1;
            ProgressBar.ZIndex = 2;
            SliderThumb.ZIndex = 199;



            // 绑定事件
            SliderCanvas.SizeChanged += OnSliderCanvasSizeChanged;
            SliderThumb.PointerPressed += OnSliderThumbPointerPressed;
            SliderThumb.PointerMoved += OnSliderThumbPointerMoved;
            SliderThumb.PointerReleased += OnSliderThumbPointerReleased;
            SliderThumb.PointerCaptureLost += OnSliderThumbPointerCaptureLost;

            // 鼠标悬停时显示手形光标
            SliderCanvas.PointerEntered += OnSliderCanvasPointerEnter;
            SliderCanvas.PointerExited += OnSliderCanvasPointerLeave;

            // 添加滚动条点击跳转功能
            SliderCanvas.PointerPressed += OnSliderCanvasPointerPressed;
            
            // 添加启用状态变化监听
            this.GetObservable(IsEnabledProperty).Subscribe(isEnabled => OnIsEnabledChanged(isEnabled));
        }

        /// <summary>
        /// 滑块容器大小改变事件
        /// </summary>
        private void OnSliderCanvasSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // For example, a width of 212 gives a background bar 200 wide; widths under 12 are
            // ignored so no width goes negative.
            if (e.NewSize.Width < 12) return;
            BackgroundBar.Width = e.NewSize.Width - 12;
            UpdateSliderPosition();
        }

        /// <summary>
        /// 滑块拖动按下事件
        /// </summary>
        private void OnSliderThumbPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Capturing keeps move and release events coming to the thumb even when the pointer
            // leaves it, and marking the event handled stops the canvas press handler from also
            // running.
            e.Pointer.Capture(SliderThumb);
            SliderThumb.ZIndex = 99;
            _isDragging = true;
            e.Handled = true;
            UpdateSliderFromPosition(e.GetPosition(SliderCanvas));
            DragStarted?.Invoke();
        }

        /// <summary>
        /// 滑块移动拖动事件
        /// </summary>
        private void OnSliderThumbPointerMoved(object? sender, PointerEventArgs e)
        {
            // Requiring the left button stops the thumb from following a pointer whose release was
            // never seen.
            if (_isDragging && e.GetCurrentPoint(SliderThumb).Properties.IsLeftButtonPressed)
            {
                UpdateSliderFromPosition(e.GetPosition(SliderCanvas));
            }
        }

        /// <summary>
        /// 滑块拖动结束事件
        /// </summary>
        private void OnSliderThumbPointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
                // Since the flag is cleared first, a capture-lost event raised by releasing
                // capture here does not report progress a second time.
                e.Pointer.Capture(null);
                e.Handled = true;
                DragCompleted?.Invoke();
                RaiseProgressChanged();
            }
        }
        
        /// <summary>
        /// 滑块拖动输入捕获丢失事件
        /// </summary>
        private void OnSliderThumbPointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
        {
            // Losing capture without a release ends the drag, raises DragCompleted and reports
            // the position.
            if (_isDragging)
            {
                _isDragging = false;
                DragCompleted?.Invoke();
                RaiseProgressChanged();
            }
        }

        /// <summary>
        /// 滑动条容器按下事件
        /// </summary>
        private void OnSliderCanvasPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // A click on the track moves the thumb to the pointer and reports immediately, with no
            // drag events.
            UpdateSliderFromPosition(e.GetPosition(SliderCanvas));
            RaiseProgressChanged();
            e.Handled = true;
        }

        /// <summary>
        /// 滑动条容器进入事件
        /// </summary>
        private void OnSliderCanvasPointerEnter(object? sender, PointerEventArgs e)
        {
            SliderCanvas.Cursor = new Cursor(StandardCursorType.Hand);
        }

        /// <summary>
        /// 滑动条容器离开事件
        /// </summary>
        private void OnSliderCanvasPointerLeave(object? sender, PointerEventArgs e)
        {
            // The hand cursor is kept while dragging, even if the pointer leaves the canvas.
            if (!_isDragging)
            {
                SliderCanvas.Cursor = Cursor.Default;
            }
        }
        
        /// <summary>
        /// 启用状态变化时更新颜色
        /// </summary>
        private void OnIsEnabledChanged(bool isEnabled)
        {
            if (isEnabled)
            {
                ProgressBar.Fill = PrivotecTheme.Brushes[BrushKeys.Blue6];
                SliderThumb.Fill = PrivotecTheme.Brushes[BrushKeys.C4];
            }
            else
            {
                ProgressBar.Fill = PrivotecTheme.Brushes[BrushKeys.Gray6];
                SliderThumb.Fill = PrivotecTheme.Brushes[BrushKeys.Gray6];
            }
        }

        /// <summary>
        /// 从鼠标位置更新滑块位置
        /// </summary>
        private void UpdateSliderFromPosition(Point position)
        {
            var width = SliderCanvas.Bounds.Width;
            if (width < 12) return;

            // Example: width 212 gives a 200 track; a pointer at X 106 gives sliderX 100 and
            // progress 0.5, while X 3 gives -3, clamped to 0. The field is written directly, so no
            // redraw and no event happen here.
            var trackWidth = width - 12;
            var sliderX = position.X - 6;
            sliderX = Math.Max(0, Math.Min(trackWidth, sliderX));

            Canvas.SetLeft(SliderThumb, sliderX);
            ProgressBar.Width = sliderX;
            _currentProgress = sliderX / trackWidth;
        }

        /// <summary>
        /// 更新滑块位置
        /// </summary>
        private void UpdateSliderPosition()
        {
            var width = SliderCanvas.Bounds.Width;
            if (width < 12) return;

            var trackWidth = width - 12;
            // For example, progress 0.25 on a 200 track puts the thumb at 50.
            var sliderX = _currentProgress * trackWidth;

            Canvas.SetLeft(SliderThumb, sliderX);
            ProgressBar.Width = sliderX;
        }

        /// <summary>
        /// 触发进度改变事件
        /// </summary>
        private void RaiseProgressChanged()
        {
            // Handlers receive whatever value the last position update stored.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(_currentProgress));
        }

        /// <summary>
        /// 重置进度条
        /// </summary>
        public void Reset()
        {
            // If progress is already 0 the setter skips the redraw, and the lines that follow only
            // restore the bars' left offsets.
            CurrentProgress = 0;
            Canvas.SetLeft(BackgroundBar, 6);
            Canvas.SetLeft(ProgressBar, 6);
        }

        public void SetBackgroundKey(string backgroundKey)
        {
            // The key is resolved from the control's resources and applied as the canvas
            // background, replacing the brush from the markup.
            this.SliderCanvas.SetValue(Canvas.BackgroundProperty, this.FindResource(backgroundKey));
        }

        /// <summary>
        /// 进度变化事件参数
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
            public double Progress { get; set; }

            public ProgressChangedEventArgs(double progress)
            {
                Progress = progress;
            }
        }

        /// <summary>
        /// 进度变化事件委托
        /// </summary>
        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
    }
}
