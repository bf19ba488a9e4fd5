/*
 * Fetches the main-contract list as JSON and turns each "market:code" entry into a Security. The
 * securities live in a shared singleton, together with a map from each product group to its first
 * main contract. GetLastestMainContractSecutiry forces a reload, while
 * GetCacheMainContractSecutiry reuses the cached list. Both go through GetMainContractInfo, whose
 * lock-guarded flag stops a second load from starting once one has claimed it. KindSecurity ranks
 * a contract by group order and list order from that same JSON. FuturesHelps fetches an exchange's
 * securities and buckets them by a product name trimmed from each display name.
 */
using System;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using System.Text.RegularExpressions;

using Privotec;

using Privotec.Core.Protocols;
using Privotec.Core;
using Privotec.Core.Extension;
using DrabeTia.Glue;

namespace DrabeTia.Page
{


    /// <summary>
    /// Holds the cached main contracts; obtain it through Getinstance so every caller shares the
    /// same lists.
    /// </summary>
    public class MainContractClass
    {

        private static MainContractClass _instance;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object afterwards.
        /// </summary>
        public static MainContractClass Getinstance()
        {

            if (_instance == null)
            {
                _instance = new MainContractClass();
            }
            return _instance;
        }

        /// <summary>
        /// Null until a response has been deserialized; a reload keeps the previous value until a
        /// new response parses.
        /// </summary>
        public MaincontractInfo GetMaincontractInfoCache()
        {
            return _maincontractInfoCache;
        }

        /// <summary>
        /// 主力合约
        /// </summary>
        public async Task<List<Security>> GetLastestMainContractSecutiry()
        {
            // Clears every cache and resets both flags before fetching. The same list object is
            // reused, so callers holding the previous list see it emptied too.
            lock (_loadMaincontractLock)
            {
                _mainContractSecutiry.Clear();
                _mainindustryInfo.Clear();
                _maincontractNameDic.Clear();
                _isLoadedMaincontract = false;
                _isLoadedKind = false;
            }
            // A failed fetch is caught inside, so this returns an empty list rather than throwing.
            await GetMainContractInfo();
            return _mainContractSecutiry;
        }

        public async Task<List<Security>> GetCacheMainContractSecutiry()
        {
            // An empty list triggers a load. If another load has already claimed the flag, the
            // call returns at once and the list may still be empty or partly filled.
            if (_mainContractSecutiry.Count == 0)
            {
                await GetMainContractInfo();
            }
            return _mainContractSecutiry;
        }

        /// <summary>
        /// Maps each maininfo value to the first security listed for it; it stays empty until a
        /// load succeeds.
        /// </summary>
        public Dictionary<string, Security> GetMainIndustryInfo()
        {
            return _mainindustryInfo;
        }

