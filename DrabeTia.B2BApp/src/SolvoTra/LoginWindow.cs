/*
 * Login window for this build. It loads its layout from XAML and limits the form to one account
 * type (ClientID) and one verification type (LocalAuthCode), and each getter builds a fresh list
 * on every access.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;
using System.Collections.Generic;

namespace DrabeTia.B2BApp.SolvoTra
{
    public class LoginWindow : LoginWindowBase, ILoginWindowView
    {
        protected override void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override List<AccountItem> AccountItems => new List<AccountItem>()
        {
            new AccountItem(AccountType.ClientID,"客户号"),
        };

        protected override List<VerifyItem> VerifyItems => new List<VerifyItem>()
        {
            new VerifyItem(VerifyType.LocalAuthCode,"验证码"),
        };
    }
}
