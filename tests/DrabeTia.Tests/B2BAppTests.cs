using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Interactivity;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using System.Xml.Linq;
using DrabeTia.B2BApp;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BCore.Linux;
using Privotec.Core.Auth.V1;
using StandIn.Servers.AuthCenterTcp;
using Xunit;
using System.Reactive.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DrabeTia.B2BApp.B2BCore.Config;
using DrabeTia.Util.Platform;
using Privotec.Core;
using StandIn.Servers.Quote;

namespace DrabeTia.Tests
{
    // DrabeTia.B2BApp's login window parts. The login check compares the typed code with the drawn one,
    // both handed to the login view model through VerifyControl's bindings. Some set the product
    // (B2BProduct.Current), which the logins read, so they run in the logins' collection.
    [Collection("DataCenter")]
    public class B2BAppTests
    {
        public class VerifyValues
        {
            public string VerifyControlTextValue { get; set; }
            public string TargetVerifyTextValue { get; set; }
            public bool SSLDefaultChecked { get; set; }
        }

        [AvaloniaFact]
        public void VerifyControl_DrawsCodeForLoginCheckAndRedrawsWhenCleared()
        {
            var values = new VerifyValues();
            var control = new VerifyControl { DataContext = values };
            var window = new Window { Content = control };
            window.Show();

            var number = control.Get<TextBlock>("NumberTextBlock");
            Assert.Matches("^[1-9][0-9]{3}$", number.Text);
            Assert.Equal(number.Text, values.TargetVerifyTextValue);

            control.InputTextBox.Text = number.Text;
            Assert.Equal(number.Text, values.VerifyControlTextValue);

            // Clearing the box draws a new code (a repeat of the same four digits is unlikely ten times).
            var drawn = new HashSet<string>();
            for (int i = 0; i < 10; i++)
            {
                control.InputTextBox.Text = "1";
                control.InputTextBox.Text = string.Empty;
                drawn.Add(number.Text);
            }
            Assert.True(drawn.Count > 1);
            Assert.Equal(number.Text, values.TargetVerifyTextValue);
        }

        [AvaloniaFact]
        public void VerifyControl_SslModeMasksInputAndDefaultPasswordLocksIt()
        {
            var control = new VerifyControl { DataContext = new VerifyValues() };
            var window = new Window { Content = control };
            window.Show();

            control.VerifyTypeMode = VerifyType.SSLEncryption;
            Assert.Equal('●', control.InputTextBox.PasswordChar);
            Assert.False(control.Get<TextBlock>("NumberTextBlock").IsVisible);
            var defaultBox = control.Get<CheckBox>("DefaultCheckBox");
            Assert.True(defaultBox.IsVisible);

            defaultBox.IsChecked = true;
            Assert.Equal("******", control.InputTextBox.Text);
            Assert.False(control.InputTextBox.IsEnabled);

            control.VerifyTypeMode = VerifyType.LocalAuthCode;
            Assert.True(control.InputTextBox.IsEnabled);
            Assert.Equal(string.Empty, control.InputTextBox.Text);
            Assert.Equal('\0', control.InputTextBox.PasswordChar);
        }

