using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Interactivity;
using Avalonia.Headless.XUnit;
using System.Xml.Linq;
using DrabeTia.B2BApp;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BCore.Linux;
using Privotec.Core.Auth.V1;
using StandIn.Servers.AuthCenterTcp;
using Xunit;

namespace DrabeTia.Tests
{
    // 004's login window parts (J2). The login check compares the typed code with the drawn one,
    // both handed to the login view model through VerifyControl's bindings.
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
        public void UsernameTextBox_HistoryMenuPutsPickedNameInBox()
        {
            // The application resources App.SetResources merges (the text-box context menu the style names).
            Application.Current.Resources.MergedDictionaries.Add(new ResourceInclude((Uri)null)
            {
                Source = new Uri("avares://DrabeTia.B2BApp/B2BBase/Converter/PrivotecB2BConversRes.axaml")
            });
            var box = new UsernameTextBox { UserNames = new List<string> { "10001", "10002" } };
            var window = new Window { Content = box };
            window.Show();

            var menu = (ContextMenu)typeof(UsernameTextBox).GetField("_usernamesDropMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Assert.Equal(2, menu.ItemCount);
            menu.Items.OfType<MenuItem>().Last().RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Equal("10002", box.Text);
        }

        // J3: the Level-2 check window refuses empty fields with its message and gives no result.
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

        // J3: the shipped res/Product.xml points the TCP login at the auth centre stand-in on this machine.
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
        }

        // J3: the TCP auth centre's passport is parsed (quote servers, trade login code) and cached for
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
}
