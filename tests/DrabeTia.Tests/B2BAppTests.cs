using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Interactivity;
using Avalonia.Headless.XUnit;
using DrabeTia.B2BApp.B2BBase;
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
    }
}
