/*
 * Shows four bound lists of F10Data in an overlay whose frame and text react to the pointer.
 * Entering shows the frame and full-opacity text and cancels any fade. Leaving starts a two-second
 * background fade of the text, or, while isFirstDisplay is set, resumes the paused GlobalTimers
 * countdown whose callback starts that fade. Clicking close detaches the pointer handlers, shows
 * the reopen tip and hides the control ten seconds later if IsClosing is still set; Close clears
 * IsClosing and reattaches the handlers.
 */
namespace DrabeTia.Widgets
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Diagnostics;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using Avalonia.Markup.Xaml;

    using Privotec.Cbas;

    using DrabeTia.Glue;
    using DrabeTia.UI.Avalonia.Controls;
    using DrabeTia.Util;

    public partial class F10Board : UserControl, DrabeTia.Util.ITimerCallBackSettable
    {
        /// <summary>
        /// Display sets this to cancel a running fade, and StartHide clears it before starting a
        /// new one; both the background fade task and the UI thread read it.
        /// </summary>
        private bool stopHide;
        /// <summary>
        /// Incremented by StartHide so that a fade started earlier stops once a newer one begins.
        /// </summary>
        private int hideGeneration;
        /// <summary>
        /// Chooses between the shared timer and an immediate fade on pointer events; it is cleared
        /// once the timer callback runs.
        /// </summary>
        private bool isFirstDisplay;

        public event ControlClosingEventHandler? Closing;

#pragma warning disable SA1201 // Elements should appear in the correct order
        public event SizeChangedEventHandler? SizeChanged;
#pragma warning restore SA1201 // Elements should appear in the correct order

        public IEnumerable<F10Data> Bussiness
        {
            get => GetValue(BussinessProperty);
            set => SetValue(BussinessProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> BussinessProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Bussiness));

        /// <summary>
        /// In the XAML the Unban, Underweight and Dividends lists are hidden while their source is
        /// null, but Bussiness always shows.
        /// </summary>
        public IEnumerable<F10Data> Unban
        {
            get => GetValue(UnbanProperty);
            set => SetValue(UnbanProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> UnbanProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Unban));

        public IEnumerable<F10Data> Underweight
        {
            get => GetValue(UnderweightProperty);
            set => SetValue(UnderweightProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> UnderweightProperty =
            AvaloniaProperty.Register<F10Board,IEnumerable<F10Data>>(
                nameof(Underweight));

        public IEnumerable<F10Data> Dividends
        {
            get => GetValue(DividendsProperty);
            set => SetValue(DividendsProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> DividendsProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Dividends));

        /// <summary>
        /// Set on close click and cleared by Close; the delayed hide only proceeds if this is still
        /// true after ten seconds.
        /// </summary>
        public bool IsClosing { get; private set; }

        public F10Board()
        {
            InitializeComponent();
            PointerEntered += F10Board_PointerEnter;
            PointerExited += F10Board_PointerLeave;
        }

        public async Task Open()
        {
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                // Usage is reported only when the board goes from hidden to visible, so Open on a
                // board already shown sends nothing.
                if (!IsVisible)
                {
                    PrivotecCbas.Current.SendShow("个股", "分时", "简版F10");
                }

                IsVisible = true;
                // Hides the reopen hint that Close_Click made visible.
                tip_border.IsVisible = false;
            });
        }

        public async Task Close()
        {
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                IsVisible = false;
                // Ends a close click, so the tools menu can open the board again with its text and
                // pointer handlers back.
                if (IsClosing)
                {
                    IsClosing = false;
                    PointerEntered += F10Board_PointerEnter;
                    PointerExited += F10Board_PointerLeave;
                    text_panel.Opacity = 1;
                }
            });
        }

        public void StartHide()
        {
            stopHide = false;
            int generation = Interlocked.Increment(ref hideGeneration);
            // Runs 101 steps of 20 ms each, about two seconds, as the opacity falls from 1.00
            // through 0.99 to 0.00 while kAlpha goes from 100 to 0.
            _ = Task.Run(() =>
            {
                for (int kAlpha = 100; kAlpha >= 0; --kAlpha)
                {
                    Thread.Sleep(20);
                    if (stopHide || generation != Volatile.Read(ref hideGeneration))
                    {
                        return;
                    }
                    _ = Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        // Checked again on the UI thread so that a Display call made after a step
                        // was queued still wins.
                        if (!stopHide && generation == Volatile.Read(ref hideGeneration))
                        {
                            this.text_panel.Opacity = kAlpha / 100.0;
                            // Clears the frame once per step in case pointer entry had shown it.
                            if (this.back_border.Opacity > 0)
                            {
                                this.back_border.Opacity = 0;
                            }
                        }
                    });
                }
            });
        }

        public void Display()
        {
            text_panel.Opacity = 1;
            stopHide = true;
        }

        public void TimerElapedCallBack()
        {
            // From now on, pointer exits fade directly instead of resuming the timer.
            isFirstDisplay = false;
            GlobalTimers.Instance.UnRegistry(this);
            StartHide();
        }

        private void F10Board_PointerLeave(object? sender, PointerEventArgs e)
        {
            this.back_border.Opacity = 0;

            if (isFirstDisplay)
            {
                GlobalTimers.Instance.ContinueTimer(this);
            }
            else
            {
                StartHide();
            }
        }

        private void F10Board_PointerEnter(object? sender, PointerEventArgs e)
        {
            if (isFirstDisplay)
            {
                // Pausing keeps the text up while hovered; the show event is only reported outside
                // the first timed display.
                GlobalTimers.Instance.PauseTimer(this);
            }
            else
            {
                PrivotecCbas.Current.SendShow("个股", "分时", "简版F10");
            }
            // The frame at 0.8 opacity marks hover, and Display restores the text and stops any
            // fade.
            this.back_border.Opacity = 0.8;
            Display();
        }

        private void Close_Click(object? sender, RoutedEventArgs e)
        {
            IsClosing = true;
            Closing?.Invoke(this);
            tip_border.IsVisible = true;
            // Unsubscribed so that hovering no longer brings the text back after closing.
            this.PointerEntered -= F10Board_PointerEnter;
            this.PointerExited -= F10Board_PointerLeave;
            this.back_border.Opacity = 0;
            this.text_panel.Opacity = 0;
            PrivotecCbas.Current.SendAction(
                CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.NO_OPER }, "个股", "分时", "简版F10", "关闭");
            _ = Task.Run(() =>
            {
                // Close dispatches to the UI thread, so calling it from this pool thread is
                // allowed.
                Thread.Sleep(10000);
                if (IsClosing)
                {
                    Close();
                }
            });
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var rst = base.ArrangeOverride(finalSize);
            // Listeners get the arranged size after every arrange pass, even when the size has not
            // changed.
            SizeChanged?.Invoke(rst);
            return rst;
        }
    }

    public delegate void ControlClosingEventHandler(object sender);

    public delegate void SizeChangedEventHandler(Size size);
}
