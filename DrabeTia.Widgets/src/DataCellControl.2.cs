/*
 * Wraps one grid cell's DataCellSeries and turns pointer input into actions: a press runs a button
 * cell's action, and movement over a security-name cell reports through two public callbacks
 * whether the pointer is inside the cell's mark rectangle. It can also hold the cell background
 * red or green for 1.5 seconds, building each animation on first use and reusing it after that.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI;
using System;

namespace DrabeTia.Widgets
{
	/// <summary>
	/// <see cref="DataGridSeries"/> 作为单元格模板数据
	/// </summary>
	internal class DataCellControl : Border
	{
		#region 动画用资源

		private Animation _raiseAnimation;

		private Animation _fallAnimation;

		private readonly double _duration = 1.5;

		#endregion

		public DataCellSeries DataCell;

		#region 鼠标事件处理
		private void DataCellControl_PointerPressed(object sender, PointerPressedEventArgs e)
		{
			// Only button cells react to a press; every other cell type ignores it.
			if(DataCell.CellData is ButtonGridCell buttonGridCell)
			{
				buttonGridCell.Action?.Invoke();
			}
		}

		public Action<object, Privotec.Core.Security> MarkPointerEnterHandler;
		public Action MarkPointerLeaveHandler;

		private void DataCellControl_PointerMoved(object sender, PointerEventArgs e)
		{
			if (DataCell.CellData is SecurityNameGridCell securityNameCell)
			{
				var mousePoint = e.GetPosition(this);
				// Strict comparisons mean a point exactly on the mark's edge counts as outside.
				// The leave callback fires on every move outside the mark, not only when the
				// pointer crosses out of it.
				if ((DataCell.MarkRect.Left < mousePoint.X) &&//左面
					(mousePoint.X < DataCell.MarkRect.Right) &&//右
					(DataCell.MarkRect.Top < mousePoint.Y) &&
					(mousePoint.Y < DataCell.MarkRect.Bottom))
				{
					MarkPointerEnterHandler?.Invoke(this, securityNameCell.Security);
				}
				else
				{
					MarkPointerLeaveHandler?.Invoke();
				}
			}
		}

		private void DataCellControl_PointerLeave(object sender, PointerEventArgs e)
		{
			// Leaving the control always reports a leave, even when the last move was still inside
			// the mark.
			MarkPointerLeaveHandler?.Invoke();
		}
		#endregion

		#region  动画处理
		public void CallRaiseAnimation()
		{
			if (_raiseAnimation == null)
			{
				// If the brush is missing or is not a solid brush, nothing is cached, so the next
				// call tries the lookup again.
				if (!Application.Current.TryFindResource(BrushKeys.Red3, out var res))
				{
					return;
				}

				if (!(res is SolidColorBrush))
				{
					return;
				}

				var bg_res = res as SolidColorBrush;

				// Both key frames set the same brush, so the background stays that color for the
				// whole duration instead of fading.
				var bg_startColor = new KeyFrame()
				{
					Cue = new Cue(0),
					Setters =
						{
							new Avalonia.Styling.Setter(BackgroundProperty,bg_res),
						}
				};
				var bg_endColor = new KeyFrame()
				{
					Cue = new Cue(1),
					Setters =
						{
							new Avalonia.Styling.Setter(BackgroundProperty,bg_res),
						}
				};
				_raiseAnimation = new Animation();
				_raiseAnimation.Duration = TimeSpan.FromSeconds(_duration);
				_raiseAnimation.Children.Add(bg_startColor);
				_raiseAnimation.Children.Add(bg_endColor);
			}

			// The returned task is not awaited, so this method returns while the animation is
			// still running.
			_raiseAnimation.RunAsync(this, null);
		}

		public void CallFallAnimation()
		{
			if (_fallAnimation == null)
			{
				// Mirrors the raise path with the Green3 brush; a failed lookup also leaves
				// _fallAnimation null so the next call retries it.
				if (!Application.Current.TryFindResource(BrushKeys.Green3, out var res))
				{
					return;
				}

				if (!(res is SolidColorBrush))
				{
					return;
				}

				var bg_res = res as SolidColorBrush;
				var bg_startColor = new KeyFrame()
				{
					Cue = new Cue(0),
					Setters =
						{
							new Avalonia.Styling.Setter(BackgroundProperty,bg_res),
						}
				};
				var bg_endColor = new KeyFrame()
				{
					Cue = new Cue(1),
					Setters =
						{
							new Avalonia.Styling.Setter(BackgroundProperty,bg_res),
						}
				};
				_fallAnimation = new Animation();
				_fallAnimation.Duration = TimeSpan.FromSeconds(_duration);
				_fallAnimation.Children.Add(bg_startColor);
				_fallAnimation.Children.Add(bg_endColor);
			}

			_fallAnimation.RunAsync(this, null);
		}
		#endregion

	}
}