        private async Task GetMainContractInfo()
        {
            // The flag is claimed inside the lock before any await, so a concurrent caller returns
            // immediately instead of waiting.
            lock (_loadMaincontractLock)
            {
                if (_isLoadedMaincontract)
                {
                    return;
                }
                _isLoadedMaincontract = true;
            }
            string kindStr = string.Empty;
            try
            {
                kindStr = await Globals.HttpGetStringAsync("http://quotes.example/future/maincontract");
                Logger.Info("加载主力合约:" + kindStr);
                _maincontractInfoCache = _jsonParser.getObjectClass<MaincontractInfo>(kindStr);

                // Parsing appends to the existing collections, so they are cleared first under the
                // lock, as GetLastestMainContractSecutiry does.
                lock (_loadMaincontractLock)
                {
                    _mainContractSecutiry.Clear();
                    _mainindustryInfo.Clear();
                    ParseInfoObjToSecurities(_maincontractInfoCache);
                }
            }
            catch (Exception ex)
            {
                // Resetting the flag lets the next call retry. Entries appended before an
                // exception inside parsing remain in the lists.
                lock (_loadMaincontractLock)
                {
                    _isLoadedMaincontract = false;
                }
                Logger.Info("主力合约加载失败:" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each maincontract is split at colons into a market part and a code part. For example,
        /// "X:ab2305" becomes a Security of Market.Parse("X") and Code("ab2305"). A string without
        /// a colon throws at tmpArr[1], and GetMainContractInfo catches it.
        /// </summary>
        private void ParseInfoObjToSecurities(MaincontractInfo mainContractinfo)
        {
            foreach (maincontractInfo item in mainContractinfo.listitem)
            {
                string[] tmpArr = item.maincontract.Split(':');
                string marKetStr = tmpArr[0];
                Market tmpmarket = Market.Parse(marKetStr);

                Code tmpCode = new Code(tmpArr[1]);
                Security code = new Security(tmpmarket, tmpCode);
                _mainContractSecutiry.Add(code);
                // Only the first contract seen for a maininfo value is kept, so list order decides
                // which security represents a group.
                if (!_mainindustryInfo.ContainsKey(item.maininfo))
                {
                    _mainindustryInfo.Add(item.maininfo, code);
                }
            }
        }

        /// <summary>
        /// Builds a display key by replacing the code's letter part with the matching kind's name.
        /// For example, "ab2305" with kind "ab" named "N" gives "N2305". With no matching kind or a
        /// blank name, the raw code is the key, and duplicate keys keep the first security.
        /// </summary>
        private void InitMainContractName(KindInfo kindInfo)
        {
            _maincontractNameDic.Clear();
            IList<kindInfo> kindInfos = kindInfo.listitem;
            foreach (Security security in _mainContractSecutiry)
            {
                string contactNo = security.Code.ToString();
                // Removing every digit leaves only the letters. Equals is case-sensitive, so type
                // must match their case exactly.
                string kind = Regex.Replace(security.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase);
                kindInfo tmpkindinfo = kindInfos.FirstOrDefault(x => x.type.Equals(kind));
                contactNo = (tmpkindinfo == null || string.IsNullOrWhiteSpace(tmpkindinfo.name)) ? security.Code.ToString() : security.Code.ToString().Replace(kind, tmpkindinfo.name);
                if (!_maincontractNameDic.ContainsKey(contactNo))
                {
                    _maincontractNameDic.Add(contactNo, security);
                }
            }
        }

        public bool IsMainContract(Security security)
        {
            // Relies on Security equality against the cached list; returns false before any load.
            return _mainContractSecutiry.Contains(security);

        }

        public Security GetMainSecurity(Security security)
        {
            // Strips digits from the code, so "ab2309" yields "ab". Contains only narrows the
            // candidates: "xab2305" passes it, but the exact comparison below rejects it.
            string kindNo = Regex.Replace(security.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase);
            List<Security> codeList = _mainContractSecutiry.FindAll(x => x.Code.ToString().Contains(kindNo));
            if (codeList == null || codeList.Count == 0)
            {
                // BadSecurity means no cached main contract shares this product's letters, which
                // is always the case before a load.
                return Security.BadSecurity;
            }
            else
            {
                foreach (var item in codeList)
                {
                    string securityStr = Regex.Replace(item.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase);
                    if (securityStr.Equals(kindNo))
                    {
                        return item;
                    }
                }
                return Security.BadSecurity;
            }
        }

        private readonly List<Security> _mainContractSecutiry = new List<Security>();
        private readonly Dictionary<string, Security> _mainindustryInfo = new Dictionary<string, Security>();
        private MaincontractInfo _maincontractInfoCache = null;
        private readonly Dictionary<string, Security> _maincontractNameDic = new Dictionary<string, Security>();
        private bool _isLoadedMaincontract = false;
        private readonly object _loadMaincontractLock = new object();

        private bool _isLoadedKind = false;
        private readonly object _loadKindLock = new object();

        private readonly JsonParser _jsonParser = new JsonParser();



    }

    public class JsonParser
    {
        /// <summary>
        /// Uses Json.NET default settings; the JSON text "null" yields null.
        /// </summary>
        public T getObjectClass<T>(string json) where T : class
        {
            T tmpEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            return tmpEntity;
        }
    }


    /// <summary>
    /// 主力合约对象
    /// </summary>
    public class MaincontractInfo
    {
        /// <summary>
        /// Order here matters: KindSecurity indexes into this list, and ParseInfoObjToSecurities
        /// keeps the first entry per maininfo.
        /// </summary>
        public IList<maincontractInfo> listitem { get; set; }
        public string successcode { get; set; }
        public string successmsg { get; set; }
    }

    public class maincontractInfo
    {
        public int id { get; set; }

        public string maincontract { get; set; }

        /// <summary>
        /// Group label; entries with equal values form one group in MainCompare and KindSecurity.
        /// </summary>
        public string maininfo { get; set; }
    }

    /// <summary>
    /// 合约种类对象
    /// </summary>
    public class KindInfo
    {
        public IList<kindInfo> listitem { get; set; }
        public string successcode { get; set; }
        public string successmsg { get; set; }
    }

    public class kindInfo
    {
        public int id { get; set; }
        public string market { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public int tradeunit { get; set; }
        public int bidunit { get; set; }
        public string priceunit { get; set; }
        public string unitname { get; set; }
        public double pricestep { get; set; }
    }

    /// <summary>
    /// Sort key for a contract. BigKind is the position of its group among distinct maininfo
    /// values, SmallKind is the index of its product's main-contract entry, and Num is the code
    /// with the type string removed.
    /// </summary>
    public class KindSecurity : IComparable<KindSecurity>
    {
        public Security CurSecurity = Security.BadSecurity;
        public KindSecurity(Security secutity, MaincontractInfo Info)
        {
            CurSecurity = secutity;

            string CurSecuStr = CurSecurity.Code.ToString();
            var tempstr = GetTypeStr(CurSecuStr);

            // Both sides go through GetTypeStr, so the market prefix and colon of maincontract
            // take part in the comparison.
            var maincontract = Info.listitem.FirstOrDefault(item => GetTypeStr(item.maincontract).Equals(tempstr));
            if (maincontract == null)
            {
                // Unmatched contracts keep BigKind 0 and SmallKind -100, so they sort before every
                // matched contract of group 0.
                SmallKind = -100;
                return;
            }
            SmallKind = Info.listitem.IndexOf(maincontract);
            // Distinct keeps the first item per maininfo in list order. With maininfo values A, A,
            // B, C, a contract in group B gets BigKind 1.
            BigKind = Info.listitem.Distinct(new MainCompare()).ToList().FindIndex(item => item.maininfo.Equals(maincontract.maininfo));
            // Removes the lower-cased type string from the raw code; with code "ab2305" and type
            // "ab", Num is "2305".
            Num = CurSecuStr.Replace(tempstr, "");
        }


        /// <summary>
        /// Removes colons, dashes and digits, then lower-cases and trims. A result longer than two
        /// characters is cut just before its first "l".
        /// </summary>
        public string GetTypeStr(string str)
        {
            string typeStr = Regex.Replace(str.Replace(":", "").Replace("-", ""), "[0-9]", "", RegexOptions.IgnoreCase).ToLower().Trim();
            if (typeStr.Length > 2 && typeStr.IndexOf("l") >= 0)
            {
                return typeStr.Substring(0, typeStr.IndexOf("l"));
            }
            return typeStr;
        }

        public int SmallKind { get; set; }
        public int BigKind { get; set; }
        public string Num { get; set; }


        /// <summary>
        /// Orders by BigKind, then SmallKind, then Num as a culture-aware string comparison, so
        /// "10" sorts before "9".
        /// </summary>
        public int CompareTo(KindSecurity other)
        {
            if (BigKind > other.BigKind)
            {
                return 1;
            }
            else if (BigKind < other.BigKind)
            {
                return -1;
            }
            else
            {
                if (SmallKind > other.SmallKind)
                {
                    return 1;
                }
                else if (SmallKind < other.SmallKind)
                {
                    return -1;
                }
                else
                {
                    return string.Compare(Num, other.Num);
                }
            }
        }
    }

    /// <summary>
    /// Treats entries as equal when their maininfo values match; the Distinct call in KindSecurity
    /// uses it.
    /// </summary>
    public class MainCompare : IEqualityComparer<maincontractInfo>
    {
        public bool Equals(maincontractInfo x, maincontractInfo y)
        {
            return x.maininfo == y.maininfo;
        }

        public int GetHashCode(maincontractInfo obj)
        {
            return 0;
        }
    }

    public static class FuturesHelps
    {
        /// <summary>
        /// Fetches every security of the block's market and then their names. Securities are
        /// grouped under the name left after trimming a suffix, in the order the realtime reply
        /// enumerates them.
        /// </summary>
        public static async Task<Dictionary<string, List<Security>>> RequestKindBarData(Block block)
        {
            
                Market market = null;
                // A block outside GetBlockMarket's cases leaves market null, which is passed on
                // unchanged.
                GetBlockMarket(block, ref market);
                MarketListReplyData reqCurrentDatas;
                if (block == Blocks.ShanghaiEngery)
                {
                    //上海能源标的名称编码乱序，url上传参数无法排序
                    DataResponseV2 dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type, SortOrder.ASC);
                    // This block is requested sorted by unusual_type instead of full_code. The
                    // reply is wrapped with the block's exchange id and the arguments 0 and 1024.
                    reqCurrentDatas = new MarketListReplyData(dataResponse, block.GetExchangeIdByBlock(),0, 1024);
                }
                else
                {
                    DataResponseV2 dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.full_code, SortOrder.ASC);
                    reqCurrentDatas = new MarketListReplyData(dataResponse);
                }

                IEnumerable<DataResponseV2> rspV2 = await DataCenter.Current.RequestRealtimeV2(reqCurrentDatas.securities, new List<QuoteField>() { QuoteFields.security_name });
                RealtimeReplyData realtimeReplyData = new RealtimeReplyData(rspV2);


                var it = realtimeReplyData.data.GetEnumerator();
                Dictionary<string, List<Security>> linkSecuritiesCache = new Dictionary<string, List<Security>>();
                while (it.MoveNext())
                {
                    string nameStr = it.Current.Value[QuoteFields.security_name].ValueAsString();
                    if (!string.IsNullOrEmpty(nameStr))
                    {
                        string nameTarget = string.Empty;
                        // Names containing any of these three markers lose their last two
                        // characters.
                        if (nameStr.Contains("连续") || nameStr.Contains("指数") || nameStr.Contains("主连") )
                        {
                            nameTarget = nameStr.Substring(0, nameStr.Length - 2);
                        }
                        else
                        {
                            if (nameStr.Length > 2)
                            {
                                // Names of three or four characters lose two, and longer ones lose
                                // four, so a six-character name keeps its first two.
                                if (nameStr.Length <= 4 && nameStr.Length > 2)
                                {
                                    nameTarget = nameStr.Substring(0, nameStr.Length - 2);
                                }
                                else
                                {
                                    nameTarget = nameStr.Substring(0, nameStr.Length - 4);
                                }

                            }
                            else
                            {
                                // Names of one or two characters are left out of every group.
                                continue;
                            }
                        }

                        if (linkSecuritiesCache.ContainsKey(nameTarget))
                        {
                            linkSecuritiesCache[nameTarget].Add(it.Current.Key);
                        }
                        else
                        {
                            // The first security for a name creates its list; later ones append,
                            // keeping reply order.
                            linkSecuritiesCache[nameTarget] = new List<Security>() { it.Current.Key };
                        }
                    }



                }
                return linkSecuritiesCache;
        }

        public static void GetBlockMarket(Block m_block, ref Market market)
        {
            // The Shanghai energy block maps to the same market as Shanghai futures, and a block
            // not listed here leaves market unchanged.
            if (m_block == Blocks.shang_futures)
            {
                market = Markets.ShangHaiFutures;
            }
            else if (m_block == Blocks.da_shang_futures)
            {
                market = Markets.DaLianFutures;
            }
            else if (m_block == Blocks.zheng_shang_futures)
            {
                market = Markets.ZhengZhouFutures;
            }
            else if (m_block == Blocks.ShanghaiEngery)
            {
                market = Markets.ShangHaiFutures;
            }
            else if (m_block == Blocks.GuangZhouFutures)
            {
                market = Markets.GuangZhouFutures;
            }
            else if (m_block == Blocks.HongKongFutures)
            {
                market = Markets.HongKongFutures;
            }
            else if (m_block == Blocks.HongKongFuturesIndex)
            {
                market = Markets.HongKongFuturesIndex;
            }
            else if (m_block == Blocks.HongKongFuturesInterestRate)
            {
                market = Markets.HongKongFuturesInterestRate;
            }
            else if (m_block == Blocks.HongKongFuturesStock)
            {
                market = Markets.HongKongFuturesStock;
            }
            else if (m_block == Blocks.HongKongFuturesOtherMarket)
            {
                market = Markets.HongKongFuturesOtherMarket;
            }
        }
    }
}
