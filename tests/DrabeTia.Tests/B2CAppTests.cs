using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using DrabeTia.B2CApp.ViewModels;
using DrabeTia.Page.Controller;
using Privotec.Core;
using Xunit;

namespace DrabeTia.Tests
{
    // J30: the B2C terminal's login view model against the stand-in auth centre and quote server
    // (started in-process by MvvmAppTests.Servers); a login opens 011's main window through
    // MainController the way the program does.
    [Collection("DataCenter")]
    public class B2CAppTests : IClassFixture<MvvmAppTests.Servers>
    {
        static async Task Until(Func<bool> done, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(50))
                Assert.True(DateTime.Now < end, "timed out");
        }

        // The program runs in a classic desktop lifetime, whose window list the login reads; the
        // headless test application has none and refuses one once set up, so it is put in place.
        internal static IClassicDesktopStyleApplicationLifetime Lifetime()
        {
            var field = typeof(Application).GetField("_applicationLifetime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field.GetValue(Application.Current) is null)
                field.SetValue(Application.Current, new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown });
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
            login.LoginCommand.Execute().Subscribe();
            await Until(() => lifetime.MainWindow is DrabeTia.Page.Views.MainWindow { IsVisible: true });
            Assert.Equal("demo", DataCenter.Current.UserToken.Info.Account);
            Assert.True(MainController.Instance.IsOpened);

            var again = new LoginViewModel();
            Assert.Equal(("demo", "demo1234", true), (again.Account, again.Password, again.IsRememberPassword));
        }
    }
}
