/*
 * Defines this brand's login window. Its one account field is a FundAccount captioned as the fund
 * account, not a client number, and its verify field is a LocalAuthCode; the layout is loaded from
 * XAML.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.DordaRix
{
    public class LoginWindow : LoginWindowBase, ILoginWindowView
    {
        /// <summary>
        /// Expression-bodied, so every read returns a fresh list.
        /// </summary>
        protected override List<AccountItem> AccountItems => new List<AccountItem> { new AccountItem(AccountType.FundAccount, "资金账号") };
        protected override List<VerifyItem> VerifyItems => new List<VerifyItem> { new VerifyItem(VerifyType.LocalAuthCode, "验证码") };

        protected override void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
