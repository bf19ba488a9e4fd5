using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Styling;
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;
using WatchBoard = DrabeTia.Widgets.WatchBoard;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;

namespace DrabeTia.Tests
{
    // 006's handicap panels of the quote page (J10) fed stand-in data: what each one computes from it.
    public class WidgetsPanelsTests
    {
        // The widgets read their colours from the application's colour scheme.
        private static IDisposable ColourScheme()
        {
            var scheme = new ResourceInclude(new Uri("avares://DrabeTia.UI.Avalonia/"))
            { Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColorsDark.xaml") };
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(scheme);
            return System.Reactive.Disposables.Disposable.Create(() => Avalonia.Application.Current.Resources.MergedDictionaries.Remove(scheme));
        }

        [AvaloniaFact]
        public void MainFunds_BandsFromFundFields_SmallOrdersAreTheRest_PieShares()
        {
            using var _ = ColourScheme();
            var funds = new MainFunds();
            var fields = new Dictionary<QuoteField, double>
            {
                [QuoteFields.transaction_amount] = 1_000_000,
                [QuoteFields.BIGBUYMONEY1] = 200_000, [QuoteFields.P_BIGBUYMONEY1] = 100_000,
                [QuoteFields.BIGSELLMONEY1] = 100_000, [QuoteFields.P_BIGSELLMONEY1] = 0,
                [QuoteFields.BIGBUYMONEY2] = 100_000, [QuoteFields.P_BIGBUYMONEY2] = 0,
                [QuoteFields.BIGSELLMONEY2] = 200_000, [QuoteFields.P_BIGSELLMONEY2] = 0,
                [QuoteFields.BIGBUYMONEY3] = 100_000, [QuoteFields.P_BIGBUYMONEY3] = 0,
                [QuoteFields.BIGSELLMONEY3] = 100_000, [QuoteFields.P_BIGSELLMONEY3] = 0,
            };
            funds.SetValue(MainFunds.MainFundDatasProperty, new MainFundData { IsHSAB = true, MainFundDatas = fields });

            // In ten thousands: super-large 30/10, large 10/20, medium 10/10, small 50/60.
            Assert.Equal(new[] { 30.0, 10, 10, 50 }, funds.LstInOutflows.Select(r => r.Inflow));
            Assert.Equal(new[] { 10.0, 20, 10, 60 }, funds.LstInOutflows.Select(r => r.Outflow));
            Assert.Equal((40.0, 30.0, 10.0), (funds.MainInflow, funds.MainOutflow, funds.MainNetflow));
            Assert.Equal(200, funds.TotalFlow);
            Assert.Equal(new[] { 80.0, 40, 0, 40 }, funds.LstInOutflows.Select(r => r.BarLength));
            // The ring: inflows in row order, then outflows from the small orders back.
            var pie = funds.LstPiePercentage;
            Assert.Equal(8, pie.Count);
            Assert.Equal(("流入特大单", 15.0, 15.0, "15%"), (pie[0].Name, pie[0].ActualPercent, pie[0].PiePercent, pie[0].Label));
            Assert.Equal("", pie[2].Label);
            Assert.Equal(("流出小单", 30.0), (pie[4].Name, pie[4].ActualPercent));

            // A quote that is not an A/B share leaves the panel as it was.
            funds.SetValue(MainFunds.MainFundDatasProperty, new MainFundData { IsHSAB = false, MainFundDatas = new() });
            Assert.Equal(40, funds.MainInflow);
        }

        [AvaloniaFact]
        public void WatchBoard_SplitsByPage_AndRoutesAPushedRowToItsList()
        {
            using var _ = ColourScheme();
            var board = new WatchBoard();
            var rows = new PrivotecObservableCollection<SecurityWatchData>(
                Enumerable.Range(0, 22).Select(i => new SecurityWatchData { FieldValue = i }));
            // Without the page the board waits.
            board.SetValue(WatchBoard.SecurityDataListProperty, rows);
            Assert.Null(board.SecurityDataList);

            board.PageInfo = new SecurityPageInfo { Name = "HS_INDEX_PAGE" };
            board.SetValue(WatchBoard.SecurityDataListProperty, rows);
            Assert.Equal(20, board.SecurityDataList.Count);
            Assert.Equal(new object[] { 20, 21 }, board.SecondSecurityDataList.Select(r => r.FieldValue));
            Assert.True(board.IsVisibleSecondData);

            var pushed = new SecurityWatchData { FieldValue = 99 };
            rows[21] = pushed;
            Assert.Same(pushed, board.SecondSecurityDataList[1]);
            rows[3] = pushed;
            Assert.Same(pushed, board.SecurityDataList[3]);
        }

        [AvaloniaFact]
        public void FinancePanel_SectionsShowForTheirLists_HongKongHidesTheReportButtons()
        {
            using var _ = ColourScheme();
            var panel = new FinancePanel { PageInfo = new SecurityPageInfo { Name = "HK_PAGE" } };
            var one = new ObservableCollection<SecurityWatchData> { new() };
            var data = new FinanceData
            {
                CoreInterpretations = new() { new CoreInterpretationData("估值", true, "低估") },
                StandardList = one, ProfitList = one, DebtList = one, CashList = new(),
                Security = new Security("USHA600000"),
            };
            panel.SetValue(FinancePanel.FinanceDatasProperty, data);
            Assert.Same(data, panel.FinanceDatas);
            Assert.True(panel.IsCoreVisible && panel.IsStandardVisible && panel.IsTuJieButtonVisible);
            Assert.False(panel.IsFinanceTableVisible);
            Assert.False(panel.IsTitleButtonVisible);

            panel.PageInfo = new SecurityPageInfo { Name = "HS_PAGE" };
            panel.SetValue(FinancePanel.FinanceDatasProperty, new FinanceData { Security = new Security("UHKM00700") });
            Assert.True(panel.IsTitleButtonVisible);
            Assert.False(panel.IsCoreVisible || panel.IsTuJieButtonVisible);
        }

        [AvaloniaFact]
        public void PeriodsConfig_AddsACheckedCustomPeriod_ThenReplacesTheSelectedOne()
        {
            using var _ = ColourScheme();
            var config = new IndicatorPeriodsConfig { Periods = new() { new IndicatorPeriod(Periods.five_min, true) } };
            var window = new Window { Content = config };
            window.Show();
            var count = config.FindControl<DrabeTia.UI.Avalonia.Controls.PrivotecSelectableTextBox>("boxCount");
            var unit = config.FindControl<DrabeTia.UI.Avalonia.Controls.PrivotecComboBox>("boxUnit");
            var message = config.FindControl<TextBlock>("txtMsg");
            void Save(string n, string u)
            {
                count.Text = n;
                unit.SelectedItem = u;
                config.FindControl<Button>("btnSave").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            // Only the placeholder row at first; refused entries add nothing.
            Assert.Single(config.CustomPeriods);
            Save("7", "分");
            Assert.Equal("保存失败，分钟数应该是5的倍数", message.Text);
            Save("5", "分");
            Assert.Equal("保存失败，已有该周期", message.Text);
            Save("300", "日");
            Assert.Equal("保存失败,周期数应该在1~240之间", message.Text);

            Save("10", "分");
            Assert.Equal("保存成功", message.Text);
            var added = Assert.Single(config.CustomPeriods, p => p.Period.IsCustom && p.Period.GetRealId() != DrabeTia.Util.PeriodExtension.CustomSignId);
            Assert.Equal((0x3000 + 10, "10分"), (added.Period.GetRealId(), added.Period.name));

            // With the new period selected, saving replaces it.
            config.FindControl<ListBox>("lstPeriod").SelectedItem = added;
            Save("3", "周");
            var replaced = Assert.Single(config.CustomPeriods, p => p.Period.GetRealId() != DrabeTia.Util.PeriodExtension.CustomSignId);
            Assert.Equal("3周", replaced.Period.name);
            window.Close();
        }
    }
}
