/*
 * Serves page-side calls that share the signature (instance, parameters, count) and return a task
 * of object. The calls look up securities by keyword, show a pointer context menu that adds
 * securities to an existing or new block, open URLs in a new browser window, and report account
 * and version facts. AddStockToBlock gets its menu from BuildBlockMenuItems, whose items carry
 * their data in Tag for the two click handlers to read back. FilterStock turns a JSON request into
 * a server query, narrows the reply with the predicates in _filterFuncs and the prefixes in
 * JianXie, and returns a JSON string. AddStockToBlock, OpenUrl, OpenUrl2 and FilterStock catch
 * exceptions, log them, and return false, "failed" or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using CefNet.Avalonia.PrivotecCef;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.UI.Avalonia;
using DrabeTia.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrabeTia.Page.BrowserAPI
{
    public class SecurityCompareSetting : IEqualityComparer<Security>
    {
        public bool Equals(Security x, Security y)
        {
            // Any null operand makes the pair unequal, even when both are null, so nulls never
            // match each other.
            if (x == null || y == null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public int GetHashCode([System.Diagnostics.CodeAnalysis.DisallowNull] Security obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.GetHashCode();
        }
    }

    public class Util
    {
        public static async Task<object> GetCustomBlockIDByQuery(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                if (string.IsNullOrEmpty(objParams[0].ToString()))
                {
                }
            }
            catch (Exception e)
            {

            }
            return 1;
        }

        public class CodeListItemWrapper
        {
            [JsonProperty("Item")]
            public CodeListItem Item { get; set; }

            [JsonProperty("Market")]
            public Market Market { get; set; }
        }

        public class ElfBase
        {
            [JsonProperty("stock")]
            public string stock { get; set; }

            [JsonProperty("showcode")]
            public string showcode { get; set; }

            [JsonProperty("name")]
            public string name { get; set; }

            [JsonProperty("py")]
            public string py { get; set; }

            [JsonProperty("pyjc")]
            public string pyjc { get; set; }
        }

        public class ElfWithMarket : ElfBase
        {
            [JsonProperty("market")]
            public string market { get; set; }
        }

        /// <summary>
        /// Each entry takes the predicate built so far and returns one that also accepts items in
        /// its own stock class. Folding the selected entries over a start of it =&gt; false yields
        /// an OR of those classes.
        /// </summary>
        private static Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> _filterFuncs = new Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>
        {
            ["0"] = (func) => (it) => func(it) || it.Market.CanSupportLeadIndex(),
            ["1"] = (func) => (it) => func(it) || it.Market.IsOneOfShanghaiShenzhenStockA(),
            ["2"] = (func) => (it) => func(it) || it.Market.IsOneOfStockB(),
            ["3"] = (func) => (it) => func(it) || it.Market.IsOneofBonds(),
            ["4"] = (func) => (it) => func(it) || it.Market.IsOneOfFund(),
        };

        /// <summary>
        /// Maps a market to the two-letter prefix the market-scoped search expects. FilterStock
        /// silently drops any market not listed here.
        /// </summary>
        private static Dictionary<Market, string> JianXie = new Dictionary<Market, string>
        {
            [Markets.ShanghaiStockA] = "SH",
            [Markets.ShanghaiStockB] = "SH",
            [Markets.ShanghaiFund] = "SH",
            [Markets.ShanghaiRisk] = "SH",
            [Markets.ShanghaiIndex] = "SH",
            [Markets.ShanghaiBond] = "SH",
            [Markets.ShenzhenStockA] = "SZ",
            [Markets.ShenzhenStockB] = "SZ",
            [Markets.ShenzhenIndex] = "SZ",
            [Markets.ShenzhenFund] = "SZ",
            [Markets.ShenzhenBond] = "SZ",
            [Markets.JalsavanIndex] = "RF"
        };



        public static async Task<object> AddStockToBlock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                // The first parameter must be a JSON object, and the instance must be the browser
                // hosting the page. Without either, the call returns false before anything else
                // runs.
                var jToken = objParams[0] as JToken;
                var browser = pInstance as CefNet.Avalonia.PrivotecCef.HxCefBrowser;
                if (jToken == null || browser == null)
                {
                    return false;
                }
                List<Code> jsCodeList = new List<Code>();
                List<Market> jsMarketList = new List<Market>();
                List<Security> securities = new List<Security>();

                var stocklist = jToken["stocklist"];
                var marketlist = jToken["marketlist"];

                // A key that is present but empty stops the call with false. A missing key just
                // leaves its list empty.
                if (stocklist != null)
                {
                    string tmp = stocklist.ToString();
                    if (string.IsNullOrEmpty(tmp))
                    {
                        return false;
                    }
                    // Empty segments are skipped, so "A||B" gives two codes.
                    foreach (var c in tmp.Split('|'))
                    {
                        if (!string.IsNullOrEmpty(c))
                        {
                            jsCodeList.Add(new Code(c));
                        }
                    }
                }

                if (marketlist != null)
                {
                    string tmp = marketlist.ToString();
                    if (string.IsNullOrEmpty(tmp))
                    {
                        return false;
                    }
                    foreach (var m in tmp.Split('|'))
                    {
                        if (!string.IsNullOrEmpty(m))
                        {
                            jsMarketList.Add(Market.Parse(m));
                        }
                    }
                }

                // Codes and markets are paired by position, so both lists must have the same
                // length. For example, two codes and one market yield no securities, and the
                // method falls through to return false.
                if (jsCodeList.Count == jsMarketList.Count)
                {
                    for (int i = 0; i < jsCodeList.Count; i++)
                    {
                        // The security string is the market text followed directly by the code
                        // text.
                        Security security = Security.FromString(jsMarketList[i].ToString() + jsCodeList[i].ToString());
                        securities.Add(security);
                    }
                }

                if (securities.Count > 0)
                {
                    // A new menu replaces any earlier browser context menu on each call. It opens
                    // at the mouse pointer.
                    ContextMenu menu = new ContextMenu();
                    menu.PlacementMode = PlacementMode.Pointer;
                    menu.Items = BuildBlockMenuItems(securities);
                    browser.ContextMenu = menu;
                    browser.ContextMenu.Open();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString(), true);
            }
            return false;
        }

        /// <summary>
        /// Builds one menu item per existing block, then a separator, then a "new block" item. The
        /// separator is added only when at least one block item exists, so the menu never starts
        /// with a separator.
        /// </summary>
        internal static List<object> BuildBlockMenuItems(List<Security> securities)
        {
            var list = new List<object>();
            foreach (var item in BlockManager.Instance.AllBlocks())
            {
                var m = new MenuItem();
                // All block items share the same securities list instance. Tag holds a (block
                // item, securities) tuple, which OnAddToBlockClick checks by type.
                m.Tag = (item, securities);
                m.Header = item.Block.name;
                m.Click += OnAddToBlockClick;
                list.Add(m);
            }

            var separator = new Separator { Height = 1, Margin = new Thickness(0, 2, 0, 2) };

            var newBlockMenuItem = new MenuItem();
            // This Tag holds only the list. The tuple-versus-list type tells the two click
            // handlers apart.
            newBlockMenuItem.Tag = securities;
            newBlockMenuItem.Header = "新建板块";
            newBlockMenuItem.Click += OnNewBlockClick;
            if (list.Count > 0)
            {
                list.Add(separator);
            }

            list.Add(newBlockMenuItem);
            return list;
        }

        internal static void OnAddToBlockClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            {
                if (sender is MenuItem menuItem)
                {
                    var pair = menuItem.Tag;
                    // Clicks on items whose Tag is not exactly this tuple type are ignored.
                    if (pair is ValueTuple<BlockStockItem, List<Security>>)
                    {
                        var tmp = ((BlockStockItem, List<Security>))pair;
                        BlockManager.Instance.AddSecurityToBlock(tmp.Item1.Block, tmp.Item2, true);
                    }
                }
            }
        }
        /// <summary>
        /// This handler is async void, so it is fire-and-forget from the click event. It must
        /// return on every path without needing a caller to await it.
        /// </summary>
        internal static async void OnNewBlockClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            {
                if (sender is MenuItem menuItem)
                {
                    var obj = menuItem.Tag;
                    if (obj is List<Security> securities)
                    {
                        var blockManager = BlockManager.Instance;
                        // GetNextBlock returns null when no more blocks can be created. The user
                        // then gets a limit prompt and nothing is added.
                        var block = blockManager.GetNextBlock();
                        if (block == null)
                        {
                            await MessageBox.ShowPromptBox("创建板块数量已达上限", null, null);
                            return;
                        }
                        var editBlockWin = new EditBlock();
                        // The dialog opens with the proposed block's name and is owned by the
                        // desktop main window. IsValidName vets each entered name, and the
                        // callback receives the outcome and final name.
                        editBlockWin.ShowDialog(block.name, (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow, name => blockManager.IsValidName(name), (isOk, name) =>
                        {
                            if (isOk)
                            {
                                // The new block keeps the reserved id but takes the user's name.
                                // It must be registered with AddBlock before securities can be
                                // added to it.
                                block = new Block(block.id, name);
                                blockManager.AddBlock(block);
                                blockManager.AddSecurityToBlock(block, securities, true);
                            }
                        });
                    }
                }
            }
        }

        public static async Task<object> IsGuestAccount(object pInstance, object[] objParams, int paramCount)
        {
            var account = DataCenter.Current.UserToken.Info.Account;
            bool isGuest = false;
            // The length test is strict, so an account that is exactly the 9-character prefix is
            // not a guest. For example, "thsguest_1" (10 characters) is a guest and "thsguest_" is
            // not.
            if (account.Length > 9)
            {
                if (account.Substring(0, 9).Equals("thsguest_"))
                {
                    isGuest = true;
                }
                else
                {
                    isGuest = false;
                }
            }
            else
            {
                isGuest = false;
            }
            return await Task.FromResult(isGuest);
        }

        public static async Task<object> OpenUrl2(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                 // Reads the "url" property of a JSON object parameter. It opens a 950 by 700
                 // browser window that gets a fresh page API object, so the new page can call the
                 // same API.
                 var cefWin = BrowserCommand.OpenUrlInCef((objParams[0] as JToken)["url"].ToString(), Page.BrowserAPI.PageAPI.PageApiObject.GetObject(),
                950,700,true,true,true,true, null);
                 cefWin.Background = Brushes.White;
               return await Task.FromResult("success");
            }
            catch (Exception e)
            {
                Logger.Error("Util.OpenUrl2 Exception: " + e.ToString(), true);
                return await Task.FromResult("failed");
            }

        }


        public static async Task<object> OpenUrl(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                // Here the whole first parameter is taken as the URL text, not a "url" property as
                // in OpenUrl2.
                var url = (objParams[0] as JToken).ToString();
                if (string.IsNullOrEmpty(url))
                {
                    return await Task.FromResult("failed");
                }
                else
                {
                    var cefWin = BrowserCommand.OpenUrlInCef(url, Page.BrowserAPI.PageAPI.PageApiObject.GetObject(),
                950,700,true,true,true,true, null);
                    cefWin.Background = Brushes.White;
                    return await Task.FromResult("success");
                }
            }
            catch (Exception e)
            {
                Logger.Error("Util.OpenUrl Exception: " + e.ToString(), true);
                return await Task.FromResult("failed");
            }
        }

        public static async Task<object> GetHxVer(object pInstance, object[] objParams, int paramCount)
        {
            // Returns a fixed version string whatever the arguments are.
            return await Task.FromResult("ver9.60.80.");
        }

        public static async Task<object> FilterStock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                var jToken = objParams[0] as JToken;
                if (jToken == null)
                {
                    return string.Empty;
                }

                // 查询字符串
                string filterStr = jToken.Value<string>("filter");

                // 匹配后返回的最大对象个数
                //1.目前后台接口没有限制最大数量，默认全部返回，考虑到应用场景不会续查，这个字段实际上被忽略了。当前查询返回也不会按市场分块返回。
                int count = jToken.Value<int>("count");
                // When true, each result also carries its market's old numeric id.
                bool retmarket = jToken.Value<bool>("retmarket");

                //0-大盘
                //1-沪深A股
                //2-沪深B股
                //3-债券
                //4-基金
                string stockClassStr = jToken.Value<string>("stockclass");

                // 市场id列表，仅支持旧格式的市场ID，支持多个,为空表示全部市场
                var marketsJToken = jToken["markets"];
                var marketIds = new List<string>();
                var stockClassList = new List<string>();

                // The markets value may be a comma-separated string or a JSON array. A present but
                // empty string ends the call with an empty result, while a missing key means all
                // markets.
                if (marketsJToken != null)
                {
                    if (marketsJToken.Type == JTokenType.String)
                    {
                        string marketsStr = marketsJToken.Value<string>();
                        if (string.IsNullOrEmpty(marketsStr))
                        {
                            return string.Empty;
                        }
                        // The string pieces are not trimmed, unlike the stock class list below.
                        marketIds.AddRange(marketsStr.Split(","));
                    }
                    else
                    {
                        // Each array element is converted with ToString, so numbers and strings
                        // are both accepted.
                        var ids = marketsJToken.ToObject<List<object>>().ConvertAll(item => item.ToString());
                        marketIds.AddRange(ids);
                    }
                }

                if (!string.IsNullOrEmpty(stockClassStr))
                {
                    var stockClasses = stockClassStr.Split(",").Select(item => item.Trim());
                    stockClassList.AddRange(stockClasses);
                }

                List<CodeListItem> ret = null;
                string output = string.Empty;

                if (marketIds.Any())
                {
                    // Each old id is parsed as a 16-bit integer, turned into a market and mapped
                    // to its JianXie prefix. Unknown markets are dropped. A non-numeric id throws,
                    // and the catch below turns that into an empty result. Duplicates remain: two
                    // ids whose markets both map to SH join to "SH,SH".
                    var markets = marketIds
                        .Select(item =>
                        {
                            JianXie.TryGetValue(Market.ParseFromOldID(Convert.ToInt16(item)), out var ret);
                            return ret;
                        })
                        .Where(item => !string.IsNullOrEmpty(item));
                    var responseObj = (await DataCenter.Current.RequestQuerySecuritiesWithMarketV2(filterStr, string.Join(",", markets)));
                    var tmpReply = new CodeListReplyData(responseObj);
                    ret = tmpReply.data;
                }
                else
                {

                    // Without market scoping, the plain keyword query goes through the
                    // sliding-window limiter. A null response is treated as no result.
                    Func<Task<DataResponseV2>> requestFunc = () => DataCenter.Current.RequestQuerySecuritiesV2(filterStr);
                    var responseObj = await Privotec.Sdk.Misc.SlidingController.KeywordWindowLimiter.CallAsync(requestFunc);
                    if (responseObj == null)
                    {
                        return string.Empty;
                    }

                    var reply = new CodeListReplyData(responseObj);
                    ret = reply.data;
                }

                // Market.Parse runs lazily, per item, only when the sequence is finally enumerated
                // during serialization.
                var result = ret.Select(it => new CodeListItemWrapper
                {
                    Item = it,
                    Market = Market.Parse(it.market_str)
                });
                // 根据股票类型过滤
                if (!string.IsNullOrEmpty(stockClassStr))
                {
                    var filterFuncs = new List<Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>();
                    foreach (var key in stockClassList)
                    {
                        // Unknown class keys are skipped. If no key matches, the fold leaves it =>
                        // false and the result is empty.
                        if (_filterFuncs.TryGetValue(key, out var func))
                        {
                            filterFuncs.Add(func);
                        }
                    }
                    // For example, stockclass "1,3" folds into false ||
                    // IsOneOfShanghaiShenzhenStockA || IsOneofBonds.
                    Func<CodeListItemWrapper, bool> filterFunc = it => false;
                    foreach (var kv in filterFuncs)
                    {
                        filterFunc = kv(filterFunc);
                    }

                    result = result.Where(it => filterFunc(it));
                }

                // At most ten matches are returned, whatever the requested count.
                result = result.Take(10);
                if (retmarket)
                {
                    // Both output shapes fill pyjc and stock with the same code, and py is always
                    // empty.
                    output = JsonConvert.SerializeObject(result.Select(item => new ElfWithMarket
                    {
                        market = item.Market.Info.OldID.ToString(),
                        name = item.Item.name,
                        py = string.Empty,
                        pyjc = item.Item.code,
                        showcode = item.Item.code_display,
                        stock = item.Item.code
                    }));
                }
                else
                {
                    output = JsonConvert.SerializeObject(result.Select(item => new ElfBase
                    {
                        name = item.Item.name,
                        py = string.Empty,
                        pyjc = item.Item.code,
                        showcode = item.Item.code_display,
                        stock = item.Item.code
                    }));
                }
                return output;

            }
            catch (Exception e)
            {
                Logger.Error("Util.FilterStock exception:" + e.ToString(), true);
                return string.Empty;
            }
        }
    }
}
