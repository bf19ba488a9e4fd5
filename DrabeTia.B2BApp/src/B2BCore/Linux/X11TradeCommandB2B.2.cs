/*
 * Starts the blazer_front_flutter executable (no .exe suffix) from the module folder, either bare
 * or with one login argument. CallLoginRegularXiadan picks a window handle, passes fixed values
 * and an optional WeiTuo to MakeCallXiaDanParameter, and launches the process with the result as a
 * single argument. MakeCallXiaDanParameter reads identity fields from DataCenter's user token and,
 * on first use, copies the module-level ini into a guest subfolder. Only the process start is
 * inside try/catch; exceptions from the handle lookup, the token or the ini copy propagate to the
 * caller.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using TTPrivotec;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    class X11TradeCommandB2B : ITradeB2BCommand
    {
        public void CallOpenRegularXiaDan()
        {
            try
            {
                // Uses the default module path as both the executable's folder and its working
                // directory; no arguments are passed.
                string path = Path.Combine(B2BProduct.Current.DefaultXiaDanModulePath, "blazer_front_flutter");

                var processInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = path,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    WorkingDirectory = B2BProduct.Current.DefaultXiaDanModulePath
                };

                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                // A failed start is logged with the exception message and not rethrown.
                Logger.Error("交易启动失败：" + ex.Message, true);
            }
        }

        /// <summary>
        /// noSendWindow sends -1 instead of a window handle; otherwise Application.Current must run
        /// a classic desktop lifetime with a MainWindow, or the lookup on the next line throws.
        /// </summary>
        public void CallLoginRegularXiadan(string modulePath, bool noSendWindow = false, WeiTuo weituo = null)
        {
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            var clientHandle = noSendWindow ? -1 : lifetime.MainWindow.PlatformImpl.Handle.Handle.ToInt32();

            string extraRequest = "login";
            string traderName = "blazer_front_flutter";
            string commad = "NormalCall";
            string codeList = string.Empty;
            string hxeCmd = string.Empty;

            var loginArguments = MakeCallXiaDanParameter(clientHandle, extraRequest, modulePath, traderName
                , commad, codeList, hxeCmd, weituo);

            // Logs only the argument's length, not its contents, which include account and msgcode
            // values.
            Logger.Info("合一登录入参长度:" + (loginArguments?.Length ?? 0), true);
            if (string.IsNullOrEmpty(loginArguments))
            {
                return;
            }

            try
            {
                string path = Path.Combine(modulePath, traderName);

                var processInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = path,
                    ArgumentList = { loginArguments },
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    WorkingDirectory = modulePath
                };

                Process.Start(processInfo);
            }
            catch (Exception ex)
            {
                Logger.Error("交易启动失败：" + ex.Message, true);
            }
        }

        /// <summary>
        /// Produces &lt;hex handle&gt; "&lt;modulePath&gt;/guest/&lt;tradeName&gt;.ini" -A
        /// '&lt;CRLF-separated key=value lines&gt;', appending -hxe "&lt;hxeCmd&gt;" only for a
        /// non-empty hxeCmd; CallLoginRegularXiadan always passes an empty hxeCmd and codeList.
        /// </summary>
        private string MakeCallXiaDanParameter(int clientHandle, string extraRequest, string modulePath
            , string tradeName, string command, string codeList, string hxeCmd, WeiTuo weituo)
        {
            // Without a user token, the account, msgcode and userid fields all stay "guest".
            string account = "guest";
            string msgCode = "guest";
            string userID = "guest";
            var userToken = DataCenter.Current.UserToken;
            if (userToken != null)
            {
                // WT_Account takes priority; the token's Info.Account is used only when WT_Account
                // is null or empty, while msgcode and userid have no fallback.
                account = userToken.Passport.PassportValueDictionary["WT_Account"];
                if (string.IsNullOrEmpty(account))
                    account = userToken.Info.Account;
                msgCode = userToken.Passport.PassportValueDictionary["msgcode"];
                userID = userToken.Passport.PassportValueDictionary["userid"];
            }

            // Without a WeiTuo, ExtraData and login_ptjy stay empty and ywlb stays "0".
            string extraData = string.Empty;
            string ywlb = "0";
            string loginPtjy = string.Empty;

            if (weituo != null)
            {
                string extra = weituo.MakeExtraRequest();
                extraData = PrivotecHelper.HexinBase64SpecialEncode(PrivotecHelper.GbkEncoding.GetBytes(extra));

                // Each value is treated as a character code and becomes a one-character string, so
                // 49 yields "1".
                ywlb = ((char)weituo.ywlb).ToString();
                loginPtjy = ((char)weituo.login_ptjy).ToString();
            }

            // The copy goes to a guest folder whatever account is logged in, and happens only when
            // the module ini exists and the copy does not, so later changes to the copy are kept.
            string tradeUserPath = Path.Combine(modulePath, "guest");
            string hxeIniPath = Path.Combine(tradeUserPath, tradeName + ".ini");
            string xiadanIniPath = Path.Combine(modulePath, tradeName + ".ini");
            if (System.IO.File.Exists(xiadanIniPath) && !System.IO.File.Exists(hxeIniPath))
            {
                if (!Directory.Exists(hxeIniPath))
                {
                    System.IO.Directory.CreateDirectory(tradeUserPath);
                }
                System.IO.File.Copy(xiadanIniPath, hxeIniPath);
            }

            string UID = tradeName;
            string Command = command;
            string CodeList = codeList;
            string MsgCode = msgCode;
            string UserName = account;
            string IsFinance = "0";
            string userid = userID;
            string ExtraRequest = extraRequest;
            string ExtraData = extraData;
            string hqjyunitsupport = "0";
            string wt_startup = string.Empty;
            string ywlb_ = ywlb;
            string login_ptjy = loginPtjy;
            string hxeCmd_ = hxeCmd;
            // With no token and no WeiTuo, the quoted block holds UID=blazer_front_flutter,
            // Command=NormalCall, CodeList empty, MsgCode=guest, UserName=guest, IsFinance=0,
            // userid=guest, ExtraRequest=login, ExtraData empty, hqjyunitsupport=0, wt_startup
            // empty, ywlb=0 and login_ptjy empty, each followed by CRLF.
            string parameter =
             "'UID=" + UID + "\r\nCommand=" + Command + "\r\nCodeList=" + CodeList +
             "\r\nMsgCode=" + MsgCode + "\r\nUserName=" + UserName + "\r\nIsFinance=" + IsFinance
             + "\r\nuserid=" + userid + "\r\nExtraRequest=" + ExtraRequest + "\r\nExtraData=" + ExtraData
             + "\r\nhqjyunitsupport=" + hqjyunitsupport + "\r\nwt_startup=" + wt_startup + "\r\nywlb=" + ywlb_
             + "\r\nlogin_ptjy=" + login_ptjy + "\r\n'";
            // The handle is written in hex from its 32-bit pattern: 0x2A04F6 gives "2A04F6", and
            // -1 gives "FFFFFFFF".
            var param = clientHandle.ToString("X") + " \"" + hxeIniPath + "\" -A " + parameter;
            if (!string.IsNullOrEmpty(hxeCmd_))
            {
                param += " -hxe \"" + hxeCmd_ + "\"";
            }
            return param;
        }
    }
}
