/*
 * Wraps one model instance bound to a cache path. The constructor loads the file if it exists,
 * SetData replaces the list and writes it back at once, and the getters resync the runtime list
 * and version with the stored ones when they differ. Load and save failures are logged, not
 * thrown, so callers always get a usable, possibly empty, model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Product.B2B.WatchList
{
    public static class Constants
    {
        public static readonly long DEFAULT_STOCKS_VERSION = -1;
    }

    public class LocalWatchList
    {
        public LocalWatchList(string cacheFilePath)
        {
            CacheFilePath = cacheFilePath;
            InitAndLoadFileCache();
        }

        public void SetData(IEnumerable<Security> list)
        {
            WatchlistData.Set(list);
            SaveFileCache();
        }

        public void SetVersion(long versionNum)
        {
            // Only the stored version changes, so the next GetVersion or GetSecurities call sees a
            // mismatch and resyncs. Nothing is saved until SetData runs.
            WatchlistData.OrgVersion = versionNum;
        }

        public long GetVersion()
        {
            if (WatchlistData.OrgVersion != WatchlistData.Version)
            {
                WatchlistData.Securities = WatchlistData.OrgSecurities.Select(item => new Security(item.Market, item.Code)).ToList();
                WatchlistData.Version = WatchlistData.OrgVersion;
            }

            return WatchlistData.Version;
        }

        public List<Security> GetSecurities()
        {
            // A mismatch means the runtime list may be stale, for example after SetVersion, or
            // after a load where the XML-ignored Version keeps its initial 0. The list is then
            // rebuilt from the stored items.
            if (WatchlistData.OrgVersion != WatchlistData.Version)
            {
                WatchlistData.Securities = WatchlistData.OrgSecurities.Select(item => new Security(item.Market, item.Code)).ToList();
                WatchlistData.Version = WatchlistData.OrgVersion;
            }

            return WatchlistData.Securities;
        }

        private void InitAndLoadFileCache()
        {
            WatchlistData = new WatchListSerializableModel();
            if (File.Exists(CacheFilePath))
            {
                try
                {
                    // The raw text is read only for logging. A read failure here is logged and
                    // loading continues.
                    string content = File.ReadAllText(CacheFilePath);
                    LogInfo("[本地自选股文件内容]" + Environment.NewLine + content);
                }
                catch (Exception e)
                {
                    LogError("[本地自选股文件存在, 读取失败]" + e.ToString());
                }

                var tmp = Utilities.DeserializeWithXML(typeof(WatchListSerializableModel), CacheFilePath) as WatchListSerializableModel;
                // A null result, which the deserializer returns on any exception, keeps the
                // default model created above.
                if (tmp == null)
                {
                    LogError("自选股缓存文件存在,反序列化为Null");
                    return;
                }

                WatchlistData = tmp;
            }
        }

        private void SaveFileCache()
        {
            try
            {
                Utilities.SerializeWithXML(typeof(WatchListSerializableModel), WatchlistData, CacheFilePath);
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
        }

        private void LogError(string logTxt)
        {
            Logger.Error("[自选数据层-本地]:" + logTxt, true);
        }

        private void LogInfo(string logTxt)
        {
            Logger.Info("[自选数据层-本地]:" + logTxt, true);
        }

        WatchListSerializableModel WatchlistData { get; set; }

        readonly List<Security> DefaultSelfSotck;

        string CacheFilePath { get; }
    }
}