        [AvaloniaFact]
        public void UsernameTextBox_HistoryMenuPutsPickedNameInBoxAndCloses()
        {
            // The application resources App.SetResources merges (the text-box context menu the style names).
            Application.Current.Resources.MergedDictionaries.Add(new ResourceInclude((Uri)null)
            {
                Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Converter/PrivotecB2BConversRes.axaml")
            });
            var box = new UsernameTextBox { UserNames = new List<string> { "10001", "10002" }, VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top };
            // as the login window's binding does, the picked name rebuilds the list (the menu stayed open)
            box.PropertyChanged += (_, e) => { if (e.Property == TextBox.TextProperty) box.UserNames = new List<string> { "10002", "10001" }; };
            var window = new Window { Content = box };
            window.Show();

            var menu = (ContextMenu)typeof(UsernameTextBox).GetField("_usernamesDropMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Assert.Equal(2, menu.ItemCount);
            menu.Open(box);
            Dispatcher.UIThread.RunJobs();
            var item = menu.Items.OfType<MenuItem>().Last();
            var popup = TopLevel.GetTopLevel(item);
            var at = item.TranslatePoint(new Point(5, 5), popup).Value;
            popup.MouseDown(at, Avalonia.Input.MouseButton.Left);
            popup.MouseUp(at, Avalonia.Input.MouseButton.Left);
            Assert.Equal("10002", box.Text);
            Assert.False(menu.IsOpen);
        }

        // The soft keyboard lays out each digit, then each letter, once, in a new order each time it
        // opens, and stands with its bottom left corner on the offset from its window.
        [AvaloniaFact]
        public void SoftKeyboard_KeysShuffledOnEachOpening()
        {
            var owner = new Window { Width = 400, Height = 400 };
            owner.Show();
            var keyboard = new SoftKeyboard(owner) { PixelOffset = new PixelPoint(400, 400) };
            string Keys()
            {
                keyboard.InitUI();
                var keys = ((Grid)((Border)keyboard.Content).Child).Children.OfType<WrapPanel>().Single().Children;
                return string.Concat(keys.Cast<Button>().Select(b => b.Content));
            }
            var first = Keys();
            Assert.Equal("0123456789", string.Concat(first[..10].Order()));
            Assert.Equal("abcdefghijklmnopqrstuvwxyz", string.Concat(first[10..].Order()));
            Assert.NotEqual(first, Keys());
            keyboard.Show();
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(owner.Position + new PixelPoint(400, 400 - (int)keyboard.Bounds.Height), keyboard.Position);
        }

        // Four quick clicks on a key type it four times (the second click of a pair is a double tap).
        [AvaloniaFact]
        public void SoftKeyboard_QuickClicksEachTypeTheKey()
        {
            var box = new TextBox();
            var owner = new Window { Content = box };
            owner.Show();
            box.Focus();
            var keyboard = new SoftKeyboard(owner);
            keyboard.InitUI();
            keyboard.Show();
            var key = keyboard.GetVisualDescendants().OfType<Button>().Single(b => "1".Equals(b.Content?.ToString()));
            var at = key.TranslatePoint(new Point(10, 10), keyboard).Value;
            for (int i = 0; i < 4; i++)
            {
                keyboard.MouseDown(at, Avalonia.Input.MouseButton.Left);
                keyboard.MouseUp(at, Avalonia.Input.MouseButton.Left);
            }
            Assert.Equal("1111", box.Text);
        }

        // The Level-2 check window refuses empty fields with its message and gives no result.
        [AvaloniaFact]
        public void Level2Window_EmptyFieldsRefusedWithMessage()
        {
            var b2bApp = Assembly.Load("DrabeTia.B2BApp");
            var product = b2bApp.GetType("DrabeTia.B2BApp.B2BProduct", true);
            product.GetMethod("InitializedProduct").Invoke(null, new[] { Activator.CreateInstance(b2bApp.GetType("DrabeTia.B2BApp.MelleTor.ProductSpecial", true), true) });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceInclude((Uri)null)
            {
                Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Converter/PrivotecB2BConversRes.axaml")
            });
            var windowType = b2bApp.GetType("DrabeTia.B2BApp.LoginLevel2Window", true);
            var window = (Window)Activator.CreateInstance(windowType, "10001", "");
            window.Show();

            window.Get<Button>("SaveButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            var message = (Window)windowType.GetField("_loginMessageWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            Assert.True(message.IsVisible);
            Assert.Equal("账号和密码不能为空！", message.Get<TextBlock>("MessageTextBlock").Text);
            Assert.False((bool)windowType.GetProperty("DialogResult").GetValue(window));
            Assert.True(window.IsVisible);
        }

        // The shipped res/Product.xml points the TCP login at the auth centre stand-in and the daily-active
        // record at the web stand-in on this machine.
        [Fact]
        public void ProductXml_GivesTcpAuthCentreEndpoints()
        {
            var b2bApp = Assembly.Load("DrabeTia.B2BApp");
            var configType = b2bApp.GetType("DrabeTia.B2BApp.B2BCore.ProductConfigB2B", true);
            var config = configType.GetProperty("Current").GetValue(null);
            configType.GetMethod("Init").Invoke(config, new object[] { Path.Combine(AppContext.BaseDirectory, "res", "Product.xml") });

            var items = (System.Collections.IList)configType.GetProperty("AuthCenterItems").GetValue(config);
            var item = Assert.Single(items.Cast<object>());
            Assert.Equal("Tcp", item.GetType().GetProperty("ConnectType").GetValue(item).ToString());
            var endpoints = (System.Collections.IList)item.GetType().GetMethod("GetHostIPEndPoints").Invoke(item, null);
            var endpoint = Assert.Single(endpoints.Cast<object>());
            Assert.Equal("127.0.0.1:18602", endpoint.GetType().GetProperty("IPEndPoint").GetValue(endpoint).ToString());
            Assert.Equal("", configType.GetMethod("GetProductXmlValue").Invoke(config, new object[] { "CheckPassportUrl" }));
            Assert.Equal($"http://127.0.0.1:{StandIn.Servers.Web.WebServer.DefaultPort}/operationapi/systemtime", configType.GetMethod("GetProductXmlValue").Invoke(config, new object[] { "DayLiveUrl" }));
        }

        // The TCP auth centre's passport is parsed (quote servers, trade login code) and cached for
        // the account, and reused while valid; a wrong password is refused with the centre's message.
        [Fact]
        public async Task TcpAuth_PassportParsedCachedAndReused_WrongPasswordRefused()
        {
            X11PlatformManager.Initialize();
            B2BProduct.InitializedProduct(new DrabeTia.B2BApp.MelleTor.ProductSpecial());
            var server = new AuthCenterTcpServer(0);
            server.Start();
            var auth = new AuthCenterTcpB2B { WeiTuo = new WeiTuo { account_type = AccountType.ClientID, comm_type = VerifyType.LocalAuthCode, ywlb = YWLBTypes.Xinyong } };
            auth.AuthCenterItemList = AuthCenterItem.Parse(new[] { new XElement("AuthCenter", $"tcp://127.0.0.1:{server.Port}") });
            var cached = Path.Combine(B2BProduct.Current.PassportCachePath, "10002", "tcppassport.Xinyong.bin");
            if (File.Exists(cached))
                File.Delete(cached);

            var refused = await auth.AuthAsync(new AuthLoginTokenV1 { Account = "10002", AccountToken = "111111" });
            Assert.True(refused.AuthPassport.IsBad);
            Assert.Equal("账号或密码错误", refused.AuthPassport.ErrorMessage);
            Assert.False(File.Exists(cached));

            var token = await auth.AuthAsync(new AuthLoginTokenV1 { Account = "10002", AccountToken = "222222" });
            Assert.False(token.AuthPublicKey.IsBad || token.Info.IsBad || token.AuthPassport.IsBad);
            Assert.Equal(18610, Assert.Single(token.AuthPassport.ServerGroupsV2).Port);
            Assert.Matches("^[0-9A-F]{16}$", token.AuthPassport.PassportValueDictionary["msgcode"]);
            Assert.True(File.Exists(cached));

            // While the cached passport is valid no auth centre is asked.
            auth.AuthCenterItemList = AuthCenterItem.Parse(new[] { new XElement("AuthCenter", "tcp://127.0.0.1:1") });
            var reused = await auth.AuthAsync(new AuthLoginTokenV1 { Account = "10002", AccountToken = "222222" });
            Assert.Equal(token.AuthPassport.PassportValueDictionary["msgcode"], reused.AuthPassport.PassportValueDictionary["msgcode"]);
        }
    }

