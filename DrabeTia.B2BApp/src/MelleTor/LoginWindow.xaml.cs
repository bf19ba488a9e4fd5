/*
 * MelleTor login window, loaded from its XAML. It offers client ID as the only account kind and
 * LocalAuthCode as the only verification method.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Markup.Xaml;

using DrabeTia.B2BApp.B2BBase;


namespace DrabeTia.B2BApp.MelleTor
{
    public class LoginWindow: LoginWindowBase, ILoginWindowView
    {


        /// <summary>
        /// Loads the XAML matching this class into the instance; the base class decides when this
        /// is called.
        /// </summary>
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
                return new List<VerifyItem>() { new VerifyItem(VerifyType.LocalAuthCode,"验证码")};
            }
        }

    }
  
}
