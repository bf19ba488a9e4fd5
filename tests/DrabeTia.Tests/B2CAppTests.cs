using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml.Styling;
using DrabeTia.B2CApp.ViewModels;
using DrabeTia.B2CApp.Views;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The B2C terminal's login view model against the stand-in auth centre and quote server
    // (started in-process by MvvmAppTests.Servers); a login opens DrabeTia.Page's main window through
    // MainController the way the program does.
    [Collection("DataCenter")]
    public class B2CAppTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public B2CAppTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();


        // The program runs in a classic desktop lifetime, whose window list the login reads; the
        // headless test application has none and refuses one once set up, so it is put in place.
        internal static IClassicDesktopStyleApplicationLifetime Lifetime()
        {
            var field = typeof(Application).GetField("_applicationLifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field.GetValue(Application.Current) is null)
            {
                var lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                // as the program's start does, so the lifetime's window list follows the windows opened
                typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("SubscribeGlobalEvents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(lifetime, null);
                field.SetValue(Application.Current, lifetime);
            }
            return (IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime;
        }

        // The resources and colour styles the program's App.axaml gives its windows, once.
        internal static void AppResources()
        {
            if (Application.Current.TryGetResource("Locator", null, out _)) return;
            const string ui = "avares://DrabeTia.UI.Avalonia/";
            foreach (var path in new[] { ui + "Theme/ColorSchemes/NewColorsDark.xaml", ui + "Theme/Svgs/DrawingGroup.xaml", ui + "Theme/Svgs/DrawingImage.xaml",
                ui + "Theme/Svgs/GeometryGroup.xaml", ui + "PrivotecConvers/PrivotecConversRes.axaml", ui + "Theme/Fonts.xaml", "avares://DrabeTia.Page/Resource.xaml" })
                Application.Current.Resources.MergedDictionaries.Add(new ResourceInclude((Uri)null) { Source = new Uri(path) });
            foreach (var path in new[] { "Theme/ColorSchemes/Default.xaml", "Theme/ColorSchemes/ColorsDark.xaml" })
                Application.Current.Styles.Add(new StyleInclude(new Uri(ui)) { Source = new Uri(ui + path) });
        }

        [AvaloniaFact]
        public async Task PasswordLogin_RefusedWithTheAuthCentresError_ThenOpensTheMainWindow_AndTheAccountIsRemembered()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var login = new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "wrong" };
            login.LoginCommand.Execute().Subscribe();
            await Until(() => login.LoginMessage is { Length: > 0 } and not "正在登录");
            Assert.Equal("账号或密码错误", login.LoginMessage);
            Assert.False(lifetime.MainWindow is DrabeTia.Page.Views.MainWindow);

            login.Password = "demo1234";
            login.IsRememberPassword = true;
            // a QR window still open is closed by the login, which then goes on
            login.QrCodeCommand.Execute().Subscribe();
            login.LoginCommand.Execute().Subscribe();
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true });
            Assert.Equal("demo", DataCenter.Current.UserToken.Info.Account);
            Assert.True(MainController.Instance.IsOpened);

            var again = new LoginViewModel();
            Assert.Equal(("demo", "demo1234", true), (again.Account, again.Password, again.IsRememberPassword));
        }

        [AvaloniaFact]
        public async Task AutoLogin_TickedAtALogin_IsRestoredAtTheNextStart_AndLogsInAtOnce()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var before = lifetime.MainWindow;
            new LoginViewModel { IsLoginForPassword = true, Account = "demo", Password = "demo1234", IsAutoLogin = true }.LoginCommand.Execute().Subscribe();
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true } main && main != before);
            // the program is closed and started again
            TestSupport.CloseWindows();
            lifetime = Lifetime();
            Assert.True(new LoginViewModel().IsAutoLogin);
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true });
        }

        [AvaloniaFact]
        public async Task SmsLogin_SliderSendsTheCode_CountdownHoldsTheButton_ARefusedCodeShowsTheError_ThenOpensTheMainWindow()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var before = lifetime.MainWindow;
            var window = new LoginWindow();
            window.Show();
            var login = (LoginViewModel)window.DataContext;
            login.IsLoginForPassword = false;
            login.PhoneNumber = "13800000001";
            login.FetchSMSCodeCommand.Execute().Subscribe();

            // The slider: its piece is dragged onto the hole of the background the auth centre drew.
            VerificationSlider slider = null;
            await Until(() => (slider = lifetime.Windows.OfType<VerificationSlider>().FirstOrDefault())?.FindControl<Image>("imgBack").Source != null);
            var back = (Bitmap)slider.FindControl<Image>("imgBack").Source;
            var pixels = new byte[back.PixelSize.Width * back.PixelSize.Height * 4];
            var pinned = System.Runtime.InteropServices.GCHandle.Alloc(pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
            back.CopyPixels(new PixelRect(back.PixelSize), pinned.AddrOfPinnedObject(), pixels.Length, back.PixelSize.Width * 4);
            pinned.Free();
            int row = (int)slider.RelativeY + 25, hole = Enumerable.Range(0, back.PixelSize.Width).First(x => pixels.Skip((row * back.PixelSize.Width + x) * 4).Take(3).All(b => b == 255));
            var handle = slider.FindControl<Image>("imgSlider");
            var start = handle.TranslatePoint(new Point(5, 5), slider).Value;
            slider.MouseDown(start, MouseButton.Left);
            slider.MouseMove(start + new Point(1, 0));
            slider.MouseMove(start + new Point(hole - slider.RelativeX, 0));
            slider.MouseUp(start + new Point(hole - slider.RelativeX, 0), MouseButton.Left);
            await Until(() => servers.Auth.SentSms.ContainsKey("13800000001") && !slider.IsVisible);
            Assert.Equal(("60s", false), (login.VerificationButtonContent, login.VerificationButtonIsEnabled));
            login.FetchSMSCodeCommand.Execute().Subscribe();
            Assert.DoesNotContain(lifetime.Windows, w => w is VerificationSlider);

            var code = servers.Auth.SentSms["13800000001"];
            login.Verification = code == "000000" ? "000001" : "000000";
            login.LoginCommand.Execute().Subscribe();
            await Until(() => login.LoginMessage is { Length: > 0 } and not "正在登录");
            Assert.Equal("-1:验证码错误或已过期", login.LoginMessage);

            login.Verification = code;
            login.LoginCommand.Execute().Subscribe();
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true } main && main != before);
            Assert.Equal("demo", DataCenter.Current.UserToken.Info.Account);
            Assert.False(window.IsVisible);
        }

        [AvaloniaFact]
        public async Task GuestLogin_RegistersAGuest_AndOpensTheMainWindow()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var before = lifetime.MainWindow;
            new LoginViewModel().GuestCommand.Execute(null).Subscribe();
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true } main && main != before);
            Assert.True(DataCenter.Current.UserToken.IsGuest);
            Assert.StartsWith("guest", DataCenter.Current.UserToken.Info.Account);
        }

        [AvaloniaFact]
        public async Task QrLogin_ThePagesLoginCall_ClosesItsWindow_AndOpensTheMainWindow()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var before = lifetime.MainWindow;
            new LoginViewModel().QrCodeCommand.Execute().Subscribe();
            var page = lifetime.Windows.Select(w => w.Content).OfType<CefNet.Avalonia.PrivotecCef.HxCefBrowser>().Single(b => b.Url.EndsWith("/scan"));
            Assert.Equal(true, await page.RunPageScript("""Quote.smsorqrcodeLogin({"account":"demo","passwd":"demo1234","expiretime":""})"""));
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true } main && main != before);
            Assert.False(page.ParentWindow?.IsVisible ?? false);
            Assert.Equal("demo", Privotec.Sdk.UserDataService.UserRecordHistory.GetActiveUser().InputedUserName);
        }

        // After a missed drop the slider shows a new puzzle, which a click without a move leaves
        // unchecked; a drop between two pixels passes also where the user's digits use a decimal comma.
        [AvaloniaFact]
        public async Task SmsSlider_AClickAfterAMissChecksNothing_AndADropPassesWithADecimalComma()
        {
            var lifetime = Lifetime();
            AppResources();
            Privotec.Sdk.UserDataService.UserHistoryPath = Path.Combine(Path.GetTempPath(), $"b2c-users-{Guid.NewGuid():N}.dat");
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            try
            {
                var window = new LoginWindow();
                window.Show();
                var login = (LoginViewModel)window.DataContext;
                login.IsLoginForPassword = false;
                login.PhoneNumber = "13800000001";
                login.FetchSMSCodeCommand.Execute().Subscribe();

                VerificationSlider slider = null;
                await Until(() => (slider = lifetime.Windows.OfType<VerificationSlider>().FirstOrDefault())?.FindControl<Image>("imgBack").Source != null);
                var image = slider.FindControl<Image>("imgBack");
                var start = slider.FindControl<Image>("imgSlider").TranslatePoint(new Point(5, 5), slider).Value;
                void Drop(double by)
                {
                    slider.MouseDown(start, MouseButton.Left);
                    slider.MouseMove(start + new Point(1, 0));
                    slider.MouseMove(start + new Point(by, 0));
                    slider.MouseUp(start + new Point(by, 0), MouseButton.Left);
                }
                var missed = image.Source;
                Drop(5);
                await Until(() => image.Source != missed);
                var shown = image.Source;
                slider.MouseDown(start, MouseButton.Left);
                slider.MouseUp(start, MouseButton.Left);
                await Task.Delay(1000);
                Assert.Same(shown, image.Source);

                var back = (Bitmap)shown;
                var pixels = new byte[back.PixelSize.Width * back.PixelSize.Height * 4];
                var pinned = System.Runtime.InteropServices.GCHandle.Alloc(pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
                back.CopyPixels(new PixelRect(back.PixelSize), pinned.AddrOfPinnedObject(), pixels.Length, back.PixelSize.Width * 4);
                pinned.Free();
                int row = (int)slider.RelativeY + 25, hole = Enumerable.Range(0, back.PixelSize.Width).First(x => pixels.Skip((row * back.PixelSize.Width + x) * 4).Take(3).All(b => b == 255));
                Drop(hole - slider.RelativeX + 0.5);
                await Until(() => !slider.IsVisible);
                Assert.Equal("60s", login.VerificationButtonContent);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