    public class B2BStartTests
    {
        // Program's factory makes the edition that Properties/Resources.xml names; an unknown key is refused.
        [AvaloniaFact]
        public void Factory_CreatesEachEditionAndRefusesUnknownOne()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            var factory = typeof(AppBuilder).GetField("_appFactory", BindingFlags.NonPublic | BindingFlags.Instance);
            Application Create(string edition)
            {
                File.WriteAllText(file, $"<Resources><ProductTypeName>{edition}</ProductTypeName><IsPreRelease>true</IsPreRelease></Resources>");
                ResourcesConfig.Current.Init(file);
                return ((Func<Application>)factory.GetValue(Program.BuildAvaloniaApp()))();
            }
            foreach (var edition in new[] { "MelleTor", "NormeVik", "FenviVio", "CalroVia", "SolvoTra", "TorneRia", "LorriLin", "EvreRix",
                                            "GaldaTia", "JalviRen", "TorlaRio", "NorviLix", "DordaRix", "TalnoZo", "Jalsavan" })
            {
                var app = Assert.IsAssignableFrom<App>(Create(edition));
                Assert.Equal($"DrabeTia.B2BApp.{edition}.ApplicationSpecial", app.GetType().FullName);
                Assert.True(app.IsPreRelease);
            }
            Assert.Equal("App is null", Assert.Throws<NullReferenceException>(() => Create("melletor")).Message);
            MyAppBuilderDesktopExtensions.PlatfromFiled = null;
        }

