/*
 * Builds the main window's view model for the business-client build. The constructor sets the
 * title, installs the B2B quote view model, and copies the per-product feature switches into the
 * shared FunctionSwitchHelper singleton before selecting the first tab. OpenTrading sends the user
 * to one of two trading services, chosen by the Enable_BlazerTrade switch. Close shows a modal
 * quit dialog whose body depends on the product id, and shuts down through the base class only
 * when the dialog returns true.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.B2BApp.B2BCore.Config;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using DrabeTia.Util.Helpers;
using System;
using System.IO;
using Avalonia.Layout;

namespace DrabeTia.B2BApp.B2BBase
{
    class MainViewModelB2B : MainViewModel
    {
        /// <summary>
        /// The null-coalescing fallback applies only when the configured version is null; any other
        /// configured value overrides the base version.
        /// </summary>
        public override string AppVersion => ResourcesConfig.Current.Version ?? base.AppVersion;

        public MainViewModelB2B() : base()
        {
            MainWindowTitle = ApplicationHelpers.ApplicationName;
            _quoteViewModel = new QuoteViewModelB2B();
            // The switches are written into a process-wide singleton, so every view that reads
            // FunctionSwitchHelper sees these values, not only this view model.
            B2BSpecialSwitch();
            SelectedTabIndex = 0;
        }
        protected override void OpenTrading()
        {
            // When the switch is off, the regular-trade call handles the request and the method
            // returns early; otherwise BlazerService opens trading.
            if (B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_BlazerTrade] == false)
            {
                FlutterTradeService.Current.CallOpenRegularTrade();
                return;
            }

            ZenveFen.NET.SDK.BlazerService.Instance.OpenTrade();
        }

        private void B2BSpecialSwitch()
        {
            var functionSwitch = Singleton<FunctionSwitchHelper>.GetInstance();
            functionSwitch.TradingButtonIsVisible = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_Trading_Button];
            functionSwitch.UsaPageIsVisible = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_UsaPage];
            functionSwitch.FeedBackIsVisible = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_FeedBack_Button];
            functionSwitch.HelpCenterVisible = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_HelpCetner];
            functionSwitch.StockPickingPageIsVisible = B2BProduct.Current.SwitchConfigMap[B2BCore.Functions.Enable_StockPickingPage];
            // These four flags are forced off for every product, whatever the product's switch map
            // says.
            functionSwitch.IsNeedGuestInvitation = false;
            functionSwitch.IsNeedNewUserRecommend = false;
            functionSwitch.IsDisplay9ZhuanTip = false;
            functionSwitch.IsDisplayChips = false;
        }

        protected override async void Close()
        {
            // The main window is taken from the desktop lifetime so that the quit dialog can be
            // shown modally over it.
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            var quitWindow = new QuitWindow();
            // 客户定制化退出框
            if (B2BProduct.Current.ProductId == "PrivotecB2BTorneRia")
            {
                // The fixed size applies only to the product whose id matches; it fits a one-line
                // text message, while other products keep the dialog's own size and show an image.
                quitWindow.Width = 400;
                quitWindow.Height = 180;
                var _body = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                _body.Text = B2BProduct.Current.QuitMessage;
                quitWindow.SetBody(_body);
            }
            // 默认产品退出框
            else
            {
                var _body = new Image
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                };
                // The image path is built from the application base directory, so it is found next
                // to the executable regardless of the current working directory.
                _body.Source = new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Properties", "quit_window.png"));
                quitWindow.SetBody(_body);
            }

            // Awaiting keeps the UI responsive while the modal dialog is open; only a true result
            // reaches base.Close, so any other outcome leaves the application running.
            var quitResult = await quitWindow.ShowDialog<bool>(lifetime.MainWindow);
            if (quitResult)
            {
                base.Close();
            }
        }
    }
}
