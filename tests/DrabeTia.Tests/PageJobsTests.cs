using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using DrabeTia.B2CApp.ViewModels;
using DrabeTia.Glue;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Page.ViewModels;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The main window's jobs once a B2C login against the stand-ins has
    // opened it through MainController, as the program does.
    [Collection("DataCenter")]
    public class PageJobsTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        private static MvvmAppTests.Servers loggedInWith;
        public PageJobsTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();


        internal Task<MainWindow> Open() => Open(servers);

        internal static async Task<MainWindow> Open(MvvmAppTests.Servers servers)
        {
            var lifetime = B2CAppTests.Lifetime();
            if (loggedInWith != servers || lifetime.MainWindow is not MainWindow { IsVisible: true })
            {
                B2CAppTests.AppResources();
                Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"page-users-{Guid.NewGuid():N}.dat");
                // each test starts from the shipped user config (closing the main window saves the account's choices, e.g. a handicap tab)
                var saved = new FileInfo(Path.Combine(DrabeTia.Util.AppPath.ConfFolder, "demo", "UserConfig.xml"));
                if (saved.Exists)
                    saved.Delete();
                var before = lifetime.MainWindow;
                new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "demo1234" }.LoginCommand.Execute().Subscribe();
                await Until(() => lifetime.MainWindow != before && lifetime.MainWindow is MainWindow { IsVisible: true });
                loggedInWith = servers;
            }
            return (MainWindow)lifetime.MainWindow;
        }

        // A title tag switches the page, F3 shows the Shanghai index on the quote page, Esc
        // goes back to the page before.
        [AvaloniaFact]
        public async Task TitleTagsAndHotKeysSwitchPages()
        {
            var window = await Open();
            var vm = MainController.Instance.MainViewModel;
            var hk = window.GetLogicalDescendants().OfType<PageTag>().Single(t => (string)t.Content == "港股");
            hk.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal((int)PageConstant.NavigateInX.HK, vm.SelectedTabIndex);

            window.KeyPressQwerty(PhysicalKey.F3, RawInputModifiers.None);
            await Until(() => vm.SelectedTabIndex == (int)PageConstant.NavigateInX.Quote);
            Assert.Equal("USHI1A0001", vm.CurrentSecrity?.ToString());

            window.KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
            Assert.Equal((int)PageConstant.NavigateInX.HK, vm.SelectedTabIndex);
        }

        // The status bar's index strip shows the indexes' quotes under their short names.
        [AvaloniaFact]
        public async Task BottomIndexStripShowsTheIndexes()
        {
            await Open();
            var strip = MainController.Instance.MainViewModel.BottomIndexColumnViewModel;
            await Until(() => strip.BottomIndexColumnWatchDatas?.All(row => row.Count > 0) == true);
            Assert.Equal("沪指", strip.BottomIndexColumnWatchDatas[0][0].FieldValue?.ToString());
        }

        // F10 hides the chart that held the focus; the quote tab takes the focus back, so its
        // hot keys (F5) still act without a click (and the day period tag is highlighted).
        [AvaloniaFact]
        public async Task QuoteTabHotKeysActAfterF10()
        {
            var window = await Open();
            var quote = MainController.Instance.MainViewModel.QuoteViewModel;
            await QuotePageTests.ShowQuotePage(new Security("USHA600519"));
            ChartGroupGrid chart = null;
            await Until(() => (chart = window.GetVisualDescendants().OfType<ChartGroupGrid>().FirstOrDefault(c => c.IsEffectivelyVisible)) != null);
            chart.Focus();
            window.KeyPressQwerty(PhysicalKey.F10, RawInputModifiers.None);
            Assert.True(quote.IsF10PageVisible);
            window.KeyPressQwerty(PhysicalKey.F5, RawInputModifiers.None);
            Assert.Equal(Periods.day, quote.Period);
            // the day tag shows itself selected
            var day = window.GetVisualDescendants().OfType<DrabeTia.UI.Avalonia.Controls.PrivotecTag>().Single(t => t.IsEffectivelyVisible && Equals(t.Tag, Periods.day));
            Assert.True(day.IsChecked == true && day.Background != null);
        }

        // Enter in the elf jumps to the typed code's security, and HEVODEBUG1 opens the debug
        // window. The handler is called as the window registers it: each main window that earlier
        // tests left open also takes the elf's focus events, so a typed key may land in another.
        [AvaloniaFact]
        public async Task ElfJumpsToTheSecurity_AndTheDebugCodeOpensTheDebugWindow()
        {
            var window = await Open();
            var main = MainController.Instance.MainViewModel;
            var elf = main.ElfKeyBoardViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.HK;
            // a user types once the page has its rows: its grid takes the focus with the first of them
            await Until(() => main.HKPageViewModel.HkSecurityGridViewModel.ReplyTotalCount > 0);
            elf.SearchText = "60003";
            await Until(() => elf.Result.Any());
            // Enter right after the last key takes this search's first row, not the earlier one's
            elf.SearchText = "600519";
            elf.ElfKeyBoardHotKey(window, new DrabeTia.UI.Avalonia.Input.HotKeyEventArgs { Key = Key.Enter });
            await Until(() => main.SelectedTabIndex == (int)PageConstant.NavigateInX.Quote);
            Assert.Equal("USHA600519", main.CurrentSecrity?.ToString());
            Assert.False(elf.IsOpen);

            // a search that loses the focus while Enter waits for its rows takes no row of the one before
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.HK;
            elf.SearchText = "000001";
            elf.ElfKeyBoardHotKey(window, new DrabeTia.UI.Avalonia.Input.HotKeyEventArgs { Key = Key.Enter });
            elf.LostFocusCommand.Execute(null).Subscribe();
            await Task.Delay(1000);
            Assert.Equal((int)PageConstant.NavigateInX.HK, main.SelectedTabIndex);

            DebugWindow debug = null;
            using var opened = Window.WindowOpenedEvent.AddClassHandler<DebugWindow>((w, _) => debug = w);
            elf.SearchText = "hevodebug1";
            elf.ElfKeyBoardHotKey(window, new DrabeTia.UI.Avalonia.Input.HotKeyEventArgs { Key = Key.Enter });
            Assert.True(debug is { IsVisible: true });
            debug.Close();
        }

        // A guest sees the HK prompt, bound to its view model, in the handicap of a Hong Kong security.
        [AvaloniaFact]
        public async Task GuestSeesTheHkPromptOnAHongKongSecurity()
        {
            var lifetime = B2CAppTests.Lifetime();
            B2CAppTests.AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"page-users-{Guid.NewGuid():N}.dat");
            var before = lifetime.MainWindow;
            new LoginViewModel().GuestCommand.Execute(null).Subscribe();
            await Until(() => lifetime.MainWindow is MainWindow { IsVisible: true } main && main != before);
            await QuotePageTests.ShowQuotePage(new Security("UHKM00700"));
            await Until(() => lifetime.MainWindow.GetVisualDescendants().OfType<DrabeTia.Widgets.HongKongPrompt>().Any(p => p.IsEffectivelyVisible && p.DataContext is HongKongPromptViewModel));
        }

        // The picker lists the quote server's group from the auth centre, and a manual switch
        // reconnects the group's session to the chosen address.
        [AvaloniaFact]
        public async Task ServerPickerListsTheGroupAndSwitchesManually()
        {
            await Open();
            var vm = new ServerAddressesViewModel();
            await vm.UpdateServers();
            var group = vm.ServerAddressesMode.First(g => g.ServerPort == servers.Quote.Port);
            Assert.Equal("127.0.0.1", group.CurrentServerAddress?.ToString());
            var speed = await vm.GetAddressSpeedHandle(new System.Net.IPEndPoint(group.CurrentServerAddress, group.ServerPort));
            Assert.NotEqual(ServerAddressSpeedMode.ServerAddressState.Unknown, speed.State);

            // the address already connected needs no switch, so a second loopback address relays to the stand-in
            var other = System.Net.IPAddress.Parse("127.0.0.2");
            var relay = new System.Net.Sockets.TcpListener(other, group.ServerPort);
            relay.Start();
            _ = Task.Run(async () =>
            {
                var inbound = await relay.AcceptTcpClientAsync();
                var outbound = new System.Net.Sockets.TcpClient();
                await outbound.ConnectAsync(System.Net.IPAddress.Loopback, group.ServerPort);
                _ = inbound.GetStream().CopyToAsync(outbound.GetStream());
                await outbound.GetStream().CopyToAsync(inbound.GetStream());
            });
            var session = (Privotec.Core.Protocols.DataSession)DataCenter.Current.FindSessionByTags(group.GroupName);
            var reconnected = false;
            session.Onlined += _ => reconnected = true;
            foreach (var address in new[] { other, System.Net.IPAddress.Loopback })
            {
                reconnected = false;
                vm.ClickServerCommand.Execute(new ServerAddressClickArgs { GroupName = group.GroupName, ServerAddress = address }).Subscribe();
                await Until(() => reconnected);
                Assert.Equal(address, session.ConnectedEndPoint.Address);
            }
            relay.Stop();
        }

        // A note typed in the tag window for the shown security is saved to the account's folder;
        // the window is for the security the elf switched to, also when the lists held it already
        // and a focused grid (F6) had made another one current; a text mark typed without a picked colour
        // is saved in the default colour the grids draw it in.
        [AvaloniaFact]
        public async Task SecurityTagWindowSavesTheNoteAndTheMark()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            // onto the quote page, as the elf goes: on the first page the focused favourites grid makes its first row current as its rows come
            await QuotePageTests.ShowQuotePage(new Security("USHA600519"));
            main.CurrentSecrity = new Security("USHA601375");
            await MainController.Instance.SwitchSecurity(new Security("USHA600519"));
            SecurityTagService.Instance.AddOrUpdateColor(new Security("USHA600519"), null);
            var vm = new SecurityTagViewModel();
            vm.StartRefreshDataCommand.Execute().Subscribe();
            await Until(() => vm.DisplayTags?.Count > 0);
            var note = "note-" + Guid.NewGuid().ToString("N");
            vm.DisplayTags[0].Content = note;
            vm.DisplayMark = "HOT";
            vm.StopRefreshDataCommand.Execute().Subscribe();

            var saved = new SecurityTagService();
            saved.LoadData(Path.Combine(DrabeTia.Util.AppPath.UserFolder, "demo"));
            Assert.Contains(saved.GetTags(new Security("USHA600519")), t => t.Content == note);
            Assert.Equal(("HOT", "Brush.Cyan7"), (saved.GetMark(new Security("USHA600519")), saved.GetColor(new Security("USHA600519"))));
        }

        // A user action in the main window reaches the quote server through DataCenter.PushCbas.
        [AvaloniaFact]
        public async Task TelemetryReachesTheServer()
        {
            await Open();
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.IsOpen = true;
            await Until(() => servers.Quote.CbasRecords.Any(r => r.Contains("键盘精灵")));
        }
    }
}