        // A second copy of the running executable is found (here the dotnet host: a test host that
        // waits for its runner is started beside this one).
        [AvaloniaFact]
        public void SecondInstance_FoundWhileAnotherCopyRuns()
        {
            Program.BuildAvaloniaApp();
            var app = new DrabeTia.B2BApp.MelleTor.ApplicationSpecial();
            var check = typeof(App).GetMethod("CheckedIsRunning", BindingFlags.NonPublic | BindingFlags.Instance);
            using var copy = System.Diagnostics.Process.Start(Environment.ProcessPath,
                $"exec testhost.dll --port {TestSupport.FreePort()} --role client --parentprocessid {Environment.ProcessId}");
            try
            {
                Thread.Sleep(500);
                Assert.True((bool)check.Invoke(app, null));
            }
            finally
            {
                copy.Kill();
                MyAppBuilderDesktopExtensions.PlatfromFiled = null;
            }
        }
    }

    // The login window's view model against the TCP auth centre stand-in, whose passport points
    // at a stand-in quote server. The login is global (DataCenter.Current), so this runs in that collection.
    [Collection("DataCenter")]
    public class B2BLoginTests : IDisposable
    {
        static readonly QuoteServerV2 Quotes = new() { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
        static readonly AuthCenterTcpServer Auth = new(0);

        static B2BLoginTests()
        {
            Quotes.Start();
            Auth.Settings["ServerInfo"]["QuoteServerV2"][0]["Port"] = Quotes.Port.ToString();
            Auth.Settings["ServerInfo"]["QuoteServerV3"] = new Newtonsoft.Json.Linq.JArray();
            Auth.Start();
        }

        static readonly FieldInfo LifetimeField = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
            .Single(f => f.FieldType == typeof(IApplicationLifetime));

        // The login points the SDK's AuthCenter.AuthAsync at the TCP route; other tests use its default
        // and the headless app without a lifetime.
        public void Dispose()
        {
            AuthCenter.AuthAsync = AuthCenter.AuthB2CAsync;
            var lifetime = (ClassicDesktopStyleApplicationLifetime)LifetimeField.GetValue(Application.Current);
            TestSupport.CloseWindows();
            lifetime.Dispose();
            Application.Current.Styles.RemoveAll(Styles);
            Resources.ForEach(r => Application.Current.Resources.MergedDictionaries.Remove(r));
            Styles.Clear();
            Resources.Clear();
        }

        static List<Avalonia.Styling.IStyle> Styles = new();
        static List<IResourceProvider> Resources = new();

        static (LoginWindowBase, LoginWindowViewModel) Open(string edition = "MelleTor")
        {
            X11PlatformManager.Initialize();
            // cached passports (reused while valid) name the quote servers of earlier runs
            if (Directory.Exists(DrabeTia.Util.AppPath.CacheFolder))
                Directory.Delete(DrabeTia.Util.AppPath.CacheFolder, true);
            B2BProduct.InitializedProduct((B2BProduct)Activator.CreateInstance(Type.GetType($"DrabeTia.B2BApp.{edition}.ProductSpecial, DrabeTia.B2BApp"), true));
            // The styles and resources App.Initialize loads (the login and main windows look them up),
            // lent to the headless test app until Dispose.
            if (Styles.Count == 0)
            {
                var app = new DrabeTia.B2BApp.MelleTor.ApplicationSpecial();
                foreach (var name in new[] { "SetStyles", "SetResources" })
                    typeof(App).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, null);
                Styles.AddRange(app.Styles);
                Resources.AddRange(app.Resources.MergedDictionaries);
                app.Styles.Clear();
                app.Resources.MergedDictionaries.Clear();
                Application.Current.Styles.AddRange(Styles);
                Resources.ForEach(Application.Current.Resources.MergedDictionaries.Add);
            }
            ProductConfigB2B.Current.Init(Path.Combine(AppContext.BaseDirectory, "res", "Product.xml"));
            AuthCenterB2BManager.AuthCenterB2B.AuthCenterItemList = AuthCenterItem.Parse(new[] { new XElement("AuthCenter", $"tcp://127.0.0.1:{Auth.Port}") });
            var lifetime = Application.Current.ApplicationLifetime as ClassicDesktopStyleApplicationLifetime;
            if (lifetime == null)
            {
                // a desktop lifetime that tracks the open windows, as a started one does
                lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("SubscribeGlobalEvents", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lifetime, null);
            }
            // The headless test app has no lifetime; the login code reads its windows through the desktop one.
            LifetimeField.SetValue(Application.Current, lifetime);
            var window = (LoginWindowBase)Activator.CreateInstance(Type.GetType($"DrabeTia.B2BApp.{edition}.LoginWindow, DrabeTia.B2BApp"));
            lifetime.MainWindow = window;
            window.Show();
            return (window, (LoginWindowViewModel)window.DataContext);
        }

