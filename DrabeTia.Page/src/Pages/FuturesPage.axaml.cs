/*
 * Code-behind for the futures tab page, whose tabs are declared in markup and bound to the view
 * model. Only sub-tab switching is handled here, by passing a string key to the view model, while
 * the market and refresh hooks do nothing.
 */
using Avalonia.Controls;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using Privotec.Core.Common;
using DrabeTia.Glue;
using ReactiveUI;
using Avalonia.Interactivity;
using Avalonia;


namespace DrabeTia.Page.Pages
{
    public partial class FuturesPage : PrivotecControl
    {

        public FuturesPage()
        {
            this.InitializeComponent();
        }
        
        public override void MarketChanged(string market)
        {
           
        }
        public override void StartRefreshData()
        {
        }
        public override void StopRefreshData()
        {
        }
        /// <summary>
        /// The request is ignored unless the parameter is a string and the DataContext is a
        /// FuturesPageViewModel.
        /// </summary>
        public override void SwithSubTab(object param)
        {
            if (param is string key)
            {
                if ((this.DataContext as FuturesPageViewModel) is FuturesPageViewModel vm)
                {
                    vm.SwitchSencondFuturesPage(key);
                }
            }
        }
    }
}
