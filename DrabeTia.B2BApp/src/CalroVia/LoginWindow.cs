/*
 * Defines this brand's login window with a client-number account field and a verification-code
 * field, and loads its layout from XAML.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;

namespace DrabeTia.B2BApp.CalroVia
{
    public class LoginWindow : LoginWindowBase, ILoginWindowView
    {
        protected override List<AccountItem> AccountItems => new List<AccountItem> { new AccountItem(AccountType.ClientID, "客户号") };
        protected override List<VerifyItem> VerifyItems => new List<VerifyItem> { new VerifyItem(VerifyType.LocalAuthCode, "验证码") };

        protected override void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Swaps in the brand's own view model, built from the same two lists, so a finished login
        /// also opens the announcement window.
        /// </summary>
        protected override void SetDataContext()
        {
            DataContext = new Product.CalroVia.CalroViaLoginWindowViewModel(AccountItems, VerifyItems);
        }
    }
}
