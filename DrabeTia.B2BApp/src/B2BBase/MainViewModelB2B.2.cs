/*
 * Sets up the business main window: the product name becomes the title, the business quote page
 * replaces the default, and product switches set which buttons and pages are visible.
 */
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page.ViewModels;
using Avalonia;
using ReactiveUI;
using Avalonia.Threading;
namespace DrabeTia.B2BApp.B2BBase
{
    class MainViewModelB2B : Page.ViewModels.MainViewModel
    {
        public MainViewModelB2B() : base()
        {
            this.MainWindowTitle = B2BProduct.Current.ProductName;
            QuoteViewModel = new QuoteViewModelB2B();

            B2BSpecialSwitch();
        }

        /// <summary>
        /// Looks up the registered trading command each time trading is opened and opens regular
        /// order entry through it.
        /// </summary>
        protected override void OpenTrading()
        {
            var svr = Avalonia.AvaloniaLocator.Current.GetService<ITradeB2BCommand>();
            svr.CallOpenRegularXiaDan();
        }


        private void B2BSpecialSwitch()
        {
            TradingButtonIsVisible = B2BProduct.Current.SwitchConfigMap[Functions.Enable_Trading_Button];
            UsaPageIsVisible = B2BProduct.Current.SwitchConfigMap[Functions.Enable_UsaPage];
            FeedBackIsVisible = B2BProduct.Current.SwitchConfigMap[Functions.Enable_FeedBack_Button];
        }
    }
}
