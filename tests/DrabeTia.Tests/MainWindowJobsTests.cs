using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Pages;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using Privotec.Core;
using Privotec.Sdk;
using StandIn.Servers.Smtp;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The main window's settings, alert, favourites, help and crash-report jobs,
    // opened the way the program opens them after a B2C login (PageJobsTests' window).
    [Collection("DataCenter")]
    public class MainWindowJobsTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly PageJobsTests page;
        public MainWindowJobsTests(MvvmAppTests.Servers servers) => page = new PageJobsTests(servers);
        public void Dispose() => TestSupport.CloseWindows();


        static T Opens<T>(Action act) where T : Window
        {
            T opened = null;
            using (Window.WindowOpenedEvent.AddClassHandler<T>((w, _) => opened = w))
                act();
            Assert.NotNull(opened);
            return opened;
        }

        // The title bar's settings icon opens the settings window with its option boxes drawn
        // and the hot-key help; while it is open a second one is refused, and closing frees it.
        [AvaloniaFact]
        public async Task SettingsWindowShowsOptionsAndHotKeys_OneAtATime()
        {
            await page.Open();
            var vm = MainController.Instance.MainViewModel;
            var settings = Opens<SystemSettingWindow>(() => vm.OpenSystemSettingCommand.Execute().Subscribe());
            var content = settings.GetLogicalDescendants().OfType<SystemSettingContent>().Single();
            Assert.Contains(((SystemSettingViewModel)content.DataContext).ShortcutKetItems, k => k.Key == "F3");

            Window second = null;
            using (Window.WindowOpenedEvent.AddClassHandler<SystemSettingWindow>((w, _) => second = w))
                vm.OpenSystemSettingCommand.Execute().Subscribe();
            Assert.Null(second);
            settings.Close();
            Opens<SystemSettingWindow>(() => vm.OpenSystemSettingCommand.Execute().Subscribe()).Close();
        }

        // The title bar's mini-board icon opens the watch-assist board on its view model.
        [AvaloniaFact]
        public async Task MiniBoardOpensOnTheWatchAssistViewModel()
        {
            await page.Open();
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            var board = Opens<MiniBoardWindow>(() => MainController.Instance.MainViewModel.MiniBoardOpenCommand.Execute().Subscribe());
            var widget = board.GetLogicalDescendants().OfType<WatchAssistWidget>().Single();
            var assist = (WatchAssistViewModel)widget.DataContext;
            // The board's size reached the view model, which asks the (V3) event service with it.
            await Until(() => (int)typeof(WatchAssistViewModel).GetField("_displayCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(assist) > 0);
            board.Hide();
        }

        // Alert conditions: a checked speed band asks for the ids of the bands it spans; pushed
        // rises are kept from its start up (to no limit when it ends at the top), falls mirrored.
        [AvaloniaFact]
        public async Task WatchAssistSpeedBands_ChooseTheRequestedIdsAndFilterPushes()
        {
            await page.Open();
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            try
            {
                var vm = new WatchAssistViewModel();
                T Call<T>(string name, params object[] args) => (T)typeof(WatchAssistViewModel).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, args);
                var items = WatchAssistsConfig.Instance.WatchAssistItems.Single(g => g.Identity == vm.DisplayFilter.ToString()).ItemParent[0].WatchAssistItems;
                var rise = items.Single(i => i.Id == "1074269404").ControlsTitle[0].WatchAssistSpecialControls[0];
                items.Single(i => i.Id == "1074269405").IsChecked = false;

                Assert.Equal(new[] { "1074269404", "1074269423", "1074269424", "1074269425", "1074269426", "1074269427" }, Call<List<string>>("GetWatchAssistConfig"));
                WatchAssistItemData Event(int id, double number) => new() { ID = id, Number = number };
                var pushed = new List<WatchAssistItemData> { Event(1074269423, 1), Event(1074269423, 12), Event(1074269428, -12) };
                Assert.Equal(new[] { 12.0 }, Call<List<WatchAssistItemData>>("FilterPushedDataByConfig", pushed).Select(d => d.Number));

                rise.StartValue = 3.0;
                rise.EndValue = 7.5;
                Assert.Equal(new[] { "1074269423", "1074269424", "1074269425" }, Call<List<string>>("GetWatchAssistConfig"));
                pushed.Add(Event(1074269424, 5));
                Assert.Equal(new[] { 5.0 }, Call<List<WatchAssistItemData>>("FilterPushedDataByConfig", pushed).Select(d => d.Number));
            }
            finally
            {
                WatchAssistsConfig.Instance.LoadDefaultConfig();
            }
        }

        // An amount control (price flag, in 万) is asked for in yuan, as the first control as
        // well as the second: 5 gives 50000.
        [AvaloniaFact]
        public async Task WatchAssistAmountControlIsAskedInYuan()
        {
            await page.Open();
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            try
            {
                var vm = new WatchAssistViewModel();
                var items = WatchAssistsConfig.Instance.WatchAssistItems.Single(g => g.Identity == vm.DisplayFilter.ToString()).ItemParent[0].WatchAssistItems;
                items.ForEach(i => i.IsChecked = false);
                items.Add(new WatchAssistItem { Id = "1074269396", IsChecked = true, ControlsTitle = new() { new() { WatchAssistControls = new() { new() { Id = "7", Flag = "price", Value = 5.0 } } } } });
                Assert.Equal(new[] { "1074269396{7[50000~-]}" }, (List<string>)typeof(WatchAssistViewModel).GetMethod("GetWatchAssistConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, null));
            }
            finally
            {
                WatchAssistsConfig.Instance.LoadDefaultConfig();
            }
        }

        // The favourites page's add icon asks for a new group's name; confirming it adds the
        // group to the page's groups and opens the security selector on it; at the group limit a
        // prompt box says so instead; the manager opens too.
        [AvaloniaFact]
        public async Task AddGroupDialogAddsTheGroupThenOpensTheSelector_PromptAtTheLimit_ManagerOpens()
        {
            var window = await page.Open();
            // the favourites page's posted start focuses its grid; run before the dialog, it leaves the dialog the focus (Enter)
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            var favourites = window.FindControl<FavouritesPage>("FavouritesPage");
            Assert.Same(BlockManager.Instance, favourites.BlockManager);
            var before = BlockManager.Instance.AllBlocks().Count;
            var name = BlockManager.Instance.GetNextBlock().name;

            var edit = Opens<EditBlock>(() => favourites.FindControl<PrivotecIcon>("add_button").RaiseEvent(new RoutedEventArgs(Button.ClickEvent)));
            BlockSelector selector = null;
            using (Window.WindowOpenedEvent.AddClassHandler<BlockSelector>((w, _) => selector = w))
            {
                edit.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
                await Until(() => selector != null);
            }
            Assert.Equal(before + 1, BlockManager.Instance.AllBlocks().Count);
            Assert.Equal(name, selector.BlockStockItem.Name);
            Assert.Contains(MainController.Instance.SelfBlocks, b => b.Name == name);
            selector.Hide();
            BlockManager.Instance.RemoveBlock(selector.BlockStockItem.Block, removeSecuritys: true);

            // At the group limit the add icon only says so, in a prompt box.
            var added = new List<Block>();
            for (Block next; (next = BlockManager.Instance.GetNextBlock()) != null; added.Add(next))
                BlockManager.Instance.AddBlock(next);
            Opens<PromptBox>(() => favourites.FindControl<PrivotecIcon>("add_button").RaiseEvent(new RoutedEventArgs(Button.ClickEvent))).Close();
            added.ForEach(b => BlockManager.Instance.RemoveBlock(b));

            // It lists the first group's stocks (its list had no template)
            var first = BlockManager.Instance.AllBlocks()[0].Block;
            var stock = new List<Security> { new Security("USHA600000") };
            BlockManager.Instance.AddSecurityToBlock(first, stock);
            var manager = Opens<BlockOperater>(() => favourites.FindControl<PrivotecIcon>("manager_button").RaiseEvent(new RoutedEventArgs(Button.ClickEvent)));
            var list = manager.GetLogicalDescendants().OfType<NoneKeyListBox>().Single();
            await Until(() => list.GetRealizedContainers().Any(), 10);
            manager.Close();
            BlockManager.Instance.RemoveSecurityFromBlock(first, stock);
        }

        // The realtime-analysis popup of a fresh comment opens in the main window's bottom right.
        [AvaloniaFact]
        public async Task RealtimeAnalysisPopupOpensAtTheMainWindowsBottomRight()
        {
            var window = await page.Open();
            var news = new InfoReplyData($"{{\"rows\":[{{\"title\":\"t\",\"summary\":\"s\",\"time\":\"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\"}}]}}");
            DrabeTia.UI.Avalonia.PrivotecWindow popup = null;
            using (Window.WindowOpenedEvent.AddClassHandler<DrabeTia.UI.Avalonia.PrivotecWindow>((w, _) => popup = w))
            {
                typeof(MainViewModel).GetMethod("AnalysisRealtimeNews", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MainController.Instance.MainViewModel, new object[] { news });
                await Until(() => popup != null);
            }
            Assert.InRange(popup.Position.X, window.Position.X + window.Bounds.Width / 2, window.Position.X + window.Bounds.Width);
            Assert.InRange(popup.Position.Y, window.Position.Y + window.Bounds.Height / 2, window.Position.Y + window.Bounds.Height);
            popup.Close();
        }

        // The favourites page's add placeholder follows favourites changed through the self-stock
        // service (as the 新用户福利 dialog's 加入自选 adds them).
        [AvaloniaFact]
        public async Task AddPlaceholderFollowsTheFavouritesOfTheService()
        {
            var window = await page.Open();
            var favourites = window.FindControl<FavouritesPage>("FavouritesPage");
            var self = MainController.Instance.SelfStock;
            self.RemoveRange(self.SelfSecuities.ToList());
            await Until(() => favourites.VisibleAddButton, 5);
            self.Add(new Security("USZA000001"), true);
            await Until(() => !favourites.VisibleAddButton, 5);
        }

        // A group picked from the drop-down of groups whose tabs do not fit becomes the
        // selection, and the combo's face (the rise it shows, the group a press selects) follows it.
        [AvaloniaFact]
        public async Task GroupPickedFromTheDropDownIsTheComboFace()
        {
            var window = await page.Open();
            // narrower than the tabs of the most groups, whatever width the machine's fonts give them
            window.Width = 800;
            var favourites = window.FindControl<FavouritesPage>("FavouritesPage");
            var added = new List<Block>();
            for (Block next; (next = BlockManager.Instance.GetNextBlock()) != null; added.Add(next))
                BlockManager.Instance.AddBlock(next);
            try
            {
                await Until(() => favourites.HidenBlockList.Count > 1);
                var combo = favourites.FindControl<BlockComboRadio>("combo_blocks");
                var picked = favourites.HidenBlockList.Last();
                typeof(BlockComboRadio).GetMethod("TextBlock_PointerPressed", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(combo, new object[] { new TextBlock { Tag = picked }, null });
                Assert.Same(picked, ((FavouritePageViewModel)favourites.DataContext).SelectionBlock);
                Assert.Same(picked, favourites.HidenHeaderBlock);
            }
            finally
            {
                added.ForEach(b => BlockManager.Instance.RemoveBlock(b));
            }
        }

        // A left press on the status bar's help-centre link opens the help address in the
        // browser stand-in, and the new-version mark goes.
        [AvaloniaFact]
        public async Task HelpCentreLinkOpensTheHelpPage()
        {
            var window = await page.Open();
            var vm = MainController.Instance.MainViewModel;
            await vm.SetHelpCenter();
            Assert.Equal(MainController.UserConfig.HelperCenter.NormalUrl, vm.HelpUrl);
            var link = window.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Text == "帮助中心");
            var browser = Opens<Window>(() =>
            {
                var point = link.TranslatePoint(new Avalonia.Point(5, 5), window).Value;
                window.MouseDown(point, MouseButton.Left);
                window.MouseUp(point, MouseButton.Left);
            });
            Assert.Equal(vm.HelpUrl, browser.Title);
            Assert.True(vm.IsOpenedNewUrl);
            browser.Close();
        }

        // A crash report goes to the mail server the Smtp setting names; the stand-in keeps a
        // mail whose subject and body carry the same report id, and the exception's type and stack.
        [Fact]
        public void CrashReportIsMailedToTheConfiguredServer()
        {
            var smtp = new SmtpServer { Port = 0, Folder = null };
            smtp.Start();
            var config = Privotec.Util.ConfigurationManager.Configuration;
            var port = config["Smtp:Port"];
            config["Smtp:Port"] = smtp.Port.ToString();
            try
            {
                Exception crash;
                try { throw new InvalidOperationException("boom"); } catch (Exception e) { crash = e; }
                BugReport.TrySend(crash, "");
                var mail = Assert.Single(smtp.Mails);
                var body = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Data[(mail.Data.IndexOf("\r\n\r\n") + 4)..]));
                Assert.Equal(new[] { "bugreport@bugreport.example" }, mail.To);
                var id = System.Text.RegularExpressions.Regex.Match(mail.Data, @"Subject: \[ReportId:(\w{32})\]").Groups[1].Value;
                Assert.NotEmpty(id);
                Assert.Contains("ReportId:" + id + "\r\n", body);
                Assert.Contains("ExceptionType:System.InvalidOperationException", body);
                Assert.Contains("callstack:boom", body);
            }
            finally
            {
                config["Smtp:Port"] = port;
            }
        }

        // An event record the board cannot read (CreateWatchAssistItem gives null) is left
        // out of the alert cache, which then sorts by time.
        [AvaloniaFact]
        public async Task WatchAssistUnreadableRecordIsLeftOutOfTheCache()
        {
            await page.Open();
            var vm = new WatchAssistViewModel();
            MethodInfo Method(string name, params Type[] types) => typeof(WatchAssistViewModel).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, types);
            var cache = Method("CacheWatchAssistData", typeof(WatchAssistItemData));
            foreach (var record in new[] { new WatchAssistItemData { TimeStamp = 2, Security = new Security("sh", "600000") }, null, new WatchAssistItemData { TimeStamp = 1, Security = new Security("sh", "600000") } })
                cache.Invoke(vm, new object[] { record });
            Method("Sort", Type.EmptyTypes).Invoke(vm, null);
            Assert.Equal(new long[] { 1, 2 }, ((List<WatchAssistItemData>)Method("GetCurrentDataList", Type.EmptyTypes).Invoke(vm, null)).Select(d => d.TimeStamp));
        }
    }
}
