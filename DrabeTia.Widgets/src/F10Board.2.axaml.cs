/*
 * Shows a pop-up board holding four lists of F10Data, bound through styled properties, and fades
 * its text away after use. Open makes it visible and reports the show, Close hides it on the UI
 * thread, and the pointer handlers switch between the Display and StartHide paths. StartHide and
 * Display share the stopHide flag: a fade loop runs on a worker thread and stops once Display sets
 * the flag. While isFirstDisplay holds, the pointer handlers pause and resume the shared
 * GlobalTimers instead, and TimerElapedCallBack ends that phase and starts the fade.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.DataModel;
using Privotec.Core.Extension;
using Privotec.Core.Misc.Extensions;
using DrabeTia.Glue;
using DrabeTia.Util;
using System.Threading.Tasks;
using Avalonia.Input;
using DrabeTia.Util.Extensions;
using Privotec.Sdk.Extensions;
using Privotec.Cbas;
using Avalonia.Interactivity;

namespace DrabeTia.Widgets
{
    public class F10Board : UserControl, ITimerCallBackSettable
    {
        public static readonly StyledProperty<IEnumerable<F10Data>> BussinessProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Bussiness));
        public IEnumerable<F10Data> Bussiness
        {
            get => GetValue(BussinessProperty);
            set => SetValue(BussinessProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> UnbanProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Unban));
        public IEnumerable<F10Data> Unban
        {
            get => GetValue(UnbanProperty);
            set => SetValue(UnbanProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> UnderweightProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Underweight));
        public IEnumerable<F10Data> Underweight
        {
            get => GetValue(UnderweightProperty);
            set => SetValue(UnderweightProperty, value);
        }

        public static readonly StyledProperty<IEnumerable<F10Data>> DividendsProperty =
            AvaloniaProperty.Register<F10Board, IEnumerable<F10Data>>(nameof(Dividends));
        public IEnumerable<F10Data> Dividends
        {
            get => GetValue(DividendsProperty);
            set => SetValue(DividendsProperty, value);
        }

        private readonly Border back_border;
        private readonly StackPanel text_panel;
        private readonly Border tip_border;
        /// <summary>
        /// Display sets this to cancel a running fade, and StartHide clears it before starting a
        /// new loop.
        /// </summary>
        private bool stopHide = false;
        private bool isFirstDisplay = false;

        public bool IsClosing { get; private set; }
        public F10Board()
        {
            InitializeComponent();
            // These lookups must follow InitializeComponent, because the named controls exist only
            // after the XAML is loaded.
            back_border = this.FindControl<Border>("back_border");
            text_panel = this.FindControl<StackPanel>("text_panel");
            tip_border = this.FindControl<Border>("tip_border");
        }

        public async Task Open()
        {
            // The earlier visibility decides whether the show is reported, so repeated Open calls
            // on a visible board send it once.
            bool visible = IsVisible;
            IsVisible = true;
            tip_border.IsVisible = false;
            if (!visible)
            {
                PrivotecCbas.Current.SendShow(new[] { "个股", "分时", "简版F10" });
            }

            // The returned task completes only after this ten-second wait, so callers that await
            // Open are held that long. Close is then called without being awaited, and only if
            // IsClosing is true at that moment.
            await Task.Factory.StartNew(
                () =>
                {
                    System.Threading.Thread.Sleep(10000);
                    if (IsClosing)
                    {
                        Close();
                    }
                });
        }

        public async Task Close()
        {
            // Open's worker thread can call this, so the visibility change is marshalled to the UI
            // thread.
            await Dispatcher.UIThread.InvokeAsync(
                () =>
                {
                    IsVisible = false;
                },
                DispatcherPriority.Normal);

            IsClosing = false;
            // Detaching the handlers keeps pointer movement from restarting the fade or the timer
            // after closing.
            PointerEnter -= F10Board_PointerEnter;
            PointerLeave -= F10Board_PointerLeave;
        }

        public void StartHide()
        {
            stopHide = false;
            Task.Run(() =>
            {
                // This counts down from 100 to 0 in 20 ms steps, about two seconds in all. At opac
                // 50 the text opacity is 0.5.
                int opac = 100;
                while (opac >= 0)
                {
                    System.Threading.Thread.Sleep(20);
                    if (stopHide)
                        return;

                    // The callback reads opac when it runs on the UI thread, not when it is
                    // posted, so it may see an already decremented value.
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        // This is checked again because Display may run between posting and
                        // running the callback.
                        if (!stopHide)
                        {
                            text_panel.Opacity = opac / 100.0;
                        }

                        if (back_border.Opacity > 0.0)
                            back_border.Opacity = 0.0;
                    }, DispatcherPriority.Normal);
                    opac--;
                }
            });
        }

        public void Display()
        {
            text_panel.Opacity = 1;
            // A running StartHide loop ends at its next 20 ms check.
            stopHide = true;
        }

        public event ControlClosingEventHandler Closing;
        public event SizeChangedEventHandler SizeChanged;

        public void TimerElapedCallBack()
        {
            // This ends the first-display phase, so later pointer leaves fade directly instead of
            // resuming the timer.
            isFirstDisplay = false;
            GlobalTimers.Instance.UnRegistry(this);
            StartHide();
        }

        private void F10Board_PointerLeave(object sender, PointerEventArgs e)
        {
            back_border.Opacity = 0.0;
            // During the first display the timer decides when to fade, so leaving only resumes it.
            if (isFirstDisplay)
            {
                GlobalTimers.Instance.ContinueTimer(this);
            }
            else
            {
                StartHide();
            }
        }

        void F10Board_PointerEnter(object sender, PointerEventArgs e)
        {
            if (isFirstDisplay)
            {
                GlobalTimers.Instance.PauseTimer(this);
            }
            else
            {
                PrivotecCbas.Current.SendShow(new[] { "个股", "分时", "简版F10" });
            }
            // The background shows and any fade is cancelled while the pointer is over the board.
            back_border.Opacity = 0.8;
            Display();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size res = base.ArrangeOverride(finalSize);
            // Listeners receive the arranged size on every arrange pass, not only when it changes.
            SizeChanged?.Invoke(res);
            return res;
        }
    }
}
