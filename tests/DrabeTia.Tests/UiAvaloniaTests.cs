using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.UI.Avalonia: the controls and base window the jobs open, hot-key routing, number formats.
    public class UiAvaloniaTests
    {
        private const string Ui = "avares://DrabeTia.UI.Avalonia/";

        private static void AddTheme(Window window)
        {
            foreach (var path in new[] { "ColorSchemes/ColorsDark", "Styles/Button", "Styles/Window", "Styles/TabControl", "Styles/TabItem",
                "Styles/RadioButton", "Styles/Icons/Icons" })
                window.Styles.Add(new StyleInclude(new Uri(Ui)) { Source = new Uri(Ui + "Theme/" + path + ".xaml") });
            window.Resources.MergedDictionaries.Add(new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + "Theme/Svgs/DrawingGroup.xaml") });
            window.Resources.MergedDictionaries.Add(new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + "PrivotecConvers/PrivotecConversRes.axaml") });
        }

        private class HotKeyWindow : Window, IHotKey { }

        [AvaloniaFact]
        public void WidgetsAndPrivotecWindow_ShowWithTheirTemplates()
        {
            // Title tags, sector tags, dialog buttons, the tab and title parts of the quote pages.
            var window = new Window();
            AddTheme(window);
            var controls = new Control[]
            {
                new PageTag { Content = "自选" }, new PrivotecTag { Content = "涨幅" }, new TertiaryIndustryTag { Content = "银行" },
                new ShieldButton { Content = "确定" }, new PopupShieldButton { Content = "取消" }, new IconButton(),
                new NoHeaderTabControl { ItemsSource = new[] { "a", "b" } }, new TitleBlock(),
            };
            window.Content = new StackPanel { Children = { controls[0], controls[1], controls[2], controls[3], controls[4], controls[5], controls[6], controls[7] } };
            window.Show();
            Assert.All(controls, c => Assert.NotEmpty(c.GetVisualChildren()));

            // The base window of the terminal's tool windows (custom periods, CalroVia announcement) shows its content under its title.
            // Its template's static converter resource comes from the application, as the apps include PrivotecConversRes.axaml.
            var converters = new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + "PrivotecConvers/PrivotecConversRes.axaml") };
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(converters);
            var content = new TextBlock { Text = "周期" };
            var privotecWindow = new PrivotecWindow("自定义周期", content) { CanMin = false, CanResize = false, Width = 500, Height = 400 };
            AddTheme(privotecWindow);
            privotecWindow.Show();
            Assert.Same(content, privotecWindow.GetContent());
            Assert.True(content.IsAttachedToVisualTree());
            Assert.Equal("自定义周期", privotecWindow.Title);
            privotecWindow.Close();
            Avalonia.Application.Current.Resources.MergedDictionaries.Remove(converters);
        }

        [AvaloniaFact]
        public void QuotePanelPartsLoginBoxesAndDialogs_ShowWithTheAppTheme()
        {
            // Keyboard elf, quote panel parts and playback bar, login boxes, confirm box, slider captcha.
            var converters = new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + "PrivotecConvers/PrivotecConversRes.axaml") };
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(converters);
            try
            {
                var window = new Window { Width = 1200, Height = 900 };
                AddTheme(window);
                var news = new SecurityNewsListBox();
                var controls = new Control[]
                {
                    new ElfKeyBoard(), news, new WatchListBox(), new WatchBoard(), new TradingHistory(), new SecurityKLineChart(),
                    new PlayProgressBar(), new DataPanel(), new PrivotecMenu(), new TitleGrid(), new DrabeTia.UI.Avalonia.CommonControls.UIItem(),
                    new LoginButton(), new PasswordTextBox(), new PhoneTextBox(), new VerificationTextBox(), new LoginCheckBox(), new LoginRadioButton(),
                };
                var panel = new WrapPanel();
                panel.Children.AddRange(controls);
                window.Content = panel;
                // The news and watch lists show the quote view model's lists (DrabeTia.Mvvm's StockInfoList, WatchList).
                window.DataContext = new
                {
                    StockInfoList = new[] { new DrabeTia.Glue.NewsInfo { Title = "年报", Date = new DateTime(2025, 3, 1), URL = "x" } },
                    WatchList = new[] { new DrabeTia.Glue.WatchSecurity { Code = "600000", Name = "浦发银行" } },
                };
                window.Show();
                Assert.All(controls, c => Assert.NotEmpty(c.GetVisualChildren()));
                Assert.Contains(news.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "年报");
                Assert.Contains(controls[2].GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "浦发银行");
                window.Close();

                foreach (var dialog in new Window[] { new VerificationSlider(), new PrivotecConfirmWindow("提示", "确定删除分组?") })
                {
                    AddTheme(dialog);
                    dialog.Show();
                    Assert.NotEmpty(dialog.GetVisualDescendants().OfType<Button>());
                    dialog.Close();
                }
            }
            finally
            {
                Avalonia.Application.Current.Resources.MergedDictionaries.Remove(converters);
            }
        }

        [AvaloniaFact]
        public void UserNameHistory_DropDownListsNames_AndPickWritesTheName()
        {
            // Remembered accounts: the drop-down under the user-name box.
            var window = new Window();
            AddTheme(window);
            var box = new UserNameTextBox { UserNames = new List<string> { "13800000001", "guest01" } };
            window.Content = box;
            window.Show();
            Assert.NotEmpty(box.GetVisualChildren());

            ContextMenu menu = null;
            using (MenuBase.OpenedEvent.AddClassHandler<ContextMenu>((m, e) => menu = m))
                box.ShowMenuCommand.Execute(null);
            Assert.NotNull(menu);
            var items = menu.ItemsSource.Cast<MenuItem>().ToList();
            Assert.Equal(2, items.Count);
            items[1].RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Equal("guest01", box.Content);
            window.Close();
        }

        [AvaloniaFact]
        public void TrendChart_PriceAxisCentredOnPreviousClose_AndLabelledInPercent()
        {
            // Intraday trend chart: the price axis is symmetric around the previous close.
            var window = new Window();
            AddTheme(window);
            var chart = new SecurityTrendChart { Security = Privotec.Core.Security.BadSecurity };
            window.Content = chart;
            window.Show();
            var start = new DateTime(2026, 12, 18, 9, 30, 0);
            var trend = new DrabeTia.Glue.TradingTrendData { MaxPrice = 10.5, MinPrice = 9.8, PrevClose = 10, MaxVolume = 300 };
            for (int i = 0; i < 3; i++)
                trend.PointDatas[start.AddMinutes(i)] = new DrabeTia.Glue.SecurityPointData
                { Index = i, TradingTime = start.AddMinutes(i), TradingLatest = 10 + i * 0.25, TradingPreClose = 10, TradingVolume = 100 * i };
            chart.TradingTrendDatas = trend;

            object Read(string name) => chart.DataContext.GetType().GetProperty(name).GetValue(chart.DataContext);
            // The rise (0.5) outweighs the fall (0.2), so the floor mirrors the high: 10 - 0.5.
            Assert.Equal(9.5, (double)Read("PriceRangeMin"), 6);
            Assert.Equal(10.5 * 1.001 * 1.001, (double)Read("PriceRangeMax"), 6);
            Assert.Equal(3, ((System.Collections.ICollection)Read("TradingTrendDatas")).Count);
            var percent = (Func<double, string>)Read("PriceConverter");
            Assert.Equal("5.00%", percent(10.5));
            Assert.Equal("-2.00%", percent(9.8));
            window.Close();
        }

        [AvaloniaFact]
        public void SecurityGrid_HeaderClickTogglesOrder_OtherColumnStartsDescending()
        {
            // Sortable grids: a header click asks for the list again from the top, sorted by that column.
            var window = new Window();
            AddTheme(window);
            var rise = new DrabeTia.Glue.DataField { Field = Privotec.Core.QuoteFields.rise_percentage, DisplayName = "涨幅" };
            var latest = new DrabeTia.Glue.DataField { Field = Privotec.Core.QuoteFields.latest, DisplayName = "最新" };
            var requests = new List<DrabeTia.Glue.RequestListEventArgs>();
            var grid = new SecurityDataGrid
            {
                BindDisplayQuoteFields = new System.Collections.ObjectModel.ObservableCollection<DrabeTia.Glue.DataField> { rise, latest },
                RequestSecurityList = ReactiveUI.ReactiveCommand.Create<DrabeTia.Glue.RequestListEventArgs>(requests.Add),
            };
            window.Content = grid;
            window.Show();
            requests.Clear(); // the first layout asks for the first page

            var pointer = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
            void ClickHeader(DrabeTia.Glue.DataField field) => grid.ListBoxHeaderPointerPressedCommand.Execute(
                new PointerPressedEventArgs(new TextBlock { DataContext = field }, pointer, window, default, 0,
                    new PointerPointProperties(RawInputModifiers.LeftMouseButton, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None)).Subscribe();

            ClickHeader(rise);
            ClickHeader(latest);
            Assert.Equal(new[] { Privotec.Core.SortOrder.Ascending, Privotec.Core.SortOrder.Descending }, requests.Select(r => r.SortOrder));
            Assert.Equal(new[] { rise.Field, latest.Field }, requests.Select(r => (Privotec.Core.Field)r.SortQuoteField));
            Assert.All(requests, r => Assert.Equal(0, r.Begin));
            Assert.Equal(("", "↓"), (rise.SortOrderStr, latest.SortOrderStr));
            window.Close();
        }

        [AvaloniaFact]
        public void SecurityGrid_AsksForTheRowsThatFit_AndShowsTheBoundRowsUnderTheHeader()
        {
            // List tabs: the grid reports how many rows fit, then draws the page it is given.
            var window = new Window { Height = 56 + 10 * 28 };
            AddTheme(window);
            // its cells' converters come from the application, as the apps include PrivotecConversRes.axaml
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(new ResourceInclude(new Uri(Ui)) { Source = new Uri(Ui + "PrivotecConvers/PrivotecConversRes.axaml") });
            var requests = new List<DrabeTia.Glue.RequestListEventArgs>();
            var name = new DrabeTia.Glue.DataField { Field = Privotec.Core.QuoteFields.security_name };
            var grid = new SecurityDataGrid
            {
                DisplayQuoteFields = new System.Collections.ObjectModel.ObservableCollection<DrabeTia.Glue.DataField> { name },
                RequestSecurityList = ReactiveUI.ReactiveCommand.Create<DrabeTia.Glue.RequestListEventArgs>(requests.Add),
            };
            window.Content = grid;
            window.Show();
            Assert.Equal(10, requests.Single().Count);

            DrabeTia.Glue.WatchListData Row(string code, string text) => new()
            {
                Security = new Privotec.Core.Security(code),
                WatchDataList = new() { new DrabeTia.Glue.SecurityWatchData { FieldInfo = name.Field, FieldValue = text } },
            };
            grid.DataList = new() { Row("USHA600519", "贵州茅台"), Row("USZA000001", "平安银行") };
            Dispatcher.UIThread.RunJobs();
            var texts = grid.GetVisualDescendants().OfType<ListBoxItem>()
                .Select(item => string.Join(" ", item.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text))).ToList();
            Assert.Equal(new[] { "1 贵州茅台", "2 平安银行" }, texts);
            window.Close();
        }

        [Fact]
        public void FieldValueText_PercentagesCarryTheirSign_AndNoNumberShowsDashes()
        {
            var text = new FieldValueTextConver();
            Assert.Equal("+1.23%", text.Convert(1.234, typeof(string), Privotec.Core.FieldValueFormat.PlusPercentage, null));
            Assert.Equal("-0.50%", text.Convert(-0.5, typeof(string), Privotec.Core.FieldValueFormat.PlusPercentage, null));
            Assert.Equal("--", text.Convert(double.NaN, typeof(string), Privotec.Core.FieldValueFormat.PlusPercentage, null));
            // Order-book counts: whole numbers with thousands separators; an empty level (NaN) keeps "--".
            Assert.Equal(("1,234,567", "--"), (text.Convert(1234567d, typeof(string), Privotec.Core.FieldValueFormat.WithThusand, null), text.Convert(double.NaN, typeof(string), Privotec.Core.FieldValueFormat.WithThusand, null)));
            // The latest price shows itself; only when it has none does the previous close stand in.
            DrabeTia.Glue.SecurityWatchData Latest(object value) => new() { FieldInfo = Privotec.Core.QuoteFields.latest, FieldValue = value, PrevClose = 9.5, Security = new Privotec.Core.Security("USHA600000") };
            Assert.Equal(("10.25", "9.50"), (text.Convert(Latest(10.25), typeof(string), null, null), text.Convert(Latest(double.NaN), typeof(string), null, null)));
        }

        [AvaloniaFact]
        public void HotKeys_InnermostControlThenWindowThenGlobal()
        {
            var window = new HotKeyWindow();
            var textBox = new TextBox();
            var panel = new StackPanel { Children = { textBox } };
            window.Content = panel;
            window.Show();
            textBox.Focus();

            var ran = new List<string>();
            IHotKey hotKey = window;
            hotKey.RegisterGlobalHotKey(Key.F5, (s, e) => ran.Add("global F5 " + e.HotKeyType));
            hotKey.RegisterGlobalHotKey(Key.F7, (s, e) => ran.Add("global F7 " + (s == null)));
            hotKey.RegisterWindowHotKey(Key.F5, (s, e) => ran.Add("window F5"));
            hotKey.RegisterWindowHotKey(Key.F6, (s, e) => ran.Add("window F6 " + e.HotKeyType));
            hotKey.WindowRegisterControlHotKey(panel, Key.F5, (s, e) => ran.Add("panel F5 " + (s == panel)));
            try
            {
                foreach (var key in new[] { PhysicalKey.F5, PhysicalKey.F6, PhysicalKey.F7, PhysicalKey.F8 })
                    window.KeyPressQwerty(key, RawInputModifiers.None);

                // The control around the focus wins over its window, the window over a global key; an unregistered key runs nothing.
                Assert.Equal(new[] { "panel F5 True", "window F6 Window", "global F7 True" }, ran);
            }
            finally
            {
                hotKey.UnRegisterGlobalHotKey(Key.F5);
                hotKey.UnRegisterGlobalHotKey(Key.F7);
                window.Close();
            }
        }

        [AvaloniaFact]
        public void HotKeys_ModifiersCount_ControlsOffTheFocusPathAndUnregisteredOnesYieldToTheWindow()
        {
            var window = new HotKeyWindow();
            var textBox = new TextBox();
            var sibling = new StackPanel();
            var around = new StackPanel { Children = { textBox } };
            window.Content = new StackPanel { Children = { around, sibling } };
            window.Show();
            textBox.Focus();

            var ran = new List<string>();
            IHotKey hotKey = window;
            hotKey.RegisterWindowHotKey(Key.Q, (s, e) => ran.Add("Alt+Q"), KeyModifiers.Alt);
            hotKey.RegisterWindowHotKey(Key.F4, (s, e) => ran.Add("window F4"));
            hotKey.WindowRegisterControlHotKey(sibling, Key.F4, (s, e) => ran.Add("sibling F4"));
            hotKey.WindowRegisterControlHotKey(around, Key.F3, (s, e) => ran.Add("around F3"));
            hotKey.RegisterWindowHotKey(Key.F3, (s, e) => ran.Add("window F3"));

            window.KeyPressQwerty(PhysicalKey.Q, RawInputModifiers.None);
            window.KeyPressQwerty(PhysicalKey.Q, RawInputModifiers.Alt);
            window.KeyPressQwerty(PhysicalKey.F4, RawInputModifiers.None);
            window.KeyPressQwerty(PhysicalKey.F3, RawInputModifiers.None);
            hotKey.WindowUnRegisterControlHotKey(around, Key.F3);
            window.KeyPressQwerty(PhysicalKey.F3, RawInputModifiers.None);
            window.Close();

            // Alt+Q quits only with Alt; a control registration counts only around the focus, and once removed the window's key runs.
            Assert.Equal(new[] { "Alt+Q", "window F4", "around F3", "window F3" }, ran);
        }

        [AvaloniaFact]
        public void FieldValueColour_TicksAgainstPreviousClose_ChangesAgainstZero_TradeClassByCode()
        {
            // Rise and fall colours, read from the active colour scheme.
            var scheme = (ResourceDictionary)Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(new Uri(Ui + "Theme/ColorSchemes/NewColorsDark.xaml"));
            var resources = Avalonia.Application.Current.Resources;
            DrabeTia.UI.PrivotecTheme.ApplyColorScheme(resources, scheme);
            try
            {
                var colour = new FieldValueColorConver();
                object Convert(object value, Privotec.Core.FieldValueColor rule) => colour.Convert(value, typeof(Avalonia.Media.IBrush), rule, null);
                object Tick(double price) => Convert(new DrabeTia.Glue.QuoteTradingHistoryData { TradingPrice = new DrabeTia.Glue.Price(price, 2), PrevClose = 10 },
                    Privotec.Core.FieldValueColor.RiseFallByPreClose);
                var (rise, fall, flat) = (scheme["Brush.DataRise"], scheme["Brush.DataFall"], scheme["Brush.DataUnchanged"]);

                Assert.Equal(new[] { rise, fall, flat }, new[] { Tick(10.5), Tick(9.5), Tick(10) });
                Assert.Equal(new[] { rise, fall, flat }, new[] { 0.3, -0.3, 0.0 }.Select(v => Convert(v, Privotec.Core.FieldValueColor.RiseFallByZero)));
                // Trade classes 5/16/21 are buys, 1/17 sells, 0 neutral.
                Assert.Equal(new[] { rise, fall, flat }, new[] { 16.0, 17.0, 0.0 }.Select(v => Convert(v, Privotec.Core.FieldValueColor.RiseFallByVolclass)));
            }
            finally
            {
                resources.MergedDictionaries.Remove(scheme);
            }
        }

        [Fact]
        public void NumberTexts_UseYiAndWanUnits_OrEnglishUnitsWhenAsked()
        {
            Assert.Equal("1.23亿", QuoteFieldConvers.GetDoubleValueText(123_456_789, 2));
            Assert.Equal("12.35万", QuoteFieldConvers.GetDoubleValueText(123_456, 2));
            Assert.Equal("9999.00", QuoteFieldConvers.GetDoubleValueText(9_999, 2));
            // Volumes of exactly ten thousand already count in 万; small volumes keep four digits.
            Assert.Equal("1.0万", QuoteFieldConvers.GetVolumeValueText(10_000, 1));
            Assert.Equal("123.5", QuoteFieldConvers.GetVolumeValueText(123.456, 1));
            Assert.Equal("2.00亿", QuoteFieldConvers.GetMaValueText(200_000_001, 2));

            QuoteFieldConvers.m_funIsUseEnglish = () => true;
            QuoteFieldConvers.m_funConvertString = unit => unit == "百万" ? "M" : "K";
            try
            {
                Assert.Equal("2.50M", QuoteFieldConvers.GetDoubleValueText(2_500_000, 2));
                Assert.Equal("1.0K", QuoteFieldConvers.GetVolumeValueText(1_000, 1));
            }
            finally
            {
                QuoteFieldConvers.m_funIsUseEnglish = null;
                QuoteFieldConvers.m_funConvertString = null;
            }
        }

        [AvaloniaFact]
        public void NumericBox_TypedDigitsBecomeItsValue()
        {
            // Indicator settings, watch-assist settings: a digit typed after the number is taken.
            var window = new Window();
            AddTheme(window);
            var box = new NumericTextBox { Value = 5, MinValue = 1, MaxValue = 250, Width = 50 };
            window.Content = box;
            window.Show();
            var text = box.GetVisualDescendants().OfType<TextBox>().Single();
            text.Focus();
            window.KeyTextInput("2");
            Assert.Equal(52, box.Value);
            Assert.Equal("52", text.Text);
            window.Close();
        }

        [AvaloniaFact]
        public async System.Threading.Tasks.Task PlaybackBar_PlayedToTheEnd_StandsStoppedWithItsToggleOff()
        {
            // History-trend playback: at the end the timer stops and the play toggle turns off.
            var window = new Window();
            AddTheme(window);
            var bar = new PlayProgressBar { PlaySpeed = 120 };
            window.Content = bar;
            window.Show();
            bar.SetStepProgress(0.5);
            bar.IsPlaying = true;
            await TestSupport.Until(() => !bar.IsPlaying, 10);
            Assert.Equal(1.0, bar.CurProgress);
            Assert.False(bar.GetVisualDescendants().OfType<Avalonia.Controls.Primitives.ToggleButton>().Single(t => t.Name == "PlayPauseToggle").IsChecked);
            window.Close();
        }

        [AvaloniaFact]
        public void HotKeys_RegisteringAKeyAgainOrRemovingItTwice_LeavesTheSameKeyOfOtherOwnersRunning()
        {
            var window = new HotKeyWindow();
            var other = new HotKeyWindow();
            var textBox = new TextBox();
            var panel = new StackPanel();
            window.Content = new StackPanel { Children = { textBox, panel } };
            other.Show();
            window.Show();
            textBox.Focus();

            var ran = new List<string>();
            IHotKey hotKey = window, otherHotKey = other;
            hotKey.RegisterWindowHotKey(Key.F9, (s, e) => ran.Add("window F9"));
            otherHotKey.RegisterWindowHotKey(Key.F9, (s, e) => ran.Add("other F9"));
            // A control registers its key again, is removed once too often, and the other window drops its own.
            hotKey.WindowRegisterControlHotKey(panel, Key.F9, (s, e) => ran.Add("panel F9"));
            hotKey.WindowRegisterControlHotKey(panel, Key.F9, (s, e) => ran.Add("panel F9"));
            hotKey.WindowUnRegisterControlHotKey(panel, Key.F9);
            hotKey.WindowUnRegisterControlHotKey(panel, Key.F9);
            otherHotKey.UnRegisterWindowHotKey(Key.F9);
            window.KeyPressQwerty(PhysicalKey.F9, RawInputModifiers.None);
            window.Close();
            other.Close();

            Assert.Equal(new[] { "window F9" }, ran);
        }

        [AvaloniaFact]
        public void VerificationSlider_AClickWithoutADragGivesTheArrowBack()
        {
            var slider = new VerificationSlider();
            slider.Show();
            var handle = slider.FindControl<Image>("imgSlider");
            var pointer = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
            handle.RaiseEvent(new PointerPressedEventArgs(handle, pointer, slider, default, 0,
                new PointerPointProperties(RawInputModifiers.LeftMouseButton, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None) { RoutedEvent = InputElement.PointerPressedEvent });
            var hand = slider.Cursor;
            handle.RaiseEvent(new PointerReleasedEventArgs(handle, pointer, slider, default, 0,
                new PointerPointProperties(RawInputModifiers.None, PointerUpdateKind.LeftButtonReleased), KeyModifiers.None, MouseButton.Left) { RoutedEvent = InputElement.PointerReleasedEvent });
            Assert.NotNull(hand);
            Assert.NotSame(hand, slider.Cursor);
            slider.Close();
        }

        // A sign-coloured item whose value is no double keeps the default brush; the interval
        // statistics give their high, low and average prices against the start price.
        [AvaloniaFact]
        public void ValueForeground_ANonDoubleTakesTheDefaultBrush_APriceRisesOrFallsAgainstItsStartPrice()
        {
            var scheme = (ResourceDictionary)Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(new Uri(Ui + "Theme/ColorSchemes/NewColorsDark.xaml"));
            var resources = Avalonia.Application.Current.Resources;
            DrabeTia.UI.PrivotecTheme.ApplyColorScheme(resources, scheme);
            try
            {
                var colour = new ValueForegroundConverter();
                object Convert(object value, DrabeTia.Glue.ValueColor rule) => colour.Convert(new DrabeTia.Glue.BaseStyleItemData { Value = value, StandardValue = 10.0, ValueColor = rule }, typeof(Avalonia.Media.IBrush), null, null);
                Assert.Equal(new[] { scheme["Brush.C1"], scheme["Brush.C1"], scheme["Brush.C1"], scheme["Brush.DataFall"] }, new object[] { null, 5, "5", -0.5 }.Select(v => Convert(v, DrabeTia.Glue.ValueColor.SolidRise)));
                Assert.Equal(new[] { scheme["Brush.DataRise"], scheme["Brush.DataFall"], scheme["Brush.DataUnchanged"] }, new[] { 10.5, 9.5, 10.0 }.Select(v => Convert(v, DrabeTia.Glue.ValueColor.Rise)));
            }
            finally
            {
                resources.MergedDictionaries.Remove(scheme);
            }
        }

        [Fact]
        public void FieldValueText_AFallingPreciseValueKeepsItsMinus_AZeroAmountHasNone()
        {
            var text = new FieldValueTextConver();
            Assert.Equal("-0.35", text.Convert(-0.35, typeof(string), Privotec.Core.FieldValueFormat.Precise, null));
            Assert.Equal("0.00元", text.Convert(0d, typeof(string), Privotec.Core.FieldValueFormat.UnitYuan, null));
        }
    }
}