        static string Message(Window window)
        {
            Dispatcher.UIThread.RunJobs();
            var message = window.OwnedWindows.OfType<LoginMessageWindow>().Last();
            message.Close();
            return message.Get<TextBlock>("MessageTextBlock").Text;
        }

        // The window's platform part, counting the window moves it is asked for (the headless one moves nothing).
        public class MoveRecorder : DispatchProxy
        {
            public Avalonia.Platform.IWindowImpl Impl;
            public int Moves;
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Moves += method.Name == "BeginMoveDrag" ? 1 : 0;
                return method.Invoke(Impl, args);
            }
        }

        // A press on a closed drop-down moves no window (the drop-down opens on the release,
        // which a window manager moving the window takes); a press beside it moves the window.
        [AvaloniaFact]
        public void PressOnClosedDropDownMovesNoWindow()
        {
            var (window, _) = Open("JalviRen");
            var impl = typeof(TopLevel).GetField("<PlatformImpl>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
            var recorder = DispatchProxy.Create<Avalonia.Platform.IWindowImpl, MoveRecorder>();
            var moves = (MoveRecorder)(object)recorder;
            moves.Impl = window.PlatformImpl;
            impl.SetValue(window, recorder);
            void Press(Interactive on) => on.RaiseEvent(new Avalonia.Input.PointerPressedEventArgs(on, new Avalonia.Input.Pointer(0, Avalonia.Input.PointerType.Mouse, true), window, default, 0,
                new Avalonia.Input.PointerPointProperties(Avalonia.Input.RawInputModifiers.LeftMouseButton, Avalonia.Input.PointerUpdateKind.LeftButtonPressed), Avalonia.Input.KeyModifiers.None));
            Press(window.Get<ComboBox>("VertifyCombox"));
            Assert.Equal(0, moves.Moves);
            Press(window);
            Assert.Equal(1, moves.Moves);
            impl.SetValue(window, moves.Impl);
        }

        [AvaloniaFact]
        public async Task EmptyFieldWrongCaptchaAndWrongPasswordAreRefused()
        {
            var (window, vm) = Open();
            await vm.LoginHQAndWeituo();
            Assert.Equal("请输入用户名和密码", Message(window));

            window.Get<UsernameTextBox>("username").Text = "10001";
            window.Get<PasswordTextBox>("password").Text = "111111";
            window.Get<VerifyControl>("vertify").InputTextBox.Text = "0000";
            await vm.LoginHQAndWeituo();
            Assert.Equal("请正确输入验证码！", Message(window));

            window.Get<PasswordTextBox>("password").Text = "999999";
            window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
            await vm.LoginHQAndWeituo();
            Assert.Equal("错误代码: -2, 错误信息: 账号或密码错误", Message(window));
            Assert.Equal(0, vm.ProgressValue);
            Assert.NotEmpty(window.GetVisualDescendants().OfType<LoginProgressBar>().Single().GetVisualChildren());
        }

        // With the quote server down the login stops at its message and starts no trade program;
        // a later attempt, the server up again, logs in.
        [AvaloniaFact]
        public async Task QuoteServerDownStopsLoginAndLaterAttemptLogsIn()
        {
            var tradeLog = Path.Combine(AppContext.BaseDirectory, "transaction", "blazer_front_flutter.log");
            File.Delete(tradeLog);
            var server = Auth.Settings["ServerInfo"]["QuoteServerV2"][0];
            server["Port"] = TestSupport.FreePort().ToString();
            var (window, vm) = Open();
            window.Get<UsernameTextBox>("username").Text = "10001";
            window.Get<PasswordTextBox>("password").Text = "111111";
            window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
            try { await vm.LoginHQAndWeituo(); }
            finally { server["Port"] = Quotes.Port.ToString(); }
            Assert.Equal("服务连接失败", Message(window));
            Assert.Equal(0, vm.ProgressValue);
            await Task.Delay(500);
            Assert.False(File.Exists(tradeLog));

            Directory.Delete(DrabeTia.Util.AppPath.CacheFolder, true); // the passport naming the closed port
            window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
            await vm.LoginHQAndWeituo();
            Assert.True(DataCenter.Current.IsOnline);
            Assert.Equal(100, vm.ProgressValue);
        }

        [AvaloniaFact]
        public async Task GuestQuotesAndTradeAndTradeOnlyLogins()
        {
            var tradeLog = Path.Combine(AppContext.BaseDirectory, "transaction", "blazer_front_flutter.log");
            File.Delete(tradeLog);
            var (window, vm) = Open();
            await await vm.LoginGuestCommand.Execute();
            Assert.True(DataCenter.Current.UserToken.IsGuest);
            Assert.True(DataCenter.Current.IsOnline);
            Assert.Equal(100, vm.ProgressValue);
            Assert.IsType<DrabeTia.Page.Views.MainWindow>(((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow);
            Assert.False(window.IsVisible);
            Assert.False(File.Exists(tradeLog));

            // Quotes and trade: the passport is cached for the account, the trade program gets the login.
            (window, vm) = Open();
            window.Get<UsernameTextBox>("username").Text = "10001";
            window.Get<PasswordTextBox>("password").Text = "111111";
            window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
            await vm.LoginHQAndWeituo();
            Assert.Equal("10001", DataCenter.Current.UserToken.Info.Account);
            Assert.Equal(Quotes.Port, Assert.Single(DataCenter.Current.ServerGroupsV2).Port);
            Assert.True(DataCenter.Current.IsOnline);
            Assert.True(File.Exists(Path.Combine(B2BProduct.Current.PassportCachePath, "10001", "tcppassport.Putong.bin")));
            await Task.Delay(500);
            Assert.Contains("MsgCode=", File.ReadAllText(tradeLog));
            Assert.Contains("UserName=10001", File.ReadAllText(tradeLog));

            // Trade only: no quotes, the login window closes and the trade program starts.
            (window, vm) = Open();
            File.Delete(tradeLog);
            window.Get<UsernameTextBox>("username").Text = "10002";
            window.Get<PasswordTextBox>("password").Text = "222222";
            window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
            await await vm.LoginOnlyWeituoCommand.Execute();
            Assert.Equal("10001", DataCenter.Current.UserToken.Info.Account);
            Assert.False(window.IsVisible);
            await Task.Delay(500);
            Assert.StartsWith("FFFFFFFF ", File.ReadAllText(tradeLog).Split("args=[")[1]);
        }

        // A ticked Level2 box checks the Level-2 account in its window; the login then takes that
        // account's passport from the HTTP auth centre. Remembered, the Level-2 password is kept in
        // the history file other than in Base64, and the next login window fills it in.
        [AvaloniaFact]
        public async Task Level2LoginTakesPassportOfCheckedLevel2Account()
        {
            var host = AuthCenter.AuthCenterHost;
            var historyPath = Privotec.Sdk.UserDataService.UserHistoryPath;
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2b-users-{Guid.NewGuid():N}.dat");
            int port = TestSupport.FreePort();
            new StandIn.Servers.AuthCenter.AuthCenterServer(port).Start();
            AuthCenter.AuthCenterHost = $"http://127.0.0.1:{port}";
            try
            {
                Open().Item1.Close();
                // a remembered Level2 account ticks the box while the window is built; its check shows with the window
                var window = new DrabeTia.B2BApp.MelleTor.LoginWindow();
                var vm = (LoginWindowViewModel)window.DataContext;
                vm.GSHQBoxChecked = true;
                Dispatcher.UIThread.RunJobs();
                window.Show();
                var level2 = window.OwnedWindows.OfType<LoginLevel2Window>().Single();
                level2.Get<UsernameTextBox>("UserName").Text = "level2";
                level2.Get<PasswordTextBox>("Password").Text = "level2pwd";
                level2.Get<Button>("SaveButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                // the login window takes the account once the dialog's close has ended its ShowDialog
                for (int i = 0; i < 100 && (level2.IsVisible || vm.Level2AccountText != "level2"); i++)
                    await Task.Delay(50);
                Assert.Equal("level2", vm.Level2AccountText);

                window.Get<UsernameTextBox>("username").Text = "10002";
                window.Get<PasswordTextBox>("password").Text = "222222";
                window.Get<VerifyControl>("vertify").InputTextBox.Text = vm.TargetVerifyTextValue;
                vm.RememberBoxChecked = true;
                await vm.LoginHQAndWeituo();
                Assert.True(((AuthPassportB2B)DataCenter.Current.UserToken.AuthPassport).B2CPassport.IsLevel2);
                var history = System.Text.Encoding.UTF8.GetString(Privotec.Core.Protocols.PrivotecHelper.SelfStockBase64Decode(File.ReadAllText(Privotec.Sdk.UserDataService.UserHistoryPath)));
                Assert.Contains("Level2Username=\"level2\"", history);
                Assert.DoesNotContain(Privotec.Core.Protocols.Utility.EncryByBase64("level2pwd"), history);
                Assert.Equal("level2pwd", Open().Item2.Level2PasswordText);
            }
            finally
            {
                AuthCenter.AuthCenterHost = host;
                Privotec.Sdk.UserDataService.UserHistoryPath = historyPath; // later windows restore no Level2 account
            }
        }

        // CalroVia's watch list starts from its default list and its announcement opens over
        // the main window after login; quitting asks through QuitWindow, and cancelling keeps the main window.
        [AvaloniaFact]
        public async Task CalroViaAnnouncementAfterLogin_QuitAsksFirst()
        {
            var (_, vm) = Open("CalroVia");
            var watchList = new FileInfo(Path.Combine(DrabeTia.Util.AppPath.UserFolder, "guest", "SelfStock", "watchlist.xml"));
            if (watchList.Exists)
                watchList.Delete(); // a first login
            await await vm.LoginGuestCommand.Execute();
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(new DrabeTia.B2BApp.CalroVia.ProductSpecial().DefaultSelfStock.Select(s => s.ToString()), DrabeTia.Page.Controller.MainController.Instance.SelfStock.CurrentSecuities.Select(s => s.ToString()));
            var main = ((IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime).MainWindow;
            // the main window's watch-list grid shows each of them, its own share (USZA000686) by name too
            var grid = ((DrabeTia.Page.ViewModels.FavouritePageViewModel)main.FindControl<DrabeTia.Page.Pages.FavouritesPage>("FavouritesPage").DataContext).FavouriteSecurityGridViewModel;
            await TestSupport.Until(() => grid.VirtualTable.Any(r => r?.Identity?.ToString() == "USZA000686" && r.SecurityDataGridColumns.Any(c => c.FieldInfo?.FieldID == Privotec.Core.QuoteFields.security_name.FieldID && c.FieldValue is string v && v != "--")), 20);
            var announcement = main.OwnedWindows.OfType<DrabeTia.UI.Avalonia.PrivotecWindow>().Single();
            Assert.Equal("http://notice.example:4567/tzgg/welcome.html", announcement.GetVisualDescendants().OfType<CefNet.Avalonia.PrivotecCef.HxCefBrowser>().Single().Url);

            DrabeTia.Page.Controller.MainController.Instance.MainViewModel.CloseCommand.Execute().Subscribe();
            Dispatcher.UIThread.RunJobs();
            var quit = main.OwnedWindows.OfType<QuitWindow>().Single();
            quit.GetVisualDescendants().OfType<Button>().Single(b => "取消".Equals(b.Content)).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
            Assert.False(quit.IsVisible);
            Assert.True(main.IsVisible);
        }
    }
}
