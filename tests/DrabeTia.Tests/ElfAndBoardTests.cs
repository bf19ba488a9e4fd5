using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Series;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The keyboard elf and the mini board in the main window that a B2C login opens
    // (PageJobsTests' window).
    [Collection("DataCenter")]
    public class ElfAndBoardTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public ElfAndBoardTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        // An answer that comes after its search was left (Esc) does not fill the elf.
        [AvaloniaFact]
        public async Task AnswerToALeftSearchIsDropped()
        {
            await PageJobsTests.Open(servers);
            // from the quote page, as the next test: the first page's list takes the focus with its first rows, and the elf box's lost focus clears the search
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            var elf = MainController.Instance.MainViewModel.ElfKeyBoardViewModel;
            elf.SearchText = "600036";
            await Until(() => elf.Result.Any(r => r.Code == "600036"));
            elf.SearchText = "600000";
            elf.SearchText = string.Empty;
            await DataCenter.Current.RequestQuerySecuritiesV2("600000");
            await Task.Delay(1000);
            Dispatcher.UIThread.RunJobs();
            Assert.DoesNotContain(elf.Result, r => r.Code == "600000");
        }

        // A click on a result row leaves the focus in the elf's text box, so the elf stays open and a double-click switches the security.
        [AvaloniaFact]
        public async Task ClickOnAResultRowKeepsTheElfOpen()
        {
            var window = await PageJobsTests.Open(servers);
            // from a page whose list takes the focus once with its first rows, which would race the elf's text box
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            var elf = MainController.Instance.MainViewModel.ElfKeyBoardViewModel;
            elf.SearchText = "payh";
            var view = window.FindControl<DrabeTia.Widgets.ElfKeyBoard>("elfKeyBoard");
            await Until(() => view.FindControl<TextBox>("ElfInputBox").IsFocused && view.GetVisualDescendants().OfType<ListBoxItem>().Any());
            var point = view.GetVisualDescendants().OfType<ListBoxItem>().First().TranslatePoint(new Point(5, 5), window).Value;
            window.MouseDown(point, MouseButton.Left);
            window.MouseUp(point, MouseButton.Left);
            Assert.True(elf.IsOpen);
            // The headless window draws a frame before and after each press it is sent, and stamps the press in between;
            // where a frame of this window is slow, two presses so sent lie further apart than the double-click time. So
            // the double-click goes to the window straight, as a quick hand sends it.
            var straight = typeof(AvaloniaHeadlessPlatform).Assembly.GetType("Avalonia.Headless.IHeadlessWindow");
            foreach (var press in new[] { "MouseDown", "MouseUp", "MouseDown", "MouseUp" })
                straight.GetMethod(press).Invoke(window.PlatformImpl, new object[] { point, MouseButton.Left, RawInputModifiers.None });
            await Until(() => MainController.Instance.MainViewModel.QuoteViewModel.Security?.ToString() == "USZA000001");
        }

        // Restoring the defaults in the settings dialog changes only what it shows; the settings
        // in use stay until OK.
        [AvaloniaFact]
        public void RestoringDefaultsLeavesTheSettingsUntilOk()
        {
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            var parent = WatchAssistsConfig.Instance.WatchAssistItems[0].ItemParent[0];
            parent.IsChecked = !parent.IsChecked;
            typeof(WatchAssistSettingWindow).GetMethod("BackToDefaultButton_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new WatchAssistSettingWindow(), new object[] { null, null });
            Assert.Equal(parent.IsChecked, WatchAssistsConfig.Instance.WatchAssistItems[0].ItemParent[0].IsChecked);
            WatchAssistsConfig.Instance.LoadDefaultConfig();
        }

        // A mini-board row at the board's least width shows its time whole, and the board's
        // settings show the speed band of the first alert.
        [AvaloniaFact]
        public async Task MiniBoardShowsWholeTimesAndTheBandSetting()
        {
            var row = new Window { Width = 251, Height = 20, Content = new WatchAssistItemWidget { TimeStamp = "14:56:58" } };
            row.Show();
            var time = row.GetLogicalDescendants().OfType<PrivotecText>().First();
            var text = new FormattedText(time.Text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(FontKeys.DefaultFamily), time.FontSize, null);
            Assert.True(text.Width <= time.Bounds.Width - time.Padding.Left, $"{text.Width} in {time.Bounds.Width}");
            row.Close();

            await PageJobsTests.Open(servers);
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            Window board = null, settings = null;
            using (Window.WindowOpenedEvent.AddClassHandler<MiniBoardWindow>((w, _) => board = w))
                MainController.Instance.MainViewModel.MiniBoardOpenCommand.Execute().Subscribe();
            var widget = board.GetLogicalDescendants().OfType<WatchAssistWidget>().Single();
            var menu = (ContextMenu)typeof(WatchAssistWidget).GetField("_contextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(widget);
            using (Window.WindowOpenedEvent.AddClassHandler<WatchAssistSettingWindow>((w, _) => settings = w))
                ((IEnumerable<MenuItem>)menu.ItemsSource).Single(m => (string)m.Header == "设置").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Contains(settings.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "1.5% 至 10.5%");
            settings.Close();
            board.Hide();
        }

        // A mini-board row draws its security's name and its time in the theme's font (a line
        // taller than the 20-px row is cut away).
        [AvaloniaFact]
        public void MiniBoardRowShowsTheNameAndTime()
        {
            B2CAppTests.AppResources();
            var white = new SolidColorBrush(Colors.White);
            foreach (var item in new[] { new WatchAssistItemWidget { SecurityName = "平安银行", SecurityNameForeground = white }, new WatchAssistItemWidget { TimeStamp = "14:56:58", ValueForeground = white } })
            {
                var row = new Window { Width = 251, Height = 20, Background = Brushes.Black, Content = item };
                row.Show();
                Assert.True(OxyPlotRendererTests.CountPixels(row, 0, 0, 0) < 251 * 20);
                row.Close();
            }
        }

        // A text series with no text yet draws nothing instead of throwing.
        [AvaloniaFact]
        public void TextWithoutTextRenders()
        {
            var window = new Window { Width = 100, Height = 30, Content = new PrivotecText() };
            window.Show();
            Bitmap frame = null;
            for (int i = 0; i < 5 && frame == null; i++)
                frame = window.CaptureRenderedFrame();
            window.Close();
            Assert.NotNull(frame);
        }

        // The trend chart's time axis labels its minutes as clock times.
        [AvaloniaFact]
        public void TrendTimeAxisShowsTimes()
        {
            var day = new DateTime(2026, 12, 18);
            var chart = new DrabeTia.Widgets.SecurityTrendChart { Periods = new[] { day.AddHours(9.5), day.AddHours(11.5), day.AddHours(13), day.AddHours(15) } };
            var window = new Window { Width = 600, Height = 500, Content = chart };
            window.Show();
            Dispatcher.UIThread.RunJobs();
            var axis = chart.FindControl<OxyPlot.Avalonia.Plot>("TrendMain").Axes[1];
            Assert.Equal("10:30", axis.CreateModel().FormatValue(60));
            window.Close();
        }

        // The quote page's trade ticks carry their volume (the column showed "--").
        [AvaloniaFact]
        public async Task TradeTicksShowTheirVolume()
        {
            await PageJobsTests.Open(servers);
            var fields = new List<QuoteField> { QuoteFields.date_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_count, QuoteFields.latest_transaction_volume, QuoteFields.QZXCCBHL };
            var ticks = await DrabeTia.Page.Helpers.FetchHelper.FetchTradingHistoryData(new Security("USHA600000"), fields, 0, 5);
            Assert.NotEmpty(ticks);
            Assert.All(ticks, t => Assert.NotEqual("--", t.TradingVolume));
        }
    }
}
