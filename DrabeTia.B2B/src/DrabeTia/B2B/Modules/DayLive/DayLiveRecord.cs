/*
 * Reports each login to a daily-active-user endpoint at most once per day and identity,
 * remembering what was sent in an XML cache file. UpdateDayLiveAsync loads and prunes the cache on
 * its first call, then picks a Record method by login type. Each builds a hashed history entry,
 * returns early when an equal entry is already in TodayLiveRecord, otherwise adds it, encodes the
 * report into a User-Agent string and POSTs it. Only a 200 reply rewrites the cache, so a failed
 * upload is not saved but still suppresses repeats for the rest of the run.
 */
using Privotec.Core.Protocols;
using DrabeTia.B2B.Common;

using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace DrabeTia.B2B.Modules.DayLive
{
    //登录成功时，保存当天访问记录，(当天已记录的就不重复保存)

    public class DayLiveRecord
    {
        /// <summary>
        /// The platform value fixes which tokens every report carries; info supplies the MAC,
        /// executable version, OS name and the value sent as qsid.
        /// </summary>
        public DayLiveRecord(IHardwareAndAppInfo info, OperatingSystemType plt)
        {
            _hardAndAppInfo = info;
            _platFormType = plt;
        }

        /// <summary>
        /// The cache file is read only on this instance's first call. Guest logins are counted as
        /// market-only, OnlyHQ records nothing, and any value outside the four cases throws
        /// NotSupportedException.
        /// </summary>
        public async Task UpdateDayLiveAsync(LoginTypes loginType, string account)
        {
            if (_IsFirstLoad)
            {
                LoadTodayRecord();
                _IsFirstLoad = false;
            }

            switch (loginType)
            {
                case LoginTypes.HQAndWeituo:
                    await RecordMarketTrade(account);
                    break;
                case LoginTypes.OnlyWeituo:
                    await RecordTrade(account);
                    break;
                case LoginTypes.Guest:
                    await RecordMarket();
                    break;
                case LoginTypes.OnlyHQ:
                    //只有行情
                    break;
                default:
                    throw new System.NotSupportedException("登录类型增加了, 日活记录未增加相应处理");
            }
        }


        /// <summary>Daily-active server; a setting of the program may point it elsewhere.</summary>
        public static System.Uri ServerUri { get; set; } = new System.Uri("https://daylive.example/operationapi/systemtime");

        #region 私有成员变量
        private bool _IsFirstLoad = true;
        private readonly IHardwareAndAppInfo _hardAndAppInfo;
        private readonly OperatingSystemType _platFormType;
        #endregion

        /// <summary>
        /// In-memory copy of what has been reported; entries from an earlier day can remain after
        /// midnight but never match new ones, because the day string is part of equality.
        /// </summary>
        private DayLiveData TodayLiveRecord { get; set; } = new DayLiveData();

        #region 私有方法
        /// <summary>
        /// Guest path: keyed on the hashed MAC alone, and replaces the single Market entry instead
        /// of appending.
        /// </summary>
        private async Task RecordMarket()
        {
            UserHistory data = new UserHistory(_hardAndAppInfo.GetMacAddress(), UserHistory.Today);
            if (data.Equals(TodayLiveRecord.Market))
                return;
            TodayLiveRecord.Market = data;
            string agentPara = MakeUserAgent(OnlyMarketParameter, data.HashMac);
            await UploadAndExportLocalAsync(agentPara);
        }

        /// <summary>
        /// Trade-only path: the report's hxid is the hashed account, and duplicates are found by
        /// MAC, account and day.
        /// </summary>
        private async Task RecordTrade(string account)
        {
            TradeUserHistory data = new TradeUserHistory(account, _hardAndAppInfo.GetMacAddress(), UserHistory.Today);
            if (TodayLiveRecord.Trades.Any(d => d.Equals(data)))
                return;
            TodayLiveRecord.Trades.Add(data);
            string agentPara = MakeUserAgent(OnlyTradeParameter, data.HashAccount);
            await UploadAndExportLocalAsync(agentPara);
        }

        /// <summary>
        /// Combined login: duplicates are checked in the combined list only; a trade entry is also
        /// added, so a later trade-only login with the same account and device that day is skipped.
        /// </summary>
        private async Task RecordMarketTrade(string account)
        {
            LoginUserHistory hqwtData = new LoginUserHistory(account, _hardAndAppInfo.GetMacAddress(), UserHistory.Today);
            if (TodayLiveRecord.MarketAndTrades.Any(d => d.Equals(hqwtData)))
                return;
            TodayLiveRecord.MarketAndTrades.Add(hqwtData);

            TradeUserHistory data = new TradeUserHistory(account, _hardAndAppInfo.GetMacAddress(), UserHistory.Today);
            TodayLiveRecord.Trades.Add(data);
            string agentPara = MakeUserAgent(MarketAndTradesParameter, hqwtData.HashAccount);
            await UploadAndExportLocalAsync(agentPara);
        }

        /// <summary>
        /// Packs the report into space-separated key/value pairs, e.g. for a Windows guest:
        /// "hxid/&lt;hashed MAC&gt; hxat/yhs yhbuild/&lt;exe version&gt; innerversion/&lt;OS
        /// name&gt; qsid/&lt;osid&gt;".
        /// </summary>
        private string MakeUserAgent(string dayLiveType, string hxid)
        {
            return "hxid/" + hxid + " hxat/" + dayLiveType + " " + GetExeVersionParameter() + " innerversion/" + _hardAndAppInfo.GetOSName() + " qsid/" + _hardAndAppInfo.GetOsid();
        }

        /// <summary>
        /// Writing the cache only after a confirmed upload keeps the file limited to reports the
        /// server accepted.
        /// </summary>
        private async Task UploadAndExportLocalAsync(string agentPara)
        {
            if (await UploadDayLiveDataAsync(agentPara))
                Export();
        }

        /// <summary>
        /// The request has no body; all data travels in the User-Agent header. Any exception,
        /// including WebException for error statuses, is logged and becomes false, and a success
        /// status other than 200 also yields false.
        /// </summary>
        private async Task<bool> UploadDayLiveDataAsync(string agentPara)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(ServerUri);
                request.Method = "POST"; // 使用post方式  
                request.ContentType = "application/x-www-form-urlencoded"; // 这句话作用不大，因为并没有post数据.  
                //合成登录记录信息, 发送给日活统计.
                request.UserAgent = agentPara;
                request.Timeout = 3000;
                using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        return true;
                }
            }
            catch (System.Exception exc)
            {
                Logger.Error("UploadDayLiveDataAsync传送失败：" + exc.ToString(), true);
            }
            return false;
        }

        /// <summary>
        /// A missing file leaves the empty record in place; an unreadable or malformed file is
        /// deleted and logged so the next start begins clean, while the current record stays
        /// unchanged.
        /// </summary>
        private void LoadTodayRecord()
        {
            if (!File.Exists(CacheFile))
                return;
            try
            {
                using (FileStream fs = File.OpenRead(CacheFile))
                {
                    using (TextReader txtReader = new StreamReader(fs))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DayLiveData));
                        TodayLiveRecord = serializer.Deserialize(txtReader) as DayLiveData;
                        TodayLiveRecord.RemoveOtherDay();
                    }
                }
            }
            catch (System.Exception exc)
            {
                File.Delete(CacheFile);
                Logger.Error("LoadTodayRecord导入日活数据出错。" + exc.ToString(), true);
            }
        }


        /// <summary>
        /// FileMode.Create overwrites any earlier file; errors are logged rather than thrown, so a
        /// disk problem does not fail the login flow.
        /// </summary>
        private void Export()
        {
            try
            {
                using (FileStream fs = File.Open(CacheFile, FileMode.Create))
                {
                    using (TextWriter txtWriter = new StreamWriter(fs))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DayLiveData));
                        serializer.Serialize(txtWriter, TodayLiveRecord);
                    }
                }
            }
            catch (System.Exception exc)
            {
                Logger.Error("Export导出日活数据出错。" + exc.ToString(), true);
            }
        }

        /// <summary>
        /// Being private, this leaves the two-argument constructor as the only one callers can use.
        /// </summary>
        private DayLiveRecord()
        {

        }
        /// <summary>
        /// Resolves to a Cache folder beside the entry assembly, creating the folder on any access
        /// where it is missing.
        /// </summary>
        private string CacheFile
        {
            get
            {
                string path = System.IO.Path.Combine(new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, "Cache");
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                return System.IO.Path.Combine(path, "DayLiveRecord.xml");
            }
        }

        #region 构造访问记录
        /// <summary>
        /// Prefixes the executable version with a platform-specific key; any platform other than
        /// Windows or Linux throws NotImplementedException.
        /// </summary>
        private string GetExeVersionParameter()
        {
            switch (_platFormType)
            {
                case OperatingSystemType.Windows: return "yhbuild/" + _hardAndAppInfo.GetExeVersion();
                case OperatingSystemType.Linux: return "xcbuild/" + _hardAndAppInfo.GetExeVersion();
                default: throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// This and the next two properties each map the platform to its own hxat token in the same
        /// Windows/Linux pattern and throw for other platforms.
        /// </summary>
        private string OnlyTradeParameter
        {
            get
            {
                switch (_platFormType)
                {
                    case OperatingSystemType.Windows: return "yhf";
                    case OperatingSystemType.Linux: return "xcf";
                    default: throw new System.NotImplementedException();
                }
            }
        }

        private string MarketAndTradesParameter
        {
            get
            {
                switch (_platFormType)
                {
                    case OperatingSystemType.Windows: return "yhh";
                    case OperatingSystemType.Linux: return "xch";
                    default: throw new System.NotImplementedException();
                }
            }
        }

        private string OnlyMarketParameter
        {
            get
            {
                switch (_platFormType)
                {
                    case OperatingSystemType.Windows: return "yhs";
                    case OperatingSystemType.Linux: return "xcs";
                    default: throw new System.NotImplementedException();
                }
            }
        }
        #endregion
        #endregion
    }
}
