/*
 * Holds the single product description used across the app: identity, paths for resources, product
 * XML, cache and the trading module, and a table of feature switches. The first instance passed to
 * InitializedProduct becomes Current for the rest of the run. Constructing a product pushes its id
 * and QSID into ApplicationHelpers, copies old Linux settings into the app data folder once, and
 * enables BlazerTrade when the trading module folder holds an index.html page.
 */
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Util;
using DrabeTia.Util.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using DrabeTia.UI.Avalonia;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using AppPath = DrabeTia.Util.AppPath;

namespace DrabeTia.B2BApp
{
    internal class B2BProduct
    {
        public static B2BProduct Current => _b2BProduct;

        public virtual string ProductId { get; }
        public virtual string ProductName { get; }

        public virtual string QSID { get; }

        public virtual string QuitMessage { get; }

        /// <summary>
        /// True until CreateIniFile writes ini.txt; a failed write leaves it true on the next
        /// start.
        /// </summary>
        public bool IsFirstLoginIn => !File.Exists(Path.Combine(AppPath.AppDataFileFolder, "ini.txt"));

        public virtual List<Security> DefaultSelfStock { get; }

        public string ProductXmlPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "Product.xml");
            }
        }
        public string B2BResourcesPath
        {
            get
            {
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "ProductRes");                 
            }
        }
        public string PassportCachePath => AppPath.CacheFolder;
        /// <summary>
        /// The transaction folder sits beside the exe entry folder: /opt/app/bin gives
        /// /opt/app/transaction.
        /// </summary>
        public string DefaultXiaDanModulePath
        {
            get
            {
                var exeDir = new DirectoryInfo(AppPath.ExeEntryFolder);

                return Path.Combine(exeDir.Parent.FullName, "transaction");
            }
        }

        /// <summary>
        /// Per-feature defaults; the constructor can only switch BlazerTrade on.
        /// </summary>
        public Dictionary<Functions, bool> SwitchConfigMap { get; set; } = new Dictionary<Functions, bool>
        {
            {Functions.Enable_Trading_Button, true},
            {Functions.Enable_UsaPage, true },
            {Functions.Enable_FeedBack_Button, false},
            { Functions.Enable_WatchBoard_B2BHint, true},
            { Functions.Enable_HongKongBidAskBoard,false},
            { Functions.Enable_HelpCetner, false},
            { Functions.Enable_StockPickingPage, false},
            { Functions.Enable_BlazerTrade, false},
        };


        /// <summary>
        /// Virtual QSID and ProductId are read here, so overrides run before the subclass
        /// constructor body and must not rely on state that body sets.
        /// </summary>
        public B2BProduct()
        {
            ApplicationHelpers.QSID = QSID;
            ApplicationHelpers.ApplicationId = ProductId;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                MigrateHistoryConfigFile();
            }

            NewStockLinkClass.Instance.StockLinkPath = Path.Combine(AppPath.UserFolder, "internal", "StockLink.ini");


            var h5TransactionFile = "index.html";
            var defaultDir = new DirectoryInfo(DefaultXiaDanModulePath);
            if (!defaultDir.Exists)
                return;

            // Any file name containing index.html matches, so index.html.bak counts too.
            if (defaultDir.GetFiles().Any(item => item.Name.Contains((h5TransactionFile))))
            {
                SwitchConfigMap[Functions.Enable_BlazerTrade] = true;
            }

        }

        public async Task CreateIniFile()
        {
            try
            {
                var iniPath = Path.Combine(AppPath.AppDataFileFolder, "ini.txt");
                // File.Create truncates an existing file, so repeated calls leave one line.
                using (FileStream fileStream = File.Create(iniPath))
                {
                    var iniTxt = "IsOpened=True";
                    var buff = System.Text.Encoding.ASCII.GetBytes(iniTxt);
                    await fileStream.WriteAsync(buff, 0, buff.Length);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("Create ini.txt failed: " + ex.Message, true);
            }
        }

        static object _locker = new object();
        private static B2BProduct _b2BProduct = null;

        /// <summary>
        /// Only the first non-null product is kept; later calls change nothing. The outer check
        /// skips the lock once Current is set.
        /// </summary>
        public static void InitializedProduct(B2BProduct b2BProduct)
        {
            if (_b2BProduct == null)
            {
                lock (_locker)
                {
                    if (_b2BProduct == null)
                    {
                        _b2BProduct = b2BProduct;
                    }
                }
            }
        }

        private void MigrateHistoryConfigFile()
        {
            // Runs only while the app data folder is missing, so the copy of conf, users and the
            // .dat file happens at most once.
            if (Directory.Exists(AppPath.AppDataFileFolder))
                return;

            var sourceConfDir = Path.Combine(AppPath.ExeEntryFolder, "conf");
            var sourceUsersDir = Path.Combine(AppPath.ExeEntryFolder, "users");

            if (Directory.Exists(sourceConfDir))
                AppPath.CopyFolder(sourceConfDir, AppPath.ConfFolder);
            if (Directory.Exists(sourceUsersDir))
                AppPath.CopyFolder(sourceUsersDir, AppPath.UserFolder);

            var passportCachePath = Path.Combine(AppPath.ExeEntryFolder, "97DC.dat");
            if (File.Exists(passportCachePath))
            {
                var filePath = Path.Combine(AppPath.AppDataFileFolder, "97DC.dat");
                File.Copy(passportCachePath, filePath);
            }
        }
    }
}
