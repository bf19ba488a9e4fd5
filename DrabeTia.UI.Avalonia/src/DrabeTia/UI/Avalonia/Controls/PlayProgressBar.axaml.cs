/*
 * A playback control that keeps one progress value, a fraction where 0 is the start and 1 is the
 * end, in step across the slider, the CurProgress property and the text readout. A DispatcherTimer
 * adds StepProgress on each tick at an interval of 1000 ms divided by the chosen speed. The
 * buttons move progress by SkipStep or to either end and raise SeekRequested so the host can
 * follow. The host can supply readout text through the ProgressConverter command and can block a
 * play/pause click through PlayStartStop. InitializeComponent must resolve the named parts before
 * the constructor wires the timer and handlers.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PlayProgressBar : UserControl
    {

        public static readonly StyledProperty<string> ProgressTipTextProperty =
            AvaloniaProperty.Register<PlayProgressBar, string>(nameof(ProgressTipText), "");

        /// <summary>
        /// Each timer tick adds this amount. With the default 0.001 at 1x speed (1000 ms ticks), a
        /// run from 0 to 1 takes 1000 ticks, about 1000 seconds. At 10x (100 ms ticks) it takes
        /// about 100 seconds.
        /// </summary>
        public static readonly StyledProperty<double> StepProgressProperty =
            AvaloniaProperty.Register<PlayProgressBar, double>(nameof(StepProgress), 0.001);

        /// <summary>
        /// Rewind and FastForward move by this amount and clamp to 0 or 1. For example, 0.004 -
        /// 0.01 becomes 0.
        /// </summary>
        public static readonly StyledProperty<double> SkipStepProperty =
            AvaloniaProperty.Register<PlayProgressBar, double>(nameof(SkipStep), 0.01);

        /// <summary>
        /// The markup binds this to the IsEnabled of the slider, the readout, the four skip icons
        /// and the speed box, but not the play toggle.
        /// </summary>
        public static readonly StyledProperty<bool> IsEnableControlProperty =
            AvaloniaProperty.Register<PlayProgressBar, bool>(nameof(IsEnableControl), true);

        /// <summary>
        /// The markup binds this only to the play toggle's IsEnabled.
        /// </summary>
        public static readonly StyledProperty<bool> IsEnablePlayProperty =
            AvaloniaProperty.Register<PlayProgressBar, bool>(nameof(IsEnablePlay), true);

        /// <summary>
        /// The markup binds this two-way to the toggle's IsChecked, so setting it flips the toggle,
        /// and that starts or pauses the timer. The drag handlers also read it to know whether to
        /// resume the timer.
        /// </summary>
        public static readonly StyledProperty<bool> IsPlayingProperty =
            AvaloniaProperty.Register<PlayProgressBar, bool>(nameof(IsPlaying), false);

        /// <summary>
        /// This is a direct property backed by _CurProgress, and it has data validation. Assigning
        /// it, including through SetValue, runs the CurProgress setter and so pushes the value into
        /// the slider.
        /// </summary>
        public static readonly DirectProperty<PlayProgressBar, double> CurProgressProperty =
            AvaloniaProperty.RegisterDirect<PlayProgressBar, double>(nameof(CurProgress),
                getter: chart => chart.CurProgress,
                setter: (chart, curProgress) => chart.CurProgress = curProgress,
                enableDataValidation: true);

        /// <summary>
        /// Assigning this selects the matching SpeedLevels key in the combo box. A value with no
        /// matching entry is stored, but the selection and the timer interval stay as they are.
        /// </summary>
        public static readonly DirectProperty<PlayProgressBar, int> PlaySpeedProperty =
            AvaloniaProperty.RegisterDirect<PlayProgressBar, int>(nameof(PlaySpeed),
                getter: chart => chart.PlaySpeed,
                setter: (chart, playSpeed) => chart.PlaySpeed = playSpeed,
                enableDataValidation: true);

        /// <summary>
        /// This runs with a ProgressConvertArgs whose DisplayText the host fills in. It is used
        /// only when CanExecute(null) is true.
        /// </summary>
        public static readonly StyledProperty<ICommand> ProgressConverterProperty =
            AvaloniaProperty.Register<PlayProgressBar, ICommand>(nameof(ProgressConverter));

        public static readonly StyledProperty<ICommand> ProgressChangedCommandProperty =
            AvaloniaProperty.Register<PlayProgressBar, ICommand>(nameof(ProgressChangedCommand));

        /// <summary>
        /// This runs on every press of the play toggle, before the toggle flips. If the command
        /// sets Cancel, the press is blocked.
        /// </summary>
        public static readonly StyledProperty<ICommand> PlayStartStopProperty =
            AvaloniaProperty.Register<PlayProgressBar, ICommand>(nameof(PlayStartStop));


        public event EventHandler<ProgressChangedEventArgs>? ProgressChanged;
        public event EventHandler<PlayStatusChangedEventArgs>? PlayStatusChanged;
        public event Action? PlayStarted;
        public event Action? PlayPaused;
        public event Action? PlayStopped;
        public event Action? DragStarted;
        public event Action? DragCompleted;
        public event Action<double>? SeekRequested;
        public event Action? FastForwardRequested;
        public event Action? RewindRequested;
        public event Action<int>? SpeedChanged;

        public string ProgressTipText
        {
            get => GetValue(ProgressTipTextProperty);
            set => SetValue(ProgressTipTextProperty, value);
        }

        public double StepProgress
        {
            get => GetValue(StepProgressProperty);
            set => SetValue(StepProgressProperty, value);
        }

        public double SkipStep
        {
            get => GetValue(SkipStepProperty);
            set => SetValue(SkipStepProperty, value);
        }

        public bool IsEnableControl
        {
            get => GetValue(IsEnableControlProperty);
            set => SetValue(IsEnableControlProperty, value);
        }

        public bool IsEnablePlay
        {
            get => GetValue(IsEnablePlayProperty);
            set => SetValue(IsEnablePlayProperty, value);
        }

        public bool IsPlaying
        {
            get => GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        public double _CurProgress = default!;
        public double CurProgress
        {
            get => _CurProgress;
            set
            {
                if (value == _CurProgress)
                    return;

                // SetProgress stores the value directly, so it does not re-enter this setter.
                if (SetAndRaise(CurProgressProperty, ref _CurProgress, value))
                {
                    SetProgress(_CurProgress);
                }
            }
        }


        public int _PlaySpeed = default!;
        public int PlaySpeed
        {
            get => _PlaySpeed;
            set
            {
                // This only runs when the value really changes, so the combo box handler's own
                // SetValue call does not loop.
                if (SetAndRaise(PlaySpeedProperty, ref _PlaySpeed, value))
                {
                    foreach (var item in SpeedLevels)
                    {
                        if (item.Value == _PlaySpeed)
                        {
                            // This reselects only when the text differs. The handler's SetValue
                            // therefore finds its key already selected. A programmatic change does
                            // fire SelectionChanged, which updates the timer interval.
                            if (null != SpeedComboBox && string.Compare(SpeedComboBox.SelectedItem.ToString(), item.Key) != 0)
                            {
                                SpeedComboBox.SelectedItem = item.Key;
                            }
                            break;
                        }
                    }
                }
            }
        }

        public ICommand ProgressConverter
        {
            get => GetValue(ProgressConverterProperty);
            set => SetValue(ProgressConverterProperty, value);
        }

        public ICommand ProgressChangedCommand
        {
            get => GetValue(ProgressChangedCommandProperty);
            set => SetValue(ProgressChangedCommandProperty, value);
        }

        public ICommand PlayStartStop
        {
            get => GetValue(PlayStartStopProperty);
            set => SetValue(PlayStartStopProperty, value);
        }

        private DispatcherTimer _playTimer = default!;

        /// <summary>
        /// The keys are the combo box entries, and the values are the speed factors. The timer
        /// interval is 1000 / factor ms; for example, 30 gives about 33.3 ms.
        /// </summary>
        public Dictionary<string, int> SpeedLevels { get; } = new Dictionary<string, int>
        {
            { "1倍", 1 },
            { "3倍", 3 },
            { "10倍", 10 },
            { "30倍", 30 },
            { "60倍", 60 },
            { "120倍", 120 }
        };

        /// <summary>
        /// The starting value 1 matches the entry at index 0, which InitializeSpeedComboBox selects
        /// first.
        /// </summary>
        public int CurrentSpeedLevel { get; private set; } = 1;

        public class ProgressChangedEventArgs : EventArgs
        {
            public double Progress { get; }
            public ProgressChangedEventArgs(double progress)
            {
                Progress = progress;
            }
        }

        public class PlayStatusChangedEventArgs : EventArgs
        {
            public bool IsPlaying { get; }
            public PlayStatusChangedEventArgs(bool isPlaying)
            {
                IsPlaying = isPlaying;
            }
        }

        /// <summary>
        /// This is mutable so the converter command can write DisplayText back. If DisplayText is
        /// left empty, the readout falls back to a percentage.
        /// </summary>
        public class ProgressConvertArgs
        {
            public double Progress { get; set; }
            public string DisplayText { get; set; } = string.Empty;
        }

        /// <summary>
        /// NowIsPlay holds the toggle's IsChecked at press time, which is the state before the
        /// click. Cancel comes from CancelEventArgs.
        /// </summary>
        public class PlayStartConvertArgs : CancelEventArgs
        {
            public PlayStartConvertArgs() { }
            public PlayStartConvertArgs(bool? bisPlay, bool cancel) : base(cancel)
            {
                NowIsPlay = bisPlay;
            }

            public bool? NowIsPlay { get; set; }
        }


        public PlayProgressBar()
        {
            // This must come first, because the following lines dereference Slider,
            // PlayPauseToggle and SpeedComboBox.
            InitializeComponent();
            // The timer must exist before InitializeSpeedComboBox sets its Interval.
            _playTimer = new DispatcherTimer();
            _playTimer.Tick += OnPlayTimerTick;

            InitializeSpeedComboBox();

            Slider.ProgressChanged += OnSliderProgressChanged;
            Slider.DragStarted += OnSliderDragStarted;
            Slider.DragCompleted += OnSliderDragCompleted;

            PlayPauseToggle.IsCheckedChanged += PlayPauseToggle_IsCheckedChanged;
            // This is a tunnel handler that skips presses already handled. It runs before the
            // toggle's own press handling, so marking the press handled keeps the toggle from
            // flipping.
            PlayPauseToggle.AddHandler(PointerPressedEvent, PlayPauseToggle_PointerPressed, RoutingStrategies.Tunnel, false);
        }

        private void InitializeSpeedComboBox()
        {
            SpeedComboBox.ItemsSource = SpeedLevels.Keys;
            // The initial selection is made before the handler is subscribed, so it does not run
            // here. That is why the interval is set directly from CurrentSpeedLevel: 1 gives 1000
            // ms. Math.Max keeps the divisor at least 1.
            SpeedComboBox.SelectedIndex = 0;
            _playTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(CurrentSpeedLevel, 1));
            SpeedComboBox.SelectionChanged += OnSpeedComboBoxSelectionChanged;
        }

        public void SetStepProgress(double stepProgress)
        {
            // Clamps to the range 0 to 1: for example, 1.5 becomes 1.0 and -0.2 becomes 0. A step
            // of 0 leaves ticks that never advance.
            StepProgress = Math.Max(0, Math.Min(1.0, stepProgress));
        }

        /// <summary>
        /// This does not clamp, so callers keep the value within 0 to 1. The slider is set first so
        /// that UpdateTimeDisplay reads the new value.
        /// </summary>
        public void SetProgress(double progress)
        {
            Slider.CurrentProgress = progress;
            UpdateTimeDisplay();
            // This stores the value without going through the CurProgress setter.
            SetAndRaise(CurProgressProperty, ref _CurProgress, progress);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(progress));
        }



        public void StartPlay()
        {
            // Pressing play at the end restarts from 0 and tells the host to seek there.
            if (Slider.CurrentProgress >= 1.0)
            {
                SetProgress(0);
                SeekRequested?.Invoke(0);
            }

            // This leaves IsPlaying alone, because the toggle's binding drives that property.
            _playTimer.Start();
            PlayStarted?.Invoke();
            PlayStatusChanged?.Invoke(this, new PlayStatusChangedEventArgs(true));
        }

        public void StopPlay()
        {
            // This matches PausePlay except that it raises PlayStopped. The tick handler calls it
            // when progress reaches the end.
            _playTimer.Stop();
            PlayStopped?.Invoke();
            PlayStatusChanged?.Invoke(this, new PlayStatusChangedEventArgs(false));
        }

        public void TogglePlayPause(bool bStart)
        {

            // bStart is the toggle's new IsChecked value.
            if (bStart)
            {
                StartPlay();
            }
            else
            {
                PausePlay();
            }
        }

        public void PausePlay()
        {
            _playTimer.Stop();
            PlayPaused?.Invoke();
            PlayStatusChanged?.Invoke(this, new PlayStatusChangedEventArgs(false));
        }

        public void RewindToStart()
        {
            SetProgress(0);
            SeekRequested?.Invoke(0);
        }

        public void Rewind()
        {
            // The request event fires before the progress moves, so its handlers still see the old
            // Slider.CurrentProgress.
            RewindRequested?.Invoke();

            double newProgress = Math.Max(0, Slider.CurrentProgress - SkipStep);
            SetProgress(newProgress);
            SeekRequested?.Invoke(newProgress);
        }

        public void FastForward()
        {
            FastForwardRequested?.Invoke();

            // For example, 0.995 + 0.01 is clamped to 1.0.
            double newProgress = Math.Min(1.0, Slider.CurrentProgress + SkipStep);
            SetProgress(newProgress);
            SeekRequested?.Invoke(newProgress);
        }

        public void FastToEnd()
        {
            SetProgress(1.0);
            SeekRequested?.Invoke(1.0);
        }


        public void SetEnabled(bool enabled)
        {
            // This recolors and enables the parts directly, on top of the IsEnableControl
            // bindings.
            IsEnabled = enabled;
            UpdateControlStates();
        }


        private void OnSliderProgressChanged(object? sender, PlaySlider.ProgressChangedEventArgs e)
        {
            UpdateTimeDisplay();

            // The slider already holds the value, so it is stored without going through the
            // CurProgress setter.
            SetAndRaise(CurProgressProperty, ref _CurProgress, e.Progress);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(e.Progress));
        }

        private void OnSliderDragStarted()
        {
            // The timer stops while dragging so ticks don't move the thumb under the user.
            // IsPlaying stays true, so DragCompleted can resume.
            if (IsPlaying)
            {
                _playTimer.Stop();
            }
            DragStarted?.Invoke();
        }

        private void OnSliderDragCompleted()
        {
            var progress = Slider.CurrentProgress;
            // The host is told to seek only once, at release, with the final position.
            SeekRequested?.Invoke(progress);
            SetAndRaise(CurProgressProperty, ref _CurProgress, progress);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(progress));

            if (IsPlaying)
            {
                _playTimer.Start();
            }

            DragCompleted?.Invoke();
        }

        private void OnPlayTimerTick(object? sender, EventArgs e)
        {
            var nextProgress = Slider.CurrentProgress + StepProgress;

            // For example, 0.9995 + 0.001 = 1.0005 is clamped to 1.0. StopPlay runs before
            // SetProgress, so PlayStopped fires before the last ProgressChanged.
            if (nextProgress >= 1.0)
            {
                nextProgress = 1.0;
                StopPlay();
                PlayPauseToggle.IsCheckedChanged -= PlayPauseToggle_IsCheckedChanged;
                IsPlaying = false;
                PlayPauseToggle.IsCheckedChanged += PlayPauseToggle_IsCheckedChanged;
            }

            SetProgress(nextProgress);
        }

        private void OnRewindToStartClick(object? sender, RoutedEventArgs e)
        {
            RewindToStart();
        }

        private void OnRewindClick(object? sender, RoutedEventArgs e)
        {
            Rewind();
        }

        private void PlayPauseToggle_IsCheckedChanged(object? sender, RoutedEventArgs e)
        {
            // This also runs when IsPlaying changes through the binding. A null IsChecked counts
            // as false and pauses.
            if (sender is ToggleButton toggle)
            {
                TogglePlayPause(toggle.IsChecked ?? false);
            }
        }

        private void PlayPauseToggle_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (sender is ToggleButton toggle)
            {
                // The toggle has not flipped yet, so IsChecked is the state before the click.
                PlayStartConvertArgs args = new PlayStartConvertArgs(toggle.IsChecked, false);

                PlayStartStop?.Execute(args);

                if (args.Cancel)
                {
                    e.Handled = true;
                }
            }
        }

        private void OnFastForwardClick(object? sender, RoutedEventArgs e)
        {
            FastForward();
        }

        private void OnFastToEndClick(object? sender, RoutedEventArgs e)
        {
            FastToEnd();
        }

        private void OnSpeedComboBoxSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            string selectedItem = SpeedComboBox.SelectedItem?.ToString();

            // A null or unknown selection changes nothing. SetValue runs the PlaySpeed setter,
            // which finds this key already selected.
            if (!string.IsNullOrEmpty(selectedItem) && SpeedLevels.TryGetValue(selectedItem, out int speedFactor))
            {
                CurrentSpeedLevel = speedFactor;
                SetValue(PlaySpeedProperty, speedFactor);
                // For example, 60 gives about 16.7 ms per tick. Math.Max keeps the divisor at
                // least 1.
                _playTimer.Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(speedFactor, 1));
                SpeedChanged?.Invoke(speedFactor);
            }
        }

        private void UpdateTimeDisplay()
        {
            string displayText = string.Empty;

            if (ProgressConverter != null && ProgressConverter.CanExecute(null))
            {
                ProgressConvertArgs args = new ProgressConvertArgs
                {
                    Progress = Slider.CurrentProgress,
                };
                ProgressConverter.Execute(args);
                displayText = args.DisplayText;
            }

            // This covers both a missing converter and a converter that left DisplayText empty.
            // The readout then shows a whole percentage in the current culture, such as 26% for
            // 0.256.
            if (string.IsNullOrEmpty(displayText))
            {
                displayText = $"{Slider.CurrentProgress:P0}";
            }

            TimeText.Text = displayText;
        }

        private void UpdateControlStates()
        {
            // The blue brush is used when enabled and the gray one when disabled.
            var brushKey = IsEnabled ? BrushKeys.Blue6 : BrushKeys.Gray6;
            if(PlayPauseToggle.Content is global::Avalonia.Controls.Shapes.Path playPauseIcon)
            {
                playPauseIcon.Fill = PrivotecTheme.Brushes[brushKey];
            }

            // The play toggle's IsEnabled is not set here; IsEnablePlay governs it through its
            // binding.
            RewindToStartIcon.IsEnabled = IsEnabled;
            RewindIcon.IsEnabled = IsEnabled;
            FastForwardIcon.IsEnabled = IsEnabled;
            FastToEndIcon.IsEnabled = IsEnabled;
            Slider.IsEnabled = IsEnabled;
            SpeedComboBox.IsEnabled = IsEnabled;
        }

    }
}
