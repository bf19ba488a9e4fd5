/*
 * TorneRia login window, loaded from its XAML. It offers fund account as the only account kind and
 * LocalAuthCode as the only verification method.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Markup.Xaml;

using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.TorneRia
{
   
 
    
    
    
    public class LoginWindow: LoginWindowBase, ILoginWindowView
    {

    
    
    
    /// <summary>
    /// Builds a new list on every access, so no list instance is ever shared with the base class.
    /// </summary>
    protected override List<AccountItem> AccountItems { 
        get{ return new List<AccountItem> { new AccountItem(AccountType.FundAccount,"资金账号"),}; } 
    }

    protected override List<VerifyItem> VerifyItems
    {
        get
        {
            return new List<VerifyItem>() { new VerifyItem(VerifyType.LocalAuthCode,"验证码")};
        }
    }
    public LoginWindow()
    {
    }

    protected override void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
   
 
    }
}
