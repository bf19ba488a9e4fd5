/*
 * A popup that opens at once when IsDelayOpen becomes true but closes only DelayCloseTime
 * milliseconds after it becomes false. If the pointer is over the popup when the timer fires,
 * closing waits for the next pointer move. Each setter call creates new local handler closures and
 * stores them in fields. A handler from an earlier call sees that it is no longer the stored one
 * and does nothing. Timer callbacks run off the UI thread, so their work is posted to the
 * dispatcher.
 */
using System;
using System.Timers;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 鼠标移出Popup一段时间后自动关闭的Popup
    /// </summary>
    public class DelayPopup : Popup
    {
        /// <summary>
        /// The setter holds all open and close logic; data validation is enabled for this property.
        /// </summary>
        public static readonly DirectProperty<DelayPopup, bool> IsDelayOpenProperty =
           AvaloniaProperty.RegisterDirect<DelayPopup, bool>(nameof(IsDelayOpen), (control) => control._isDelayOpen, (control, isOpen) =>
           {
               control._isDelayOpen = isOpen;

               void PointerMovedHandler(object sender, PointerEventArgs e)
               {
                   Dispatcher.UIThread.InvokeAsync(() =>
                   {
                       // Unhooks itself first so it acts at most once.
                       control.PointerMoved -= PointerMovedHandler;
                       // Each setter call makes a new closure, so a delegate from an earlier call
                       // has a different target and compares unequal here.
                       if (control._pointerMovedHandler != (EventHandler<PointerEventArgs>)PointerMovedHandler) return;
                       control.IsOpen = false;
                   });
               }

               void ElapsedHandler(object sender, ElapsedEventArgs e)
               {
                   Dispatcher.UIThread.InvokeAsync(() =>
                   {
                       // Stopping matters because a Timer created this way restarts on its own
                       // after each Elapsed.
                       control._localTimer.Elapsed -= ElapsedHandler;
                       if (control._elapsedHandler != (ElapsedEventHandler)ElapsedHandler) return;
                       control._localTimer.Stop();
                       // With the pointer over the popup, closing is deferred to the next pointer
                       // move instead of happening now.
                       if (control.IsPointerOver)
                       {
                           control.PointerMoved -= PointerMovedHandler;
                           control.PointerMoved += PointerMovedHandler;
                       }
                       else
                       {
                           control.IsOpen = false;
                       }
                   });
               }

               // Detaches the previous call's handlers before the new ones replace them in the
               // fields.
               if (control._localTimer != null && control._elapsedHandler != null)
               {
                   control._localTimer.Elapsed -= control._elapsedHandler;
               }
               if (control._pointerMovedHandler != null)
               {
                   control.PointerMoved -= control._pointerMovedHandler;
               }
               control._elapsedHandler = ElapsedHandler;
               control._pointerMovedHandler = PointerMovedHandler;

               // Opening cancels any pending delayed close.
               if (isOpen)
               {
                   if (control._localTimer != null)
                   {
                       control._localTimer.Stop();
                       control._localTimer.Elapsed -= ElapsedHandler;
                   }
                   control.IsOpen = true;
               }
               else
               {
                   // A zero or negative delay closes at once without a timer.
                   if (control.DelayCloseTime <= 0)
                   {
                       control.IsOpen = false;
                       return;
                   }
                   else
                   {
                       if (control._localTimer != null)
                       {
                           control._localTimer.Stop();
                       }
                       else
                       {
                           // The interval is fixed when the timer is created, so later changes to
                           // DelayCloseTime do not affect an existing timer.
                           control._localTimer = new Timer(control.DelayCloseTime);
                       }
                       // Removing before adding keeps the handler from being subscribed twice on
                       // repeated false sets.
                       control._localTimer.Elapsed -= ElapsedHandler;
                       control._localTimer.Elapsed += ElapsedHandler;
                       control._localTimer.Start();
                   }
               }
           }, enableDataValidation: true);

        /// <summary>
        /// Backing value read and written directly by the property's getter and setter.
        /// </summary>
        private bool _isDelayOpen;

        private ElapsedEventHandler _elapsedHandler;

        private EventHandler<PointerEventArgs> _pointerMovedHandler;

        /// <summary>
        /// 延迟关闭的定时器
        /// </summary>
        public System.Timers.Timer _localTimer { get; private set; }

        /// <summary>
        /// 关闭延迟时间,单位:毫秒
        /// </summary>
        public int DelayCloseTime { get; set; }

        /// <summary>
        /// 弹出层是否显示
        /// </summary>
        public bool IsDelayOpen
        {
            get { return GetValue(IsDelayOpenProperty); }
            set { SetValue(IsDelayOpenProperty, value); }
        }
    }
}
