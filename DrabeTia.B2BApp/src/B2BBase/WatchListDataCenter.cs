/*
 * Keeps a user's watchlist in a local file while offering the same interface as the server-based
 * self-stock protocol. The base is given an endpoint, but both overridden operations use only the
 * local list: a stamp query returns the stored securities and version, and an upload replaces the
 * stored data and always reports success. The file sits in a per-account SelfStock folder under
 * the application data folder, and that folder is created on demand.
 */
using Privotec.Core;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Protocol;
using DrabeTia.Util;
using Product.B2B.WatchList;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AppPath = DrabeTia.Util.AppPath;
namespace DrabeTia.B2BApp.B2BBase
{
    public class WatchListDataCenter : SelfStockProtocol
    {
        const string WatchListFileName = "watchlist.xml";
        public WatchListDataCenter(string account)
            :base("https://selfstock.example/my_stock.php?")
        {
            if (string.IsNullOrWhiteSpace(account))
            {
                throw new ArgumentException($"“{nameof(account)}”不能为 null 或空白。", nameof(account));
            }

            // Account must be set before LocalWatchList is created, because LocalStockBinPath
            // reads it to build the path.
            Account = account;
            LocalWatchList = new LocalWatchList(LocalStockBinPath);
        }

        public WatchListDataCenter(string account, List<Security> defaultSelfStock):this(account)
        {
            // Defaults are written only when no file exists yet, so a returning user's saved list
            // is not overwritten.
            if(defaultSelfStock != null && !File.Exists(LocalStockBinPath) && LocalWatchList != null)
            {
                LocalWatchList.SetData(defaultSelfStock);
            }
        }

        string LocalStockBinPath
        {
            get
            {
                return Path.Combine(AppPath.GetAndMakeSureFolderCreated(CurrentUserSelfStockFolder), WatchListFileName);
            }
        }

        public string CurrentUserSelfStockFolder
        {
            get
            {
                return Path.Combine(AppPath.AppDataFileFolder, "users", Account, "SelfStock");
            }
        }

        public override Task<SelfStockStamp> QuerySelfStockStampAsync(string account, string password, long current_version)
        {
            return Task.FromResult(new SelfStockStamp()
            {
                Securities = LocalWatchList.GetSecurities(),
                Version = LocalWatchList.GetVersion().ToString()
            });
        }

        public override Task<bool> UploadSelfStocksAsync(string user_name, string password, IEnumerable<Security> new_full_selfstocks)
        {
            LocalWatchList.SetData(new_full_selfstocks);
            return Task.FromResult(true);
        }

        LocalWatchList LocalWatchList { get;set; }
        string Account { get; set; }

    }
}
