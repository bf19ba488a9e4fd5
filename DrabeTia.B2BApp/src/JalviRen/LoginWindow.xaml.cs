/*
 * JalviRen login window, loaded from its XAML. It lists client ID as the only account kind and two
 * verification methods, SSLEncryption first and LocalAuthCode second.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Markup.Xaml;
using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.JalviRen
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
        protected override List<AccountItem> AccountItems { 
            get{ return new List<AccountItem> { new AccountItem(AccountType.ClientID,"客户号"),}; } 
        }

       protected override List<VerifyItem> VerifyItems
       {
           get
           {
               // A fresh list on each access; SSLEncryption comes first, the only edition here
               // with more than one method.
               return new List<VerifyItem>() { new VerifyItem(VerifyType.SSLEncryption,"SSL加密"), new VerifyItem(VerifyType.LocalAuthCode,"验证码")};
           }
       }
     
    }
   
}
