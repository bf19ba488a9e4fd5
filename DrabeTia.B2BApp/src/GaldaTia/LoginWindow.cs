/*
 * Defines this brand's login window. It has one ClientID account field captioned as the client
 * number and one LocalAuthCode verify field captioned as the verification code, and Avalonia's
 * loader builds its layout from XAML.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.GaldaTia
{
    public class LoginWindow : LoginWindowBase, ILoginWindowView
    {
        /// <summary>
        /// Expression-bodied, so every read returns a fresh list.
        /// </summary>
        protected override List<AccountItem> AccountItems => new List<AccountItem> { new AccountItem(AccountType.ClientID, "客户号") };
        protected override List<VerifyItem> VerifyItems => new List<VerifyItem> { new VerifyItem(VerifyType.LocalAuthCode, "验证码") };

        protected override void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
