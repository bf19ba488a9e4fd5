/*
 * Base product description with a process-wide current instance that is set once through
 * InitializedProduct. Subclasses override the identity values and the default watch list, and they
 * may change the feature switches in their constructors. Every path is derived from the
 * application base directory except the passport cache, which uses the entry assembly's folder.
 * First-login detection depends on an ini.txt marker that CreateIniFile writes.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace DrabeTia.B2BApp
{
    class B2BProduct
    {
        /// <summary>
        /// Lock object for the double-checked registration in InitializedProduct.
        /// </summary>
        private static object _locker = new object();
        private static B2BProduct _b2BProduct = null;
        /// <summary>
        /// Null until InitializedProduct receives a non-null product.
        /// </summary>
        public static B2BProduct Current { get { return _b2BProduct; } }

        public virtual String ProductId { get; }
        public virtual String ProductName { get; }
        public virtual String QSID { get; }
        /// <summary>
        /// Stays true until CreateIniFile succeeds; a failed write leaves it true on later runs.
        /// </summary>
        public bool IsFirstLoginIn => !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ini.txt"));

        public virtual List<Security> DefaultSelfStock { get; }

        public virtual bool Enable_MulitTradeSupport => false;

        public virtual string MulitTrade_DefaultTradeClient => MulitTradeClient.Regular;

        /// <summary>
        /// For a base directory C:\App\ this yields C:\App\res\Product.xml.
        /// </summary>
        public string ProductXmlPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "Product.xml");
        public string B2BResourcesPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "ProductRes");
        public string PassportCachePath
        {
            get
            {
                // Built from the entry assembly's folder, not AppDomain.BaseDirectory like the
                // other paths.
                var path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Cache");
                return path;
            }
        }
        public string DefaultXiaDanModulePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "transaction");
        public string ExpandXiaDanModulePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "transactionEx");

        /// <summary>
        /// File.Create overwrites any existing file; exceptions are logged as warnings and
        /// swallowed, so callers cannot tell whether the marker was written.
        /// </summary>
        public async Task CreateIniFile()
        {
            try
            {
                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ini.txt");
                using (FileStream fileStream = File.Create(filePath))
                {
                    // 将数据写入文件
                    string content = "IsOpened=True";
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(content);
                    await fileStream.WriteAsync(data, 0, data.Length);
                }
            }
            catch (Exception ex) { Logger.Warning($"Create ini.txt failed: {ex.Message}",true); }
        }

        /// <summary>
        /// 每个公司开启的功能
        /// </summary>
        public Dictionary<Functions, bool> SwitchConfigMap { get; set; } = new Dictionary<Functions, bool>
        {
            [Functions.Enable_Trading_Button] = true,
            [Functions.Enable_UsaPage] = true,
            [Functions.Enable_FeedBack_Button] = false,
            [Functions.Enable_WatchBoard_B2BHint] = true,
            [Functions.Enable_HongKongBidAskBoard] = false,
        };

        public virtual B2BCore.TradeCommandConfig TradeCommands { get; protected set; } = new B2BCore.TradeCommandConfig();

        /// <summary>
        /// Replaces the main controller's view model.
        /// </summary>
        public virtual void SpecialConfig()
        {
            MainController.Instance.MainViewModel = new MainViewModelB2B();
        }

        /// <summary>
        /// The first call with a non-null product wins, and later calls leave Current unchanged.
        /// </summary>
        public static void InitializedProduct(B2BProduct b2BProduct)
        {
            // The unlocked check skips the lock once a product is set.
            if (_b2BProduct == null)
            {
                lock (_locker)
                {
                    // Rechecked inside the lock because another thread may have registered a
                    // product between the two checks.
                    if (_b2BProduct == null)
                    {
                        _b2BProduct = b2BProduct;
                    }
                }
            }
        }
    }
}
