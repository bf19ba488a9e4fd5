/*
 * NormeVik login window. It offers client ID as the only account kind and LocalAuthCode as the
 * only verification method, and its layout loads from the matching XAML.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Markup.Xaml;

using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.NormeVik
{   
  
    
    
   
    
    public class LoginWindow: LoginWindowBase, ILoginWindowView
    {
   

    
    
    public LoginWindow()
    {
    }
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
   /// <summary>
   /// Loads the XAML bound to this class; the base class calls it when it needs the layout.
   /// </summary>
   protected override void InitializeComponent()
   {
       AvaloniaXamlLoader.Load(this);
   } 
    }
}
