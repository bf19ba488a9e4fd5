/*
 * Extends the shared login view model so that, once a login finishes, a resizable window opens
 * over the main window. That window hosts an embedded browser showing a fixed announcement page
 * and takes this product's display name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

using CefNet.Avalonia.PrivotecCef;

using DrabeTia.B2BApp.B2BBase;
using DrabeTia.Page;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;

namespace DrabeTia.B2BApp.Product.CalroVia
{
    internal class CalroViaLoginWindowViewModel : LoginWindowViewModel
    {
        private readonly string _emergencyAnnouncement = "http://notice.example:4567/tzgg/welcome.html";

        public CalroViaLoginWindowViewModel(IEnumerable<AccountItem> accountItems, IEnumerable<VerifyItem> verifyItems) : base(accountItems, verifyItems) { }

        protected override async Task LoginComplated()
        {
            // The base completion is awaited to its end first, so the announcement always follows
            // the base login handling.
            await base.LoginComplated();
            // Window creation is moved onto the Avalonia UI thread. Awaiting it means this task
            // finishes only after the window has been shown.
            await Dispatcher.UIThread.InvokeAsync(() => OpenAnnouncement(), DispatcherPriority.Normal);
        }

        private void OpenAnnouncement()
        {
            var announcementBrowser = new HxCefBrowser();
            announcementBrowser.SetIsInOpenWindow();
            announcementBrowser.Url = _emergencyAnnouncement;
            var appsWindow = new PrivotecWindow(B2BProduct.Current.ProductName, announcementBrowser, true)
            {
                CanResize = true,
            };
            Formulas.GetDpiScale();
            // These sizes are in Avalonia's device-independent units.
            appsWindow.Width = 845;
            appsWindow.Height = 683;
            appsWindow.Show((Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)!.MainWindow);
            // Closing the window also closes the browser it hosts, so the browser does not outlive
            // its window.
            appsWindow.Closed += (obj, args) => announcementBrowser.Close();
        }
    }
}
