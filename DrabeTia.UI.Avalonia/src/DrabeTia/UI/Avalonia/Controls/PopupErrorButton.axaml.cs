/*
 * Lets a popup close after a delay: setting IsDelayOpen to true stops any running close timer and
 * opens it at once, while setting it to false starts a System.Timers.Timer of DelayCloseTime
 * milliseconds. When the timer fires, work moves to the UI thread, and the popup closes unless the
 * pointer rests over it; in that case it closes on the next pointer move.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Threading;

namespace DrabeTia.UI.Avalonia.Controls
{
	public class DelayPopup : Popup
	{
		public static readonly DirectProperty<DelayPopup, bool> IsDelayOpenProperty =
			AvaloniaProperty.RegisterDirect<DelayPopup, bool>("IsDelayOpen",
			(control) => control._isDelayOpen,
			(control, isOpen) =>
			{
				// Runs on a timer thread, so popup state is only touched inside the UI-thread
				// dispatch.
				void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
				{
					Dispatcher.UIThread.InvokeAsync(() =>
					{
						control._localTimer.Elapsed -= OnElapsed;
						control._localTimer.Stop();
						if(control._isDelayOpen)
						{
							return;
						}
						if(control.IsPointerOver)
						{
							control.PointerMoved -= OnPointerMoved;
							control.PointerMoved += OnPointerMoved;
						}
						else
						{
							control.IsOpen = false;
						}
					});
				}
				void OnPointerMoved(object sender, PointerEventArgs e)
				{
					Dispatcher.UIThread.InvokeAsync(() =>
					{
						control.PointerMoved -= OnPointerMoved;
						if(!control._isDelayOpen)
						{
							control.IsOpen = false;
						}
					});
				}
				control._isDelayOpen = isOpen;
				if(isOpen)
				{
					if(control._localTimer != null)
					{
						control._localTimer.Stop();
						control._localTimer.Elapsed -= OnElapsed;
					}
					control.IsOpen = true;
				}
				else
				{
					// Example: with DelayCloseTime 2000, the popup stays open about two seconds
					// after IsDelayOpen goes false; with 0 or less, it closes at once.
					if(control.DelayCloseTime > 0)
					{
						if(control._localTimer != null)
						{
							control._localTimer.Stop();
						}
						else
						{
							control._localTimer = new System.Timers.Timer(control.DelayCloseTime);
						}
						control._localTimer.Elapsed -= OnElapsed;
						control._localTimer.Elapsed += OnElapsed;
						control._localTimer.Start();
					}
					else
					{
						control.IsOpen = false;
					}
				}
			}, false, BindingMode.OneWay, true);
		private bool _isDelayOpen;
		public System.Timers.Timer _localTimer { get; private set; }
		public int DelayCloseTime { get; set; }
		public bool IsDelayOpen
		{
			get => GetValue(IsDelayOpenProperty);
			set => SetValue(IsDelayOpenProperty, value);
		}
	}
}
