/*
 * Keeps one account's watch list in watchlist.xml under users/<account>/SelfStock beside the
 * executable. It serves the list through task-returning query and upload methods that only read or
 * replace the local list, and both complete synchronously. The second constructor seeds default
 * securities only when no file exists yet.
 */
using Privotec.Core;
using DrabeTia.B2BApp.B2BCore;
using Product.B2B.WatchList;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;


namespace DrabeTia.B2BApp.B2BBase
{
    /// <summary>
    /// B2B 自选股数据中心
    /// </summary>
    public class WatchListDataCenter
    {
        const string WatchListFileName = "watchlist.xml";
        /// <summary>
        /// B2B 自选股数据中心
        /// </summary>
        public WatchListDataCenter(string account)
        {
            if (string.IsNullOrWhiteSpace(account))
            {
                throw new ArgumentException($"“{nameof(account)}”不能为 null 或空白。", nameof(account));
            }

            this.Account = account;
            // Account is assigned first because LocalStockBinPath reads it to build the folder
            // path.
            this.LocalWatchList = new LocalWatchList(LocalStockBinPath);
        }

        /// <summary>
        /// B2B 自选股数据中心
        /// </summary>
        public WatchListDataCenter(string account, List<Security> defaultSelfStock) : this(account)
        {
            // Seeding only when the file is missing keeps an existing list from being overwritten
            // by the defaults, and a null default list leaves the store as loaded.
            if (defaultSelfStock != null && !File.Exists(LocalStockBinPath))
            {
                //添加 默认显示自选股数据
                if (this.LocalWatchList != null)
                {
                    this.LocalWatchList.SetData(defaultSelfStock);
                }
            }
        }

        /// <summary>
        /// B2B本地自选股文件
        /// </summary>
        string LocalStockBinPath => Path.Combine(AppPath.GetAndMakeSureFolderCreated(CurrentUserSelfStockFolder), WatchListFileName);

        /// <summary>
        /// 当前用户自选股文件目录
        /// </summary>
        public string CurrentUserSelfStockFolder => Path.Combine(AppPath.ExeEntryFolder, "users", Account, "SelfStock");

        /// <summary>
        /// 本地自选股
        /// </summary>
        LocalWatchList LocalWatchList { get; set; }

        /// <summary>
        /// 客户账号
        /// </summary>
        string Account { get; set; }

        #region
        /// <summary>
        /// B2B版本查询
        /// </summary>
        public Task<SelfStockStamp> QuerySelfStockStampAsyncB2B(string account, string password, int current_version)
        {
            // The stamp is built straight from the local list, with its version turned to text,
            // and wrapped in an already-completed task, so an awaiting caller continues without a
            // thread switch.
            return Task.FromResult(new SelfStockStamp()
            {
                Securities = this.LocalWatchList.GetSecurities(),
                Version = this.LocalWatchList.GetVersion().ToString()
            });

        }
        #endregion

        #region
        /// <summary>
        /// B2B版本上传
        /// </summary>
        public Task<bool> UploadSelfStockAsyncB2B(string user_name, string password, IEnumerable<Security> new_full_selfstocks)
        {
            // Replaces the whole stored list with the given set, so callers must pass the full
            // list rather than a change; the result is always true.
            this.LocalWatchList.SetData(new_full_selfstocks);
            return Task.FromResult(true);
        }
        #endregion
    }
}
