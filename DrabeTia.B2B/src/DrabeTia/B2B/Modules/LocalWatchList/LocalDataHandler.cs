/*
 * Keeps a watchlist of securities and its version number in memory and mirrors both to one XML
 * cache file. The constructor loads the file once. Each setter replaces the in-memory data and
 * then rewrites the whole file through SerializableWachlist, while the getters read only memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2B.Modules.LocalWatchList
{
    public static class Constants
    {
        /// <summary>
        /// This is the starting value of SerializableWachlist.Version, so a fresh or unloaded
        /// watchlist reports -1.
        /// </summary>
        public static readonly long DEFAULT_STOCKS_VERSION = -1;
    }

    public class LocalWatchList
    {
        public LocalWatchList(string cacheFilePath)
        {
            this.CacheFilePath = cacheFilePath;
            this.InitAndLoadFileCache();
        }

        public void SetSecurities(IEnumerable<Security> list)
        {
            // ToList copies the sequence, so later changes to the caller's collection are not
            // stored.
            this.WatchlistData.Securities = list.ToList();
            this.SaveFileCache();
        }

        public void SetSecuritiesAndVersion(IEnumerable<Security> list, long versionNum)
        {
            this.WatchlistData.Securities = list.ToList();
            this.WatchlistData.Version = versionNum;
            this.SaveFileCache();
        }

        public void SetVersion(long versionNum)
        {
            this.WatchlistData.Version = versionNum;
            this.SaveFileCache();
        }

        public long GetVersion()
        {
            return this.WatchlistData.Version;
        }

        public List<Security> GetSecurities()
        {
            // This returns the stored list itself, not a copy, so changes made to it reach disk
            // only at the next setter call.
            return this.WatchlistData.Securities;
        }

        void InitAndLoadFileCache()
        {
            // The default is set first, so a missing, unreadable or bad file still leaves an empty
            // watchlist with version -1 and a non-null WatchlistData.
            this.WatchlistData = new SerializableWachlist();
            if (File.Exists(this.CacheFilePath))
            {
                try
                {
                    var text = File.ReadAllText(this.CacheFilePath);
                    this.LogInfo("[本地自选股文件内容]" + Environment.NewLine +  text);
                }
                catch (Exception ex)
                {
                    this.LogError("本地自选股文件存在, 读取失败" + ex.ToString());
                }

                // This is a separate try block, so a failure while reading the raw text for the
                // log does not stop the load attempt.
                try
                {
                    var result = SerializableWachlist.DeserializeFromFile(this.CacheFilePath);
                    if (result.IsSuccess)
                    {
                        this.WatchlistData = result.DataResult;
                    }
                }
                catch (Exception ex)
                {
                    this.LogError("自选股缓存文件存在, 但导入失败:" + ex.ToString());
                }
            }
        }

        void SaveFileCache()
        {
            // The lock object is static, so saves from every LocalWatchList instance run one at a
            // time, even for different paths.
            lock (LocalWatchList.saveFileLocker)
            {
                SerializableWachlist.SerializeToFile(this.WatchlistData, this.CacheFilePath);
            }
        }

        void LogError(string logTxt)
        {
            Logger.Error("[自选数据层-本地]:" + logTxt, true);
        }

        void LogInfo(string logTxt)
        {
            Logger.Info("[自选数据层-本地]:" + logTxt, true);
        }

        SerializableWachlist WatchlistData { get; set; }

        string CacheFilePath { get; }

        static Object saveFileLocker = new Object();
    }
}
