/*
 * Login window for TalnoZo. Its layout loads from the matching XAML, and it offers the base class
 * one account kind (client ID) and one verification method (LocalAuthCode).
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Markup.Xaml;

using DrabeTia.B2BApp.B2BBase;



namespace DrabeTia.B2BApp.TalnoZo
{
    
    
    
    public class LoginWindow: LoginWindowBase, ILoginWindowView
    {


    protected override void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
    
    public LoginWindow()
    {
    }
    /// <summary>
    /// Each access builds a new list, so no list instance is shared between callers.
    /// </summary>
    protected override List<AccountItem> AccountItems { 
        get{ return new List<AccountItem> { new AccountItem(AccountType.ClientID,"客户号"),}; } 
    }
    
    protected override List<VerifyItem> VerifyItems
    {
        get
        {
            return new List<VerifyItem>() { new VerifyItem(VerifyType.LocalAuthCode,"验证码")};
        }
    }
    
    }
}
