/*
 * Launches the broker's external trading program as a separate process, either as a plain start of
 * its executable or as a login start that passes the signed-in account on the command line. One
 * lazily created instance, guarded by double-checked locking, keeps the last started process.
 * CallLoginRegularTrade reads the main window's native handle and asks MakeLoginTradeParameter for
 * a single argument string. That string is built from the auth token and the optional WeiTuo data.
 * The program is then started from its module folder. On first use, the builder also copies the
 * module's template ini into a user folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Privotec.Core.Auth.V1;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// 合一/柜台交易后台进程服务
    /// </summary>
    class FlutterTradeService
    {
        /// <summary>
        /// Each successful launch by either method replaces this reference with the new process.
        /// </summary>
        private Process _tradeProcess;

        private static readonly object _lock = new object();

        /// <summary>
        /// Marked volatile so a thread passing the unlocked check in Current sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile FlutterTradeService _current = null;

        public static FlutterTradeService Current
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed it from each creating an instance.
                if (_current == null)
                {
                    lock (_lock)
                    {
                        if (_current == null)
                        {
                            _current = new FlutterTradeService();
                        }
                    }
                }

                return _current;
            }
        }

        private FlutterTradeService()
        {
        }

        /// <summary>The platform's trade program (set by the platform manager).</summary>
        public static ITradeB2BCommand TradeCommand { get; set; }

        /// <summary>
        /// 旧的常规交易启动
        /// </summary>
        public void CallOpenRegularTrade()
        {
            try
            {
                // The service is the one the platform manager set. Its TradeExe names the executable
                // inside the default module folder.
                var currentService = TradeCommand;

                var filePath = Path.Combine(B2BProduct.Current.DefaultXiaDanModulePath, currentService.TradeExe);

                // Starts the executable with no arguments, using the module folder as the working
                // directory. Any failure, such as a missing file or service, is logged and not
                // rethrown.
                _tradeProcess = Process.Start(new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    FileName = filePath,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    WorkingDirectory = B2BProduct.Current.DefaultXiaDanModulePath
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"交易启动失败：{ex.Message}", true);
            }
        }

        /// <summary>
        /// Flutter常规交易启动
        /// </summary>
        #nullable enable
        public void CallLoginRegularTrade(string modulePath, bool noSendWindow = false, WeiTuo? weituo = null)
        {
            var hostWindow = (IClassicDesktopStyleApplicationLifetime)Application.Current.ApplicationLifetime;

            // With noSendWindow set, -1 is sent instead of the main window's native handle.
            var clientHandle = noSendWindow ? -1 : hostWindow.MainWindow.TryGetPlatformHandle().Handle.ToInt32();
            var extraRequest = "login";
            var tradeName = "blazer_front_flutter";
            var command = "NormalCall";

            var args = MakeLoginTradeParameter(clientHandle, extraRequest, modulePath, tradeName, command, string.Empty, string.Empty, weituo);

            Logger.Info("合一登录入参已生成", true);

            if (string.IsNullOrEmpty(args)) { return; }

            try
            {
                var filePath = Path.Combine(modulePath, tradeName);

                var process = new ProcessStartInfo()
                {
                    UseShellExecute = true,
                    FileName = filePath,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    WorkingDirectory = modulePath
                };
                // The whole parameter string is added as one entry, not split at its spaces.
                process.ArgumentList.Add(args);
                _tradeProcess = Process.Start(process);
            }
            catch (Exception ex)
            {
                Logger.Error($"交易启动失败：{ex.Message}", true);
            }
        }

        /// <summary>
        /// Builds the command line in this order: the handle in hex, the quoted ini path, -A, a
        /// single-quoted block of key=value lines separated by CRLF, and an optional -hxe part.
        /// </summary>
        private string MakeLoginTradeParameter(
            int clientHandle,
            string extraRequest,
            string modulePath,
            string tradeName,
            string command,
            string codeList,
            string hxeCmd,
            WeiTuo? weituo)
        {
            // If there is no token, account, message code and user id all default to "guest".
            string account = "guest";
            string msgcode = "guest";
            string userId = "guest";
            AuthTokenV1? authToken = DataCenter.Current.UserToken;
            if (authToken != null)
            {
                account = authToken.AuthPassport.PassportValueDictionary["WT_Account"];
                // If the passport's WT_Account entry is empty, the token's Info.Account is used
                // instead.
                if (string.IsNullOrEmpty(account))
                {
                    account = authToken.Info.Account;
                }
                msgcode = authToken.AuthPassport.PassportValueDictionary["msgcode"];
                userId = authToken.AuthPassport.PassportValueDictionary["userid"];
            }

            string extraData = string.Empty;
            string ywlb = "0";
            string login_ptjy = string.Empty;
            if (weituo != null)
            {
                var extraStr = weituo.MakeExtraRequest();

                // ExtraData is the WeiTuo request text, turned into GBK bytes and then encoded.
                // Without a weituo it stays empty.
                extraData = PrivotecHelper.GarvitiaBase64SpecialEncode(PrivotecHelper.GbkEncoding.GetBytes(extraStr));
                // Both fields are cast to char, so the stored value becomes the character itself.
                // For example, 49 becomes "1".
                ywlb = ((char)weituo.ywlb).ToString();
                login_ptjy = ((char)weituo.login_ptjy).ToString();
            }

            // 用户配置路径
            string userModuleDir = Path.Combine(modulePath, "guest");
            // The user ini always sits in the "guest" subfolder, whatever account is signed in.
            string flutterIni = Path.Combine(userModuleDir, tradeName + ".ini");
            // 复制模板ini文件到用户目录(从exe到特定用户目录下)
            var modelFile = Path.Combine(modulePath, tradeName + ".ini");
            // The template is copied only when it exists and no user copy exists yet, so an
            // existing user ini is never overwritten.
            if (File.Exists(modelFile))
            {
                if (!File.Exists(flutterIni))
                {
                    if (!Directory.Exists(flutterIni)) {
                        Directory.CreateDirectory(userModuleDir);
                    }
                    File.Copy(modelFile, flutterIni);
                }
            }

            // For example, handle 1000 gives "3E8 \"<module>\guest\blazer_front_flutter.ini\" -A
            // 'UID=blazer_front_flutter\r\nCommand=NormalCall...". A handle of -1 formats as
            // "FFFFFFFF".
            var url = clientHandle.ToString("X") +
                " \"" +
                flutterIni +
                "\" -A " +
                $"'UID={tradeName}\r\n" +
                $"Command={command}\r\n" +
                $"CodeList={codeList}\r\n" +
                $"MsgCode={msgcode}\r\n" +
                $"UserName={account}\r\n" +
                $"IsFinance={"0"}\r\n" +
                $"userid={userId}\r\n" +
                $"ExtraRequest={extraRequest}\r\n" +
                $"ExtraData={extraData}\r\n" +
                $"hqjyunitsupport={"0"}\r\n" +//是否进行单元结构统一联合行情及交易地址
                $"wt_startup={string.Empty}\r\n" +//异常启动参数
                $"ywlb={ywlb}\r\n" +//1-融资 2-融券 3-融资融券
                $"login_ptjy={login_ptjy}\r\n" +//是否普通交易1-是2-否，不传表示查询
                "'";

            // The -hxe part is appended only when non-empty. CallLoginRegularTrade always passes
            // an empty string.
            if (!string.IsNullOrEmpty(hxeCmd))
            {
                url += $" -hxe \"{hxeCmd}\"";
            }

            return url;
        }
    }
}
