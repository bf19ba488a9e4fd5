/*
 * Loads, caches and answers queries about main futures contracts and about the industry tab
 * grouping of varieties. Both are fetched as JSON from a web service and deserialized into the
 * data classes at the bottom. One shared instance holds two lists and a dictionary, and each load
 * path has its own flag and lock so that only the first caller fetches. A failed fetch clears its
 * flag so that a later call retries. Contract lookups read the cached list directly, so a load
 * must have finished first; before that, IsMainContract returns false and GetMainSecurity returns
 * BadSecurity.
 */
using Privotec.Core.Protocols;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DrabeTia.Page
{
    /// <summary>
    /// 主力合约相关逻辑管理类
    /// </summary>
    public class MainContractClass
    {
        #region Singleton
        private static MainContractClass _instance;

        public MainContractClass()
        {
        }

        /// <summary>
        /// Creates the shared instance on the first call. The constructor is public, so any
        /// instance created separately keeps its own caches.
        /// </summary>
        public static MainContractClass Getinstance()
        {
            _instance ??= new MainContractClass();
            return _instance;
        }

        #endregion Singleton

        #region Methods

        /// <summary>
        /// 强制重新加载主力合约数据
        /// </summary>
        /// <returns></returns>
        public async Task<List<Privotec.Core.Security>> GetLastestMainContractSecutiry()
        {
            // Clears both the contract list and the industry tab names, then resets both flags so
            // each loader fetches again instead of returning early. Only
            // GetIndustryVarietyInfo refills the tab names, and this reload does not call it.
            _mainContractSecutiry.Clear();
            _mainindustryInfo.Clear();
            lock (_loadIndustryVarietyLock)
            {
                _isLoadedIndustryVariety = false;
            }
            _isLoadedMaincontract = false;

            await GetMainContractInfo();
            // Returns the cached list object itself, so callers see later reloads and any change
            // they make alters the cache.
            return _mainContractSecutiry;
        }

        /// <summary>
        /// 引用缓存中已加载的主力合约数据
        /// </summary>
        /// <returns></returns>
        public async Task<List<Privotec.Core.Security>> GetCacheMainContractSecutiry()
        {
            // Loads only while the list is empty. If the flag is already set, whether by a
            // successful load with zero entries or by a load still running, the inner call returns
            // at once and the list comes back as it is.
            if (_mainContractSecutiry.Count == 0)
            {
                await GetMainContractInfo();
            }

            return _mainContractSecutiry;
        }

        /// <summary>
        /// 获取行业分类列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetMainIndustryInfo()
        {
            return _mainindustryInfo;
        }

        public async Task<Dictionary<string, List<string>>> GetMainIndustryToVarietyAsync()
        {
            // Fetches only until a fetch has started and not failed; later calls return the same
            // cached dictionary.
            await GetIndustryVarietyInfo();

            return _mainIndustryVariety;
        }
        #endregion Methods

        #region members
        private readonly List<Privotec.Core.Security> _mainContractSecutiry = new();

        private readonly List<string> _mainindustryInfo = new();
        private readonly Dictionary<string, List<string>> _mainIndustryVariety = new();
        /// <summary>
        /// Set before the fetch starts, so concurrent callers skip the fetch rather than wait for
        /// it. Only a failure, an answer with nothing to load, or GetLastestMainContractSecutiry
        /// resets it.
        /// </summary>
        private bool _isLoadedMaincontract = false;
        private readonly object _loadMaincontractLock = new();
        private bool _isLoadedIndustryVariety = false;
        private readonly object _loadIndustryVarietyLock = new();
        #endregion members

        #region UtilsMethods
        /// <summary>
        /// 获取主力合约数据
        /// </summary>
        private async Task GetMainContractInfo()
        {
            // The flag is checked and set inside the lock, but the await runs outside it, because
            // C# does not allow an await inside a lock block.
            lock (_loadMaincontractLock)
            {
                if (_isLoadedMaincontract)
                {
                    return;
                }
                _isLoadedMaincontract = true;
            }
            var kindStr = string.Empty;
            try
            {
                kindStr = await Privotec.Core.Globals.HttpGetStringAsync("https://ftapi.futures.example/futgwapi/api/market/v1/contract/getMainContractList", false);
                Logger.Info("加载主力合约:" + kindStr);
                // DeserializeObject can return null, for example for an empty body;
                // ParseInfoObjToSecurities checks for that before reading.
                var mainContractInfo = JsonConvert.DeserializeObject<MaincontractInfo>(kindStr);
                ParseInfoObjToSecurities(mainContractInfo);
            }
            catch (Exception e)
            {
                lock (_loadMaincontractLock)
                {
                    // Clearing the flag under the same lock lets the next caller retry the fetch.
                    _isLoadedMaincontract = false;
                }
                Logger.Info($"主力合约加载失败:{e.Message}\n{e.StackTrace}");
            }
        }

        private async Task GetIndustryVarietyInfo()
        {
            lock (_loadIndustryVarietyLock)
            {
                if (_isLoadedIndustryVariety)
                {
                    return;
                }
                _isLoadedIndustryVariety = true;
            }

            try
            {
                var rspStr = await Privotec.Core.Globals.HttpGetStringAsync("https://ftapi.futures.example/futgwapi/api/data/quote_tab/v1/config?type=domestic", false);
                // Null JSON values are skipped and missing members keep their type default, so a
                // contract without sorts gets order 0.
                var industryClassInfo = JsonConvert.DeserializeObject<IndustryClass>(rspStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate }) ;
                // Only a response code of 0 that carries a tab list is used; otherwise the cache
                // stays as it was and the flag is cleared, so that a later call retries.
                if (industryClassInfo?.code == 0 && industryClassInfo?.data?.TabList != null)
                {
                    _mainIndustryVariety.Clear();

                    foreach (var item in industryClassInfo.data.TabList )
                    {
                        // Only tabs grouped by the plate dimension become industries. Each tab
                        // name is added to the name list once, even across repeated loads.
                        if (item.GroupDimension == "plate")
                        {
                            var tabName = item.TabName;
                            if (!_mainindustryInfo.Contains(tabName))
                            {
                                _mainindustryInfo.Add(tabName);
                            }

                            // Groups contract codes by sort number so that they can be flattened
                            // in ascending order, while contracts sharing a number keep response
                            // order; for example, sorts 2:a, 1:b, 2:c give b, a, c.
                            SortedDictionary<int, List<string>> dicOrderToContract = new SortedDictionary<int, List<string>>();
                            foreach (var contractItem in item.ContractMap?.VarietyContracts ?? new List<Contract>())
                            {
                                var contract = contractItem.ContractCode;
                                var orderNo = contractItem.Sorts;

                                if (dicOrderToContract.TryGetValue(orderNo, out List<string>? value))
                                {
                                    value.Add(contract);
                                }
                                else
                                {
                                    dicOrderToContract[orderNo] = new List<string> { contract };
                                }
                            }

                            // A tab with no variety contracts still appears in the industry name
                            // list but gets no dictionary entry.
                            if (dicOrderToContract.Count > 0)
                            {
                                _mainIndustryVariety[tabName] = dicOrderToContract.SelectMany( pair => pair.Value).ToList() ;
                            }
                        }
                    }

                }
                else
                {
                    lock (_loadIndustryVarietyLock)
                    {
                        _isLoadedIndustryVariety = false;
                    }
                }

            }
            catch (Exception e)
            {
                lock(_loadIndustryVarietyLock)
                {
                    _isLoadedIndustryVariety = false;
                }
                Logger.Info($"行业分类加载失败:{e.Message}\n{e.StackTrace}");
            }
        }

        private void ParseInfoObjToSecurities(MaincontractInfo mainContractInfo)
        {
            // Entries are added only when the response code is 0 and a result list is present. New
            // entries replace existing ones, so overlapping loads do not duplicate them. Any other
            // answer clears the flag, so that a later call retries.
            if (mainContractInfo != null && mainContractInfo.code == 0 && mainContractInfo?.data?.result != null)
            {
                lock (_loadMaincontractLock)
                {
                    _mainContractSecutiry.Clear();
                    foreach (var item in mainContractInfo.data.result)
                    {
                        _mainContractSecutiry.Add(new(item.market, item.contractCode));
                    }
                }
            }
            else
            {
                lock (_loadMaincontractLock)
                {
                    _isLoadedMaincontract = false;
                }
            }
        }

        /// <summary>
        /// 判断是否是主力合约
        /// </summary>
        public bool IsMainContract(Privotec.Core.Security security)
        {
            // List.Contains compares with Security's own Equals, so the result depends on how
            // Security compares two values.
            return _mainContractSecutiry.Contains(security);
        }

        /// <summary>
        /// 返回对应的主力合约
        /// </summary>
        public Privotec.Core.Security GetMainSecurity(Privotec.Core.Security security)
        {
            // The variety prefix is the code with every digit removed; for example, rb2410 gives
            // rb.
            var kindNo = Regex.Replace(security.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase);
            // This substring match only narrows the candidates: for the prefix a it also picks up
            // ag2412, which the exact comparison below rejects.
            var securities = _mainContractSecutiry.FindAll(x => x.Code.ToString().Contains(kindNo));
            if (securities == null || securities.Count == 0)
            {
                return (Privotec.Core.Security.BadSecurity);
            }
            foreach (var item in securities)
            {
                var mainKindno = Regex.Replace(item.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase);
                // Exact, case-sensitive comparison of the digit-free codes; the first match in
                // cached list order is returned.
                if (mainKindno.Equals(kindNo))
                {
                    return (item);
                }
            }
            return (Privotec.Core.Security.BadSecurity);
        }
        #endregion UtilsMethods
    }


    #region DataStructs
    #region MaincontractInfo

    /// <summary>
    /// Shape of the main contract list response. The parsing above treats code 0 as success.
    /// </summary>
    public class MaincontractInfo
    {
        public MaincontractResult data { get; set; }

        public int code { get; set; }

        public string msg { get; set; }
    }

    public class MaincontractResult
    {
        public List<MaincontractItemInfo> result { get; set; }
    }

    public class MaincontractItemInfo
    {
        public string contractCode { get; set; }

        public string market { get; set; }

    }

    #endregion MaincontractInfo

    #region IndustryClass

    /// <summary>
    /// Shape of the industry tab configuration response. Attributes map snake_case JSON keys to the
    /// properties, and the loader above reads only the code, TabName, GroupDimension and each
    /// variety contract's code and sort.
    /// </summary>
    public class IndustryClass
    {
        public int code { get; set; }

        public string msg { get; set; }

        public IndustryClassData data { get; set; }
    }

    public class IndustryClassData
    {
        [JsonProperty("tab_list")]
        public List<IndustryClassResultItem> TabList { get; set; }
    }

    public class IndustryClassResultItem
    {
        [JsonProperty("sorts")]
        public int Sorts { get; set; }

        [JsonProperty("tab_name")]
        public string TabName { get; set; }

        [JsonProperty("class_option")]
        public string ClassOption { get; set; }

        [JsonProperty("group_option")]
        public string GroupOption { get; set; }

        [JsonProperty("group_dimension")]
        public string GroupDimension { get; set; }

        [JsonProperty("point_sign")]
        public string PointSign { get; set; }

        [JsonProperty("contract_map")]
        public ContractMapItem ContractMap { get; set; }
    }

    public class ContractMapItem
    {
        [JsonProperty("index")]
        public List<Contract> IndexContracts { get; set; }

        [JsonProperty("variety")]
        public List<Contract> VarietyContracts { get; set; }
    }

    public class Contract
    {
        [JsonProperty("market")]
        public string Market { get; set; }

        [JsonProperty("contract")]
        public string ContractCode { get; set; }

        [JsonProperty("sorts")]
        public int Sorts { get; set; }

        [JsonProperty("contract_name")]
        public string ContractName { get; set; }

        [JsonProperty("contract_type")]
        public string ContractType { get; set; }
    }
    #endregion IndustryClass


    #endregion DataStructs
}
