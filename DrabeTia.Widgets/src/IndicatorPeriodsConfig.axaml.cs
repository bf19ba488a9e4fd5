/*
 * Edits the custom candlestick periods. Setting Periods keeps the full list and passes its custom
 * entries to CustomPeriods, whose setter adds a placeholder row, sorts the rows and rebinds the
 * list box. Selecting a row fills the count and unit boxes. Save, by button or Enter, checks the
 * input and then either adds a period, when the placeholder or nothing is selected, or replaces
 * the selected one. Delete asks for confirmation first. Every edit builds a new list and assigns
 * it through the CustomPeriods setter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using Privotec.Core;
using Privotec.Core.Protocols;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Widgets
{
	public partial class IndicatorPeriodsConfig : UserControl
	{
		public static readonly DirectProperty<IndicatorPeriodsConfig, List<IndicatorPeriod>> PeriodsProperty =
			AvaloniaProperty.RegisterDirect<IndicatorPeriodsConfig, List<IndicatorPeriod>>(nameof(PeriodsProperty),
				control => control.periods, (control, value) =>
				{
					// A null value becomes an empty list, so the later Where and Exists calls
					// always have a list to work on.
					var list = value ?? new List<IndicatorPeriod>();
					control.periods = list;
					// Assigning through the property, not the field, runs the placeholder
					// insertion and the list box rebinding.
					control.CustomPeriods = list.Where(p => p.Period.IsCustom).ToList();
				});

		public List<IndicatorPeriod> Periods
		{
			get => GetValue(PeriodsProperty);
			set => SetValue(PeriodsProperty, value);
		}

		private List<IndicatorPeriod> periods;

		public List<IndicatorPeriod> CustomPeriods
		{
			get => customPeriods;
			set
			{
				// The setter adds to the list it is given, so callers pass a copy. The placeholder
				// row, with id CustomSignId, is what Save treats as "add new" rather than
				// "replace".
				if (value.Exists(p => p.Period.GetRealId() == PeriodExtension.CustomSignId) == false)
				{
					value.Add(new IndicatorPeriod(new Period(PeriodExtension.CustomSignId, "新增周期"), false));
				}
				customPeriods = value.OrderBy(p => p.Period.GetOrderIdInConfig()).ToList();
				lstPeriod.ItemsSource = customPeriods;
				if (lstPeriod.SelectedIndex < 0) //等于-1正常，大于0是历史保存的配置正常，没有才等于0
				{ 
					lstPeriod.SelectedIndex = 0;
				}
			}
		}

		private List<IndicatorPeriod> customPeriods;
		private List<string> lstUnit;
		/// <summary>
		/// These values fill the count box's suggestion list. All of them fall in the 1–240 range
		/// that Save accepts.
		/// </summary>
		private List<int> lstSuggestCount = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 120, 240 };

		public IndicatorPeriodsConfig()
		{
			InitializeComponent();
			lstUnit = PeriodExtension.DicCustomPeriodUnitId.Keys.ToList();
			boxUnit.ItemsSource = lstUnit;
			boxUnit.SelectedIndex = 0;
			boxCount.Items = lstSuggestCount;
			lstPeriod.SelectionChanged += LstPeriod_SelectionChanged;
			btnSave.Click += BtnSave_Click;
			AttachedToVisualTree += IndicatorPeriodsConfig_AttachedToVisualTree;
		}

		private void IndicatorPeriodsConfig_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
		{
			var window = this.VisualRoot as Window;
			// Subscribing on the window makes Enter and Escape work wherever focus sits inside it.
			window.KeyDown += IndicatorPeriodsConfig_KeyDown;//不用HevoWindow.KeyDown，win要放最小化外面不方便
		}

		private void IndicatorPeriodsConfig_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				BtnSave_Click(this, null);
			}
			else if (e.Key == Key.Escape)
			{
				var window = this.VisualRoot as Window;
				window.Close();
			}
		}

		private void BtnSave_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			var countStr = boxCount.Text;
			var unit = boxUnit.SelectedItem.ToString();
			if (string.IsNullOrEmpty(countStr))
			{
				ShowMessage("周期数不能为空");
				return;
			}
			else if (int.TryParse(countStr, out int tempcount)==false)
			{
				ShowMessage("周期数请输入1~120之间的整数");
				return;
			}
			else if (tempcount < 1 || tempcount > 240)
			{
				ShowMessage("保存失败,周期数应该在1~240之间");
				return;
			}

			int newCount = int.Parse(countStr);
			int periodId = PeriodExtension.CalId(newCount, unit);
			//已有则提示一下。
			bool existOrg = periods.Where(p => p.Period.IsCustom == false).ToList().Exists(p => p.Period.GetRealId() == periodId); //预置的周期
			bool existCustom = customPeriods.Exists(p => p.Period.GetRealId() == periodId); //已经存在的自定义中
			// A period is refused if it matches a preset period, an existing custom period, or any
			// unit id in DicCustomPeriodUnitId plus one.
			if (existCustom || existOrg || PeriodExtension.DicCustomPeriodUnitId.Values.ToList().Exists(id => id + 1 == periodId)) //或者和年月日一样
			{
				ShowMessage("保存失败，已有该周期");
				return;
			}
            else if (unit == "分" && newCount % 5 > 0)
            {
				ShowMessage("保存失败，分钟数应该是5的倍数");
				return;
            }
			var curSelectPeriod = lstPeriod.SelectedItem as IndicatorPeriod;
			//更新选择的那一个
			IndicatorPeriod indiPeriod;
			// The change is made on a copy, so any early return leaves customPeriods as it was.
			var temp = customPeriods.ToList();
			bool newAdd = false;
			if (curSelectPeriod == null || curSelectPeriod.Period.GetRealId() == PeriodExtension.CustomSignId)
			{
				indiPeriod = new IndicatorPeriod(new Period(periodId, newCount.ToString() + unit), true);
				var maxCount = 15;
				// The placeholder is not counted toward the limit. With 15 real custom periods
				// already present, adding a 16th is refused.
				var hasCount = CustomPeriods.Where(p => p.Period.GetRealId() != PeriodExtension.CustomSignId).Count();
				if (hasCount >= maxCount)
				{
					ShowMessage($"添加自定义周期已达上限{maxCount}个，请先删除");
					return;
				}
				newAdd = true;
			}
			else //换成新的取代
			{
				// A replacement keeps the Show flag of the entry it replaces.
				indiPeriod = new IndicatorPeriod(new Period(periodId, newCount.ToString() + unit), curSelectPeriod.Show);
				temp.Remove(curSelectPeriod);
				newAdd = false;
			}
			temp.Add(indiPeriod);
			CustomPeriods = temp;
			// After an add, the selection returns to the previously selected item, which is the
			// placeholder or null; null gives index -1. After a replace, the new entry is
			// selected.
			lstPeriod.SelectedIndex = CustomPeriods.IndexOf(newAdd ?curSelectPeriod : indiPeriod);
			ShowMessage("保存成功");
		}

		private async void BtnDelete_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			try
			{
				var icon = (PrivotecIcon)e.Source;
				// The delete icon's Tag is bound to its row item, so the cast gives back that
				// row's IndicatorPeriod.
				var period = (IndicatorPeriod)icon.Tag;
				if (period != null)
				{
					var confirmWin = new PrivotecConfirmWindow("确认", $"是否删除{period.Period.name}周期");
					confirmWin.CanResize = false;
					confirmWin.CanMin = false;
                    // If the control is not inside a Window, the dialog is owned by the desktop
                    // main window instead.
                    Window ownerWindow = this.GetVisualRoot() as Window ??
                    (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow;
                    var ret = await confirmWin.ShowDialog<bool>(ownerWindow);
					if (!ret)
					{
						return;
					}
					var temp = customPeriods.ToList();
					temp.Remove(period);
					CustomPeriods = temp;
					lstPeriod.SelectedIndex = 0;
				}
			}
			catch (System.Exception ex)
			{
				// Errors are only logged, and the list stays unchanged.
				Logger.Warning(ex.Message + ex.StackTrace, true);
			}
		}

		private void LstPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clearing the selection raises this event with no added items, and that case is
			// ignored.
			if (e.AddedItems.Count <= 0)
			{
				return;
			}
			var sel = (IndicatorPeriod)e.AddedItems[0];
			if (sel.Period.Id() == PeriodExtension.CustomSignId)
			{
				// Selecting the placeholder clears the count but leaves the unit box as it was.
				boxCount.Text = string.Empty;
			}
			else
			{
				var count = sel.Period.GetCount();
				var unit = Util.PeriodExtension.GetCustomUnit(sel.Period);
				boxCount.Text = count.ToString();
				boxUnit.SelectedIndex = lstUnit.IndexOf(unit);
			}
		}

		private async Task ShowMessage(string msg)
		{
			txtMsg.Text = msg;
			boxMsg.IsVisible = true;
			// Callers do not await this method, so Save finishes at once while the message hides
			// itself after one second.
			await Task.Delay(1000);
			boxMsg.IsVisible = false;
		}
	}
}
