/*
 * The host's side of the web trade page, implemented by DrabeTia.B2BApp's WebBrowserService and handed to
 * BlazerService.Initialize.
 */
using System;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    public interface IBrowserService
    {
        string WebTradePath { get; set; }

        Action BrowserClosed { get; set; }

        void OpenTrade();

        void OpenSSLManager();

        void NotifyCEF(string buffer);

        void OpenVerifyWindow(string message, Func<string, Task> beginVerify, Func<Task> sendVerifyCode);
    }
}
