using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.Mvvm.Controller;
using DrabeTia.Mvvm.ViewModels;
using DrabeTia.Mvvm.Views;
using DrabeTia.UI.Avalonia.Controls;
using Newtonsoft.Json.Linq;
using Privotec.Core;
using Privotec.SelfStock.Protocol;
using StandIn.Servers.AuthCenter;
using StandIn.Servers.Quote;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The Mvvm terminal's view models against the stand-in auth centre, quote server and
    // watch-list server, all in-process on free ports (the passport's server list is pointed at the
    // quote server, the system proxy of the test run at the web stand-in).
    [Collection("DataCenter")]
    public class MvvmAppTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        public class Servers
        {
            public QuoteServerV2 Quote { get; } = new() { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
            public AuthCenterServer Auth { get; }
            public Servers()
            {
                Quote.Start();
                StartWebProxy();
                var settings = JObject.Parse(File.ReadAllText(FindUp("stubs/Servers/AuthCenter/AuthCenter.json")));
                settings["ServerInfo"]["QuoteServerV2"][0]["Port"] = Quote.Port.ToString();
                settings["ServerInfo"]["QuoteServerV3"] = new JArray();
                var file = Path.Combine(Path.GetTempPath(), $"mvvm-auth-{Environment.ProcessId}.json");
                File.WriteAllText(file, settings.ToString());
                int port = TestSupport.FreePort();
                Auth = new AuthCenterServer(port, file);
                Auth.Start();
                AuthCenter.AuthCenterHost = $"http://127.0.0.1:{port}";
            }

            static string FindUp(string path)
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, path))) return Path.Combine(dir.FullName, path);
                throw new FileNotFoundException(path);
            }
        }

        private readonly Servers servers;
        private static readonly Security Moutai = new("USHA600519");
        public MvvmAppTests(Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();


        private static async Task LogIn()
        {
            if (DataCenter.Current.UserToken?.Info.Account == "demo" && DataCenter.Current.IsOnline) return;
            var login = new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "demo1234" };
            login.LoginCommand.Execute().Subscribe();
            await Until(() => DataCenter.Current.UserToken?.Info.Account == "demo" && DataCenter.Current.IsOnline);
        }

        [AvaloniaFact]
        public async Task LoginRoutes_RefuseBadInput_SmsAndGuestLogIn_PasswordStartsThePassportsServers()
        {
            var login = new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "wrong" };
            login.LoginCommand.Execute().Subscribe();
            await Until(() => login.LoginMessage == "用户名或密码错误");

            // SMS: a bad number and a code without the slider are refused; the code check goes to
            // the auth centre with the slider's result, and its refusal is shown.
            var sms = new LoginViewModel { IsLoginForPassword = false, PhoneNumber = "1380000" };
            sms.FetchSMSCodeCommand.Execute().Subscribe();
            Assert.Equal("请正确输入手机号", sms.LoginMessage);
            sms.PhoneNumber = "13800000001";
            sms.Verification = "123456";
            MainController.Instance.AuthPublicKey = null;
            sms.LoginCommand.Execute().Subscribe();
            await Until(() => sms.LoginMessage == "请先完成获取验证码滑块验证");
            MainController.Instance.AuthPublicKey = await AuthCenter.GetAuthPublicKeyAsync();
            sms.LoginCommand.Execute().Subscribe();
            await Until(() => sms.LoginMessage == "-1:验证码错误或已过期");

            // A new guest account is registered (the history of this run has none) and logs in.
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"mvvm-users-{Guid.NewGuid():N}.dat");
            var guest = new LoginViewModel();
            guest.GuestCommand.Execute(null).Subscribe();
            await Until(() => DataCenter.Current.UserToken?.IsGuest == true);

            // The password login, remembered: user.dat keeps the password unreadable, and the next start fills it in.
            var userDat = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "user.dat");
            File.Delete(userDat);
            new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "demo1234", IsRememberPassword = true }.LoginCommand.Execute().Subscribe();
            await Until(() => DataCenter.Current.UserToken?.Info.Account == "demo" && DataCenter.Current.IsOnline && new LoginViewModel().Password == "demo1234");
            Assert.DoesNotContain("demo1234", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(userDat))));
            Assert.Equal(servers.Quote.Port, DataCenter.Current.ServerGroupsV2.Single().Port);
        }

        [AvaloniaFact]
        public async Task ListTabs_FetchTheirMarketsSortedAndTheRowsOfTheList()
        {
            await LogIn();
            var main = MainController.Instance.MainViewModel;
            MainController.Instance.WatchSecurityList = new List<Security> { Moutai, new("USZA000001") };
            var tabs = new (int Index, Func<Security, bool> InMarket, ICommand Refresh, Func<ObservableCollection<WatchListData>> Rows)[]
            {
                (0, s => MainController.Instance.WatchSecurityList.Contains(s), main.WatchListViewModel.RefreshWatchListDataCommand, () => main.WatchListViewModel.WatchListPanelData),
                (2, s => s.Market.IsOneOf(Markets.USHA, Markets.USZA), main.WatchListViewModelSHSZ.RefreshWatchListDataCommand, () => main.WatchListViewModelSHSZ.WatchListPanelData),
                (3, s => s.Market.IsOneOfHongkong(), main.WatchListViewModelHK.RefreshWatchListDataCommand, () => main.WatchListViewModelHK.WatchListPanelData),
                (4, s => s.Market.IsOneOfUsa(), main.WatchListViewModelUSA.RefreshWatchListDataCommand, () => main.WatchListViewModelUSA.WatchListPanelData),
            };
            foreach (var (index, inMarket, refresh, rows) in tabs)
            {
                main.SecurityList = new List<Security>();
                main.SelectedTabIndex = index;
                main.ChangePage(new RequestListEventArgs(0, 3) { SortOrder = index == 0 ? SortOrder.NONE : SortOrder.Desc, SortQuoteField = QuoteFields.rise_percentage });
                await Until(() => main.SecurityList.Count > 0);
                Assert.All(main.SecurityList, s => Assert.True(inMarket(s), s.ToString()));

                // The tab's panel hands its new list to the view model, which fetches the rows.
                new PrivotecControl { SecurityListChange = refresh, SecurityList = main.SecurityList };
                await Until(() => rows()?.Count == main.SecurityList.Count);
                var first = rows().First(r => r.Security.Equals(main.SecurityList[0]));
                var name = first.WatchDataList.First(c => c.FieldInfo.FieldID == QuoteFields.security_name.FieldID);
                Assert.Equal(servers.Quote.Data.ById[main.SecurityList[0].ToString()].Name, name.FieldValue?.ToString());
            }

            // A reply that comes after the user has left its tab does not replace the list of the tab now shown.
            main.SecurityList = new List<Security>();
            main.SelectedTabIndex = 2;
            main.ChangePage(new RequestListEventArgs(0, 3) { SortOrder = SortOrder.Desc, SortQuoteField = QuoteFields.rise_percentage });
            main.SelectedTabIndex = 4;
            await Task.Delay(1000);
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.All(main.SecurityList, s => Assert.True(s.Market.IsOneOfUsa(), s.ToString()));
        }

        // The press that picks a row closes the elf's popup (as the main window holds it), whose release the platform then drops; the window's next click still arrives.
        [AvaloniaFact]
        public async Task ElfPick_LeavesTheWindowsNextClick()
        {
            await LogIn();
            var elf = MainController.Instance.MainViewModel.ElfKeyBoardViewModel;
            var (clicks, button) = (0, new Button { Content = "加自选" });
            button.Click += (_, _) => clicks++;
            var popup = new Avalonia.Controls.Primitives.Popup { Child = new ElfKeyBoard { DataContext = elf } };
            popup.Bind(Avalonia.Controls.Primitives.Popup.IsOpenProperty, new Avalonia.Data.Binding(nameof(elf.IsOpen)) { Source = elf });
            var window = new Window { Content = new StackPanel { Children = { button, popup } } };
            window.Show();
            elf.SearchText = "600036"; // one search: typing reaches every elf box of earlier tests, whose late answers refill the rows between the clicks
            ListBoxItem item = null;
            await Until(() => (item = popup.Child.GetVisualDescendants().OfType<ListBoxItem>().FirstOrDefault(i => i.DataContext is WatchSecurity { Code: "600036" })) != null);
            var root = (TopLevel)item.GetVisualRoot();
            var row = new Point();
            // the renderer hit-tests what it has drawn, which a loaded run draws late
            await Until(() => root.InputHitTest(row = item.TranslatePoint(new Point(5, 5), root).Value) is Visual v && v.FindAncestorOfType<ListBoxItem>(true) == item);
            root.MouseDown(row, MouseButton.Left); root.MouseUp(row, MouseButton.Left); root.MouseDown(row, MouseButton.Left);
            Assert.False(popup.IsOpen);
            window.MouseDown(new Point(5, 5), MouseButton.Left); window.MouseUp(new Point(5, 5), MouseButton.Left);
            Assert.Equal(1, clicks);
            window.Close();
        }

        // An answer that comes after its search was left does not reopen the elf.
        [AvaloniaFact]
        public async Task ElfLeftBeforeItsAnswer_StaysClosed()
        {
            await LogIn();
            var elf = MainController.Instance.MainViewModel.ElfKeyBoardViewModel;
            elf.SearchText = "600519";
            elf.SearchText = string.Empty;
            await Task.Delay(1000);
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.False(elf.IsOpen);
        }

        [AvaloniaFact]
        public async Task ElfSearch_SwitchesTheQuoteTab_WhoseWidgetsFetchTheSecurity_AndLogoutUploadsTheWatchList()
        {
            await LogIn();
            var main = MainController.Instance.MainViewModel;
            var elf = main.ElfKeyBoardViewModel;
            // Typing focuses the elf's text box and searches; the first click on a row leaves the elf open, the second switches.
            var host = new Window { Content = new ElfKeyBoard { DataContext = elf } };
            host.Show();
            elf.TextInputCommand.Execute(new TextInputEventArgs { Text = "600519" }).Subscribe();
            await Until(() => host.GetVisualDescendants().OfType<ListBoxItem>().Any());
            var point = host.GetVisualDescendants().OfType<ListBoxItem>().First().TranslatePoint(new Point(5, 5), host).Value;
            for (int i = 0; i < 2; i++) { Assert.True(elf.IsOpen); host.MouseDown(point, MouseButton.Left); host.MouseUp(point, MouseButton.Left); }
            var quote = main.QuoteViewModel;
            await Until(() => quote.WatchSecurity?.Security?.ToString() == "USHA600519");
            Assert.Equal(ViewModelList.SECURITY_PRIVOTEC, main.SelectedTabIndex);
            Assert.Equal("贵州茅台", quote.WatchSecurity.Name);

            // The quote panel's widgets show the selection's Security and hand it to their commands.
            foreach (var command in new ICommand[] { quote.RefreshTradingTrendCommand, quote.RefreshTradingKLineCommand, quote.RefreshAskBidDataCommand, quote.RefreshTradingHistoryCommand, quote.RefreshWatchDataCommand })
                new PrivotecControl { SecurityChange = command, Security = Moutai };
            await Until(() => quote.TradingTrendDatas?.PointDatas.Count > 0 && quote.TradingKLineDatas?.KLineDatas.Count > 0
                && quote.SecurityAskDatas?.Count > 0 && quote.QuoteTradingHistoryDatas?.Count > 0 && quote.SecurityDataList?.Count > 0);
            var stock = servers.Quote.Data.ById[Moutai.ToString()];
            Assert.Equal(stock.PrevClose, quote.TradingTrendDatas.PrevClose);
            // The key-figure board shows the stand-in's static P/E and float value (its names for them).
            object Board(QuoteField field) => quote.SecurityDataList.First(d => d.FieldInfo.FieldID == field.FieldID).FieldValue;
            Assert.Equal(Math.Round(stock.Latest / stock.Eps, 4), Board(QuoteFields.static_price_earnings));
            Assert.Equal(Math.Round(stock.Float * stock.Latest), Board(QuoteFields.LTSZ));

            // The panel's trend and K-line tab headers get the height of their font in its 20-pixel tab row (the theme's padding left 4).
            B2CAppTests.AppResources();
            var window = new Window { Width = 1280, Height = 800, Content = new QuotePanel { DataContext = quote } };
            window.Show();
            var headers = window.GetVisualDescendants().OfType<TabItem>().Where(t => t.Header is "分时" or "日线").Select(t => t.GetVisualDescendants().OfType<TextBlock>().Single()).ToList();
            window.Close();
            Assert.Equal(2, headers.Count);
            Assert.All(headers, text => Assert.InRange(text.Bounds.Height, text.FontSize, 20));
            // The order-book board reads both sides as AskBidData; ticks, fetched and pushed, carry their volume.
            Assert.Same(quote.SecurityBidDatas, quote.AskBidData.BidDatas);
            // Pushes append ticks and move the price header.
            var (ticks, latest) = (quote.QuoteTradingHistoryDatas.Count, quote.WatchSecurity.Latest.PriceValue);
            await Until(() => { servers.Quote.Step(); return quote.QuoteTradingHistoryDatas.Count > ticks && !quote.WatchSecurity.Latest.PriceValue.Equals(latest); });
            Assert.All(quote.QuoteTradingHistoryDatas, t => Assert.False(double.IsNaN(double.Parse(t.TradingVolume))));

            // 加自选 on the quote panel, then logging out uploads the account's list.
            MainController.Instance.WatchSecurityList = new List<Security> { new("USZA000001") };
            quote.DeleteWatchSecurityCommand.Execute(Moutai).Subscribe();
            Assert.Equal("删自选", quote.DeleteOrAddWatchText);
            main.LoginViewModel.LogoutCommand.Execute(new System.ComponentModel.CancelEventArgs()).Subscribe();
            var protocol = new SelfStockProtocol();
            for (int i = 0; i < 50 && (await protocol.QuerySelfStockStampAsync("demo", "demo1234")).Securities?.FirstOrDefault()?.Equals(Moutai) != true; i++)
                await Task.Delay(100);
            Assert.Equal(new[] { Moutai, new Security("USZA000001") }, (await protocol.QuerySelfStockStampAsync("demo", "demo1234")).Securities);
        }
    }
}
