/*
 * Starts trade executables named <exeName>.exe with Process.Start(path, arguments).
 * CallRegularXiaDan, CallQstudioXiaDan and CallXiadanEx all go through call_xia_dan_ex, which
 * resolves a module folder under DefaultXiaDanModulePath, builds the command line in
 * MakeCallXiaDanParameter and starts the exe there. CallExpandXiadan instead starts an exe under
 * ExpandXiaDanModulePath with arguments the caller supplies. Missing executables are logged and
 * turn the call into a no-op, and the caller's strParam is inserted into the argument block as raw
 * key=value text.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Diagnostics;
using System.IO;
using TTPrivotec;

namespace DrabeTia.B2BApp.B2BCore.Win
{
    class WinTradeCommandB2B_Old
    {
        /// <summary>
        /// When multi-trade support is off, module stays empty and the exe is looked up directly in
        /// DefaultXiaDanModulePath.
        /// </summary>
        public void CallRegularXiaDan(string strParam, string strCmd, string code)
        {
            string module = string.Empty;
            //开启了多交易版本支持
            if (B2BProduct.Current.Enable_MulitTradeSupport)
            {
                module = MulitTradeClient.Regular;
            }
            CallXiadanEx(strParam, strCmd, code, module);

        }

        //外部程序的交易拉起系统
        //稍候委托确实需要这种方式其他方式无法实现。
        public void CallExpandXiadan(string exeName, string modulePath = null, string strParam = null)
        {
            // A null path means the exe was missing (already logged), so nothing starts; unlike
            // the other launches, an exception from Process.Start here is not caught.
            var path = MakeExpandTradeStartPath(exeName, modulePath);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            var cmdline = strParam;
            Process.Start(path, cmdline);
        }

        public void CallQstudioXiaDan(string strParam, string strCmd, string code)
        {
            string tradeName = "Xiadan";
            //如果默认交易组件不是qstudio 认为合一使用copy qstudio过来的交易
            //当初始化引用关系变更，启动后变为Xiadan，需要切换
            if (B2BProduct.Current.MulitTrade_DefaultTradeClient != MulitTradeClient.Qstudio)
            {
                tradeName = "qstudio";
            }


            // The Qstudio sub-folder is always used; only the exe name inside it switches between
            // Xiadan and qstudio.
            call_xia_dan_ex(strParam, strCmd, code, MulitTradeClient.Qstudio, false, "NormalCall", tradeName);
        }

        public void CallXiadanEx(string strParam, string strCmd, string code, string module, bool noSendWindow = false, string Command = "NormalCall", WeiTuo weituo = null)
        {
            // The exe name is always Xiadan; module only selects the sub-folder.
            call_xia_dan_ex(strParam, strCmd, code, module, noSendWindow, Command, "Xiadan", weituo);
        }

        private void call_xia_dan_ex(string strParam, string strCmd, string code, string module, bool noSendWindow = false, string Command = "NormalCall", string exeName = "Xiadan", WeiTuo weituo = null)
        {
            var xiadanPath = MakeCallXiaDanModulePath(module);
            var lifetime = Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

            // -1 is sent when noSendWindow is set; otherwise a classic desktop lifetime with a
            // MainWindow is required, or this line throws.
            var clientHandle = noSendWindow ? -1 : lifetime.MainWindow.PlatformImpl.Handle.Handle.ToInt32();

            string parameter = MakeCallXiaDanParameter(strParam, strCmd, code, module, clientHandle, Command, exeName, weituo);
            // Null means the exe was not found, which the builder has already logged.
            if (string.IsNullOrEmpty(parameter))
            {
                return;
            }

            string testpath = Path.Combine(xiadanPath, exeName + ".exe");

            try
            {
                // The arguments go in as one command-line string that the started program parses
                // itself, instead of as an ArgumentList entry.
                System.Diagnostics.Process.Start(testpath, parameter);
            }
            catch (Exception ex)
            {
                Logger.Error("Call trade fialed. error message: " + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Verifies that &lt;exeName&gt;.exe exists, copies the module ini to
        /// guest\&lt;exeName&gt;.ini if no copy exists yet, then returns &lt;hex handle&gt;
        /// "&lt;ini path&gt;" -A '&lt;lines&gt;' with -hxe "&lt;strCmd&gt;" added when strCmd is
        /// non-empty.
        /// </summary>
        private string MakeCallXiaDanParameter(string strParam, string strCmd, string code, string module, int handle, string Command = "NormalCall", string exeName = "Xiadan", WeiTuo weituo = null)
        {
            string xiadanPath = MakeCallXiaDanModulePath(module);

            string tradePath = Path.Combine(xiadanPath, exeName + ".exe");

            if (!File.Exists(tradePath))
            {
                Logger.Error("指定路径不存在:" + tradePath, true);
                return null;
            }

            string account = "guest";
            string msgCode = "guest";
            string userID = "guest";

            if (DataCenter.Current.UserToken != null)
            {
                // WT_Account wins; the token's Info.Account is used only when WT_Account is null
                // or empty.
                account = DataCenter.Current.UserToken.Passport.PassportValueDictionary["WT_Account"];
                if (string.IsNullOrEmpty(account))
                    account = DataCenter.Current.UserToken.Info.Account;
                msgCode = DataCenter.Current.UserToken.Passport.PassportValueDictionary["msgcode"];
                userID = DataCenter.Current.UserToken.Passport.PassportValueDictionary["userid"];
            }

            string UserName = account;
            string MsgCode = msgCode;
            // The code argument ends up in CodeList, while the UID key is given exeName.
            string UID = code;

            string userPath = xiadanPath + "guest\\";

            string tartgetHxeIniPath = userPath + exeName + ".ini";
            string xiadanIniPath = xiadanPath + exeName + ".ini";
            // The ini is copied only when the module-level file exists and no copy is there yet,
            // so an existing copy is never overwritten.
            if (System.IO.File.Exists(xiadanIniPath))
            {
                if (!System.IO.File.Exists(tartgetHxeIniPath))
                {
                    if (!System.IO.Directory.Exists(userPath))
                    {
                        System.IO.Directory.CreateDirectory(userPath);
                    }
                    System.IO.File.Copy(xiadanIniPath, tartgetHxeIniPath);
                }
            }

            // The WeiTuo values are used as character codes; without a WeiTuo, ywlb is "0" and
            // login_ptjy is empty.
            string ywlb = "0";
            string loginPtjy = "";
            if (weituo != null)
            {
                ywlb = ((char)weituo.ywlb).ToString();
                loginPtjy = ((char)weituo.login_ptjy).ToString();
            }

            // strParam is inserted as-is between userid and wt_startup, so it must already be
            // CRLF-separated key=value text; IsFinance is fixed at 0 and wt_startup is always
            // empty.
            string parameter = "'UID=" + exeName + "\r\nCommand=" + Command + "\r\nCodeList=" + UID +
            "\r\nMsgCode=" + MsgCode + "\r\nUserName=" + UserName + "\r\nIsFinance=0" +
            "\r\nuserid=" + userID + "\r\n" + strParam + "\r\nwt_startup=" + "" + "\r\nywlb=" + ywlb + "\r\nlogin_ptjy=" + loginPtjy + "\r\n'";
            // The handle is written as hex of its 32-bit pattern: 0x5B2 gives "5B2", and -1 gives
            // "FFFFFFFF".
            string cmdline = handle.ToString("X") + " \"" + tartgetHxeIniPath + "\" -A " + parameter;
            // strCmd is dereferenced directly, so it must not be null; an empty string leaves -hxe
            // off.
            if (strCmd.Length > 0)
            {
                cmdline = cmdline + " -hxe \"" + strCmd + "\"";
            }

            return cmdline;
        }

        //使用B2B模块化的一个平台支持 multimodule
        private string MakeCallXiaDanModulePath(string module)
        {
            // A null or empty module leaves the default path as it is; otherwise module is
            // appended as a sub-folder.
            string sPath = B2BProduct.Current.DefaultXiaDanModulePath;

            if (!string.IsNullOrEmpty(module))
            {
                sPath = Path.Combine(sPath, module);
            }
            return sPath;
        }

        //使用B2B模块化的一个平台支持 multimodule
        private string MakeExpandTradeStartPath(string exeName, string modulePath = null)
        {
            // The optional modulePath is appended as a sub-folder, and a missing exe is logged and
            // reported as null, which CallExpandXiadan treats as nothing to start.
            string sPath = B2BProduct.Current.ExpandXiaDanModulePath;

            if (!string.IsNullOrEmpty(modulePath))
            {
                sPath = Path.Combine(sPath, modulePath ?? "");
            }

            string tradePath = Path.Combine(sPath, exeName + ".exe");

            if (!File.Exists(tradePath))
            {
                Logger.Error("指定路径不存在:" + tradePath, true);
                return null;
            }

            return tradePath;
        }
    }
}
