/*
 * Edits the user's custom indicator periods in a list with a count box and a unit combo. Periods
 * receives every period; its custom ones become CustomPeriods, which always holds a placeholder
 * "add" row and stays sorted. Selecting a row fills the form, and saving checks the input before
 * adding a period or replacing the selected one. Deleting asks for confirmation first. Each change
 * assigns a fresh copy to CustomPeriods, and ShowMessage reports the outcome briefly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.Glue;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Privotec.Core.Protocols;
using Privotec.Core;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    public class IndicatorPeriodsConfig : UserControl
    {
        public static readonly DirectProperty<IndicatorPeriodsConfig, List<IndicatorPeriod>> PeriodsProperty =
            AvaloniaProperty.RegisterDirect<IndicatorPeriodsConfig, List<IndicatorPeriod> >(
                nameof(PeriodsProperty), control => control.periods, (control, value) =>
                {
                    // A null value becomes an empty list. The non-custom entries stay in periods
                    // and are used only for the duplicate check when saving.
                    List<IndicatorPeriod> lstPeriods = value ?? new List<IndicatorPeriod>();
                    control.periods = lstPeriods;
                    control.CustomPeriods = lstPeriods.Where(p => p.Period.IsCustom).ToList();
                });

        public List<IndicatorPeriod> Periods
        {
            get => GetValue(PeriodsProperty);
            set => SetValue(PeriodsProperty, value);
        }

        public List<IndicatorPeriod> CustomPeriods
        {
            get
            {
                return this.customPeriods;
            }
            set
            {
                // The placeholder is added to the list passed in, not to a copy.
                if (!value.Exists(p => p.Period.GetRealId() == PeriodExtension.CustomSignId))
                {
                    value.Add(new IndicatorPeriod(new Period(PeriodExtension.CustomSignId, "新增周期"), false));
                }
                this.customPeriods = value.OrderBy((p) => p.Period.GetOrderIdInConfig()).ToList();

                // Rebinding then selecting row 0 when nothing is selected means the form always
                // has a current row after a change.
                this.lstPeriod.Items = this.customPeriods;
                if (this.lstPeriod.SelectedIndex < 0)
                    this.lstPeriod.SelectedIndex = 0;
            }
        }

        private List<IndicatorPeriod> periods;
        private List<IndicatorPeriod> customPeriods;
        private List<string> lstUnit;
        private List<int> lstSuggestCount;
        private ListBox lstPeriod;
        private ComboBox boxUnit;
        private PrivotecSelectableTextBox boxCount;
        private Button btnSave;
        private Border boxMsg;
        private TextBlock txtMsg;

        private void IndicatorPeriodsConfig_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            (this.VisualRoot as Window).KeyDown += IndicatorPeriodsConfig_KeyDown;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.lstPeriod = this.FindControl<ListBox>("lstPeriod");
            this.boxUnit = this.FindControl<ComboBox>("boxUnit");
            this.boxCount = this.FindControl<PrivotecSelectableTextBox>("boxCount");
            this.btnSave = this.FindControl<Button>("btnSave");
            this.boxMsg = this.FindControl<Border>("boxMsg");
            this.txtMsg = this.FindControl<TextBlock>("txtMsg");
        }

        /// <summary>
        /// Enter takes the same path as the save button, and Escape closes the hosting window.
        /// </summary>
        void IndicatorPeriodsConfig_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                BtnSave_Click(this, null);
                return;
            }
            else if(e.Key == Key.Escape)
            {
                (this.VisualRoot as Window).Close();
                return;
            }
        }
        /// <summary>
        /// Checks run in this order: empty, not an integer, out of range, duplicate, minutes not a
        /// multiple of five. The first failure shows its message and stops.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            string count = this.boxCount.Text;
            string unit = this.boxUnit.SelectedItem.ToString();
            if (string.IsNullOrEmpty(count))
            {
                this.ShowMessage("周期数不能为空");
                return;
            }
            int periodCount;
            if (!int.TryParse(count, out periodCount))
            {
                this.ShowMessage("周期数请输入1~120之间的整数");
                return;
            }
            // The accepted range is 1 to 240 inclusive.
            if (periodCount < 1 || periodCount > 240)
            {
                this.ShowMessage("保存失败,周期数应该在1~240之间");
                return;
            }
            int periodId = PeriodExtension.CalId(periodCount, unit);

            // The id must not match a built-in period or any custom entry. The entry being edited
            // counts too, so an edit must produce a different id. It also must not equal any
            // custom unit id plus one.
            if (this.periods.Where(p => !p.Period.IsCustom).ToList().Exists(p => p.Period.GetRealId() == periodId)
                || this.customPeriods.Exists(p => p.Period.GetRealId() == periodId)
                || PeriodExtension.DicCustomPeriodUnitId.Values.ToList().Exists(id => id + 1 == periodId))
            {
                this.ShowMessage("保存失败，已有该周期");
                return;
            }

            // For minutes, 15 passes and 12 fails, since 12 % 5 = 2.
            if (unit == "分" && periodCount % 5 > 0)
            {
                this.ShowMessage("保存失败，分钟数应该是5的倍数");
                return;
            }
            IndicatorPeriod period = this.lstPeriod.SelectedItem as IndicatorPeriod;
            IndicatorPeriod resultPeriod;
            List<IndicatorPeriod> lstPeriod = this.customPeriods.ToList();
            bool isAdd = false;
            // No selection or the placeholder row means add. Any other row is edited: it is
            // replaced and keeps its Show flag.
            if (period == null || period.Period.GetRealId() == PeriodExtension.CustomSignId)
            {
                resultPeriod = new IndicatorPeriod(new Period(periodId, periodCount + unit), true);
                int maxCount = 15;
                // Only real entries count toward the limit, so with 15 already present the 16th
                // add is rejected.
                if (this.CustomPeriods.Where(p => p.Period.GetRealId() != PeriodExtension.CustomSignId).Count() >= maxCount)
                {
                    ShowMessage($"添加自定义周期已达上限{maxCount}个，请先删除");
                    return;
                }
                isAdd = true;
            }
            else
            {
                resultPeriod = new IndicatorPeriod(new Period(periodId, periodCount + unit), period.Show);
                lstPeriod.Remove(period);
                isAdd = false;
            }
            lstPeriod.Add(resultPeriod);
            this.CustomPeriods = lstPeriod;
            // After an add, the placeholder row stays selected and ready for another entry. After
            // an edit, the new entry is selected.
            this.lstPeriod.SelectedIndex = this.CustomPeriods.IndexOf(isAdd ? period : resultPeriod);
            this.ShowMessage("保存成功");
        }

        private async void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked icon's Tag carries the period to delete.
                PrivotecIcon sender1 = (PrivotecIcon)e.Source;
                IndicatorPeriod period = sender1.Tag as IndicatorPeriod;
                if (period != null)
                {
                    PrivotecConfirmWindow confrimDialog = new PrivotecConfirmWindow("确认", $"是否删除{period.Period.name}周期");
                    confrimDialog.CanResize = false;
                    confrimDialog.CanMin = false;
                    // The dialog's owner is this control's window, or the application's main
                    // window when the control is not inside a Window.
                    Window window = this.VisualRoot as Window ?? (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow;
                    var result = await confrimDialog.ShowDialog<bool>(window);
                    if (!result)
                        return;
                    // Going through CustomPeriods on a copy re-sorts the list and keeps the
                    // placeholder.
                    List<IndicatorPeriod> lstPeriod = this.customPeriods.ToList();
                    lstPeriod.Remove(period);
                    this.CustomPeriods = lstPeriod;
                    this.lstPeriod.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        private void LstPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }
            IndicatorPeriod period = (IndicatorPeriod)(e.AddedItems[0]);
            // The placeholder clears the count so a new period can be typed.
            if (period.Period.Id() == PeriodExtension.CustomSignId)
            {
                this.boxCount.Text = string.Empty;
                return;
            }
            int count = period.Period.GetCount();
            string unit = period.Period.GetCustomUnit();
            this.boxCount.Text = count.ToString();
            // If the unit is not in lstUnit, IndexOf returns -1 and the combo shows no selection.
            this.boxUnit.SelectedIndex = lstUnit.IndexOf(unit);
        }

        /// <summary>
        /// The message is visible for about one second, then hidden.
        /// </summary>
        private async Task ShowMessage(string msg)
        {
            this.txtMsg.Text = msg;
            this.boxMsg.IsVisible = true;
            await Task.Delay(1000);
            this.boxMsg.IsVisible = false;
        }
    }
}
