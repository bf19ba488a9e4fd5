/*
 * Static handlers for calls made from browser pages, each taking the calling instance, a parameter
 * array and a count, and returning a Task of object. AddStockToBlock pairs pipe-separated codes
 * and markets into securities and opens a context menu at the pointer. That menu is built by
 * 构架全局右击菜单, and its items add the securities to an existing block or create a new one through
 * CreateBlock. FilterStock runs a securities query, optionally limited to markets mapped through
 * JianXie, and narrows the rows by stock class with the chained _filterFuncs. It returns the rows
 * as a JSON array. Failures are logged and reported as false, "failed" or an empty string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Avalonia.Controls;
using CefNet.Avalonia.PrivotecCef;
using Privotec;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.Widgets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Privotec.Sdk;
using Avalonia.Collections;

namespace DrabeTia.Page.BrowserAPI
{
    public class Util
    {
        public static async Task<object> GetCustomBlockIDByQuery(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                string blockid = objParams[0].ToString();
            }
            catch(Exception e)
            {

            }
            return await Task.FromResult(1);
        }

        /// <summary>
        /// Expects pInstance to be the HxCefBrowser that hosts the menu and objParams[0] to be a
        /// JSON object with "stocklist" and "marketlist" strings; resolves to true only when a menu
        /// was shown.
        /// </summary>
        public static async Task<object> AddStockToBlock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                JToken jsonParam = objParams[0] as JToken;
                HxCefBrowser cb = pInstance as HxCefBrowser;
                if (jsonParam == null || cb == null)
                {
                    return await Task.FromResult(false);
                }
                
                List<Code> listCode = new List<Code>();
                List<Market> listMarket = new List<Market>();
                List<Security> listSecurity = new List<Security>();

                
                var stockListJToken = jsonParam["stocklist"];
                var marketListJToken = jsonParam["marketlist"];

                // A key that is present but empty ends the call with false; an absent key just
                // leaves its list empty.
                if (stockListJToken != null)
                {
                    var stocklistStr = stockListJToken.ToString();
                    if (string.IsNullOrEmpty(stocklistStr))
                    {
                        return await Task.FromResult(false);
                    }

                    // Empty segments are skipped, so "600000||000001|" yields two codes.
                    string[] strstocklist = stocklistStr.Split('|');
                    for (int i = 0; i < strstocklist.Length; i++)
                    {
                        string strStockItem = strstocklist[i];
                        if (string.IsNullOrEmpty(strStockItem))
                            continue;

                        Code code = new Code(strStockItem);
                        listCode.Add(code);
                    }
                }

                if (marketListJToken != null)
                {
                    var marketListStr = marketListJToken.ToString();
                    if (string.IsNullOrEmpty(marketListStr))
                    {
                        return await Task.FromResult(false);
                    }

                    string[] strmarketlist = marketListStr.Split('|');
                    for (int i = 0; i < strmarketlist.Length; i++)
                    {
                        string strMarketItem = strmarketlist[i];
                        if (string.IsNullOrEmpty(strMarketItem))
                            continue;

                        listMarket.Add(Market.Parse(strMarketItem));
                    }
                }

                // Codes and markets pair by position: the i-th market string followed by the i-th
                // code string is parsed as one security. When the counts differ nothing is paired,
                // listSecurity stays empty and the call resolves to false.
                if (listCode.Count == listMarket.Count)
                {
                    for (int i = 0; i < listCode.Count; i++)
                    {
                        Security security = Security.FromString(listMarket[i].ToString() + listCode[i].ToString());
                        listSecurity.Add(security);
                    }
                }

                if (listSecurity.Count > 0)
                {
                    // The new menu replaces any menu already set on the browser and opens at the
                    // pointer.
                    ContextMenu menu = new ContextMenu
                    {
                        Classes = { "DarkTheme" },
                        Placement = PlacementMode.Pointer,
                        ItemsSource = 构架全局右击菜单(listSecurity)
                    };
                    
                    cb.ContextMenu = menu;
                    cb.ContextMenu.Open();

                    return await Task.FromResult(true);
                }
            }
            catch (Exception e)
            {
                // Parse errors from Code, Market.Parse or Security.FromString are caught here, and
                // the call ends as false.
                Privotec.Core.Protocols.Logger.Error(e.ToString());
            }

            return await Task.FromResult(false);
        }

        public static Task<object> GetHxVer(object pInstance, object[] objParams, int paramCount)
        {
            return Task.FromResult<object>("ver9.60.80.");
        }


        /// <summary>
        /// Reads the address from the "url" property of the parameter object, unlike OpenUrl, which
        /// takes the whole token as the address.
        /// </summary>
        public static async Task<object> OpenUrl2(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                JToken jsonParam = (JToken)objParams[0];
                var url = jsonParam["url"].ToString();

                // Passes a new page API object from PageApiObject.GetObject to the opened window.
                // A missing "url" key makes the indexer return null, so ToString throws, and the
                // catch reports "failed".
                var webbrowser = BrowserCommand.OpenUrlInCef(url, PageAPI.PageApiObject.GetObject(), 950, 700, true, true, true);
                webbrowser.Background = Avalonia.Media.Brushes.White;
                
            }
            catch (Exception e)
            {
                Logger.Error("Util.OpenUrl2 Exception: " + e.ToString()); 
                return await Task.FromResult<string>("failed");               
            }

            return await Task.FromResult<string>("success");
        }

        public static async Task<object> OpenUrl(object pInstance, object[] objParams, int paramCount)
        {
            try
            {
                JToken jsonParam = (JToken)objParams[0];

                // For a JSON string value ToString gives the bare text, so the parameter is
                // expected to be the address itself.
                var url = jsonParam.ToString();

                if (string.IsNullOrEmpty(url))
                    return await Task.FromResult<string>("failed");

                var webbrowser = BrowserCommand.OpenUrlInCef(url, PageAPI.PageApiObject.GetObject(), 950, 700, true, true, true);
                webbrowser.Background = Avalonia.Media.Brushes.White;
            }
            catch (Exception e)
            {
                Logger.Error("Util.OpenUrl Exception: " + e.ToString());
                return await Task.FromResult<string>("failed");
            }

            return await Task.FromResult<string>("success");
        }

        public static async Task<object> IsGuestAccount(object pInstance, object[] objParams, int paramCount)
        {
            // A guest account is a name longer than the nine-character prefix that starts with it,
            // compared case-sensitively; a name equal to "thsguest_" alone counts as a regular
            // account.
            var userName = DataCenter.Current.UserToken.Info.Account;
            var isGuest = false;
            if (userName.Length <= 9)
                isGuest = false;
            else
            {
                var strPrefix = userName.Substring(0, 9);
                if (strPrefix.Equals("thsguest_"))
                    isGuest = true;
            }

            return await Task.FromResult<bool>(isGuest);
        }
        /// <summary>
        /// Each entry takes the predicate built so far and returns one that also accepts rows of
        /// its market group, so applying entries in turn ORs the groups together; keys are the
        /// stockclass values a page sends.
        /// </summary>
        static Dictionary<String, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>> _filterFuncs = new Dictionary<string, Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>>>()
        {
            { "0", (Func<CodeListItemWrapper, bool> func) => it => func(it) || it.Market.CanSupportLeadIndex() }, //指数
            { "1", (Func<CodeListItemWrapper, bool> func) => it => func(it) || it.Market.IsOneOfShanghaiShenzhenStockA() }, //股票
            { "2", (Func<CodeListItemWrapper, bool> func) => it => func(it) || it.Market.IsOneOfStockB() }, //B股
            { "3", (Func<CodeListItemWrapper, bool> func) => it => func(it) || it.Market.IsOneofBonds() }, //债券
            { "4", (Func<CodeListItemWrapper, bool> func) => it => func(it) || it.Market.IsOneOfFund() } //基金
        };
        /// <summary>
        /// Parameter object fields: "filter" is the query text, "count" caps the rows and
        /// "retmarket" adds each row's market id. "stockclass" is a comma list of _filterFuncs
        /// keys, and "markets" is a comma string or a JSON array of market ids. Resolves to a JSON
        /// array string, or to an empty string on bad input or error.
        /// </summary>
        public static async Task<object> FilterStock(object pInstance, object[] objParams, int paramCount)
        {
            try
            {

                JToken jsonParam = objParams[0] as JToken;
                if (jsonParam == null)
                {
                    return String.Empty;
                }

                var filterStr = jsonParam.Value<string>("filter");
                var count = jsonParam.Value<int>("count");
                var retmarket = jsonParam.Value<bool>("retmarket");

                var stockClassStr = jsonParam.Value<string>("stockclass");
                var marketStrJToken = jsonParam["markets"];
                var marketList = new List<string>();
                var stockClassList = new List<string>();


                if (marketStrJToken != null)
                {
                    // A markets string is split on commas, and an empty string ends the call with
                    // an empty result; an array has each element turned into a string instead.
                    if (marketStrJToken.Type == JTokenType.String)
                    {
                        var marketStr = marketStrJToken.Value<string>();
                        if (string.IsNullOrEmpty(marketStr))
                        {
                            return String.Empty;
                        }
                        else
                        {
                            marketList.AddRange(marketStr.Split(","));
                        }
                    }
                    else
                    {
                        var marketStrList = marketStrJToken.ToObject<List<object>>().ConvertAll(item => item.ToString());
                        marketList.AddRange(marketStrList);
                    }                   
                }

                if (!string.IsNullOrEmpty(stockClassStr))
                {
                    var stockClasses = from item in stockClassStr.Split(",") select item.Trim();
                    stockClassList.AddRange(stockClasses);
                }

                var toClientStr = string.Empty;
                IEnumerable<CodeListItem> data;
             
                if (marketList.Any())
                {
                    // Each old market id is parsed to a Market and mapped to its JianXie prefix.
                    // Ids with no entry are dropped and duplicates are kept, so two Shanghai
                    // markets give "SH,SH". A non-numeric id makes Convert.ToInt16 throw while
                    // String.Join enumerates, which ends the call with an empty string.
                    var realMarkets = from item in marketList
                                      let realMarket = JianXie.GetValueOrDefault(Market.ParseFromOldID(Convert.ToInt16(item)))
                                      where !String.IsNullOrEmpty(realMarket)
                                      select realMarket;
                    var rspV2 = await DataCenter.Current.RequestQuerySecuritiesWithMarketV2(filterStr, String.Join(",", realMarkets));
                    
                    // Both branches wrap the reply in CodeListReplyData and continue with its
                    // rows.
                    data = new CodeListReplyData(rspV2).data;
                }
                
                else
                {
                    var rspV2 = await DataCenter.Current.RequestQuerySecuritiesV2(filterStr);
                    data = new CodeListReplyData(rspV2).data;
                }

                // The query is deferred: Market.Parse, the class filter and Take run only when
                // SerializeObject enumerates the rows, still inside the try block.
                var wrapper = from it in data select new CodeListItemWrapper() { Item = it, Market = Market.Parse(it.market_str)};
                if (!String.IsNullOrEmpty(stockClassStr))
                {
                    var fucs = new List< Func<Func<CodeListItemWrapper, bool>, Func<CodeListItemWrapper, bool>> >();
                    foreach(var item in stockClassList)
                    {
                        if (_filterFuncs.TryGetValue(item, out var func))
                        {
                            fucs.Add(func);
                        }
                    }

                    // Folding starts from a predicate that rejects everything. For "1,3" it
                    // becomes it => (false || IsOneOfShanghaiShenzhenStockA) || IsOneofBonds.
                    // Unknown keys are skipped, and if none is known the predicate stays false and
                    // no row survives.
                    Func<CodeListItemWrapper, bool> invoker = it => false;
                    foreach (var item in fucs)
                    {
                        invoker = item(invoker);
                    }

                    wrapper = from item in wrapper where invoker(item) select item;
                }

                // Take keeps the first rows in reply order; a count of 0 or less gives 10.
                wrapper = wrapper.Take(count > 0 ? count : 10);

                if (retmarket)
                {                   

                    var jsonData = from item in wrapper
                                   select new ElfWithMarket
                                   {
                                       // The market field carries the old numeric market id, the
                                       // same form the markets parameter accepts; in both shapes
                                       // py is empty and pyjc repeats the code.
                                       market = item.Market.Info.OldID.ToString(),
                                       name = item.Item.name,
                                       py = String.Empty,
                                       pyjc = item.Item.code,
                                       showcode = item.Item.code_display,
                                       stock = item.Item.code
                                   };                  
                    toClientStr = JsonConvert.SerializeObject(jsonData);
                }
                else
                {
                    var jsonData = from item in wrapper
                                   select new ElfBase{
                                       name = item.Item.name,
                                       py = String.Empty,
                                       pyjc = item.Item.code,
                                       showcode = item.Item.code_display,
                                       stock = item.Item.code
                                   };
                        
                    toClientStr = JsonConvert.SerializeObject(jsonData);
                }

                return toClientStr;
            }
            catch (Exception e)
            {
                Privotec.Core.Protocols.Logger.Error("Util.FilterStock exception:" + e.ToString());
                return String.Empty;
            }
        }

        /// <summary>
        /// Pairs a reply row with its parsed market so the class filter and the serializer read the
        /// market without parsing it again.
        /// </summary>
        public class CodeListItemWrapper
        {
            [JsonProperty("Item")]
            public CodeListItem Item
            {
                get;
                set;
            }
            [JsonProperty("Market")]
            public Market Market
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Row shape sent back to pages; JsonProperty keeps the lowercase keys.
        /// </summary>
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

        #region privates
        /// <summary>
        /// Maps markets to the exchange prefixes that FilterStock joins into its market list;
        /// markets without an entry here are dropped from that list.
        /// </summary>
        private static Dictionary<Market, string> JianXie = new Dictionary<Market, string>()
        {
            { Markets.ShanghaiStockA, "SH" },
            { Markets.ShanghaiStockB, "SH" },
            { Markets.ShanghaiFund, "SH" },
            { Markets.ShanghaiRisk, "SH" },
            { Markets.ShanghaiIndex, "SH" },
            { Markets.ShanghaiBond, "SH" },
            { Markets.ShenzhenStockA, "SZ" },
            { Markets.ShenzhenStockB, "SZ" },
            { Markets.ShenzhenIndex, "SZ" },
            { Markets.ShenzhenFund, "SZ" },
            { Markets.ShenzhenBond, "SZ" },
            { Markets.JalsavanIndex, "RF" },

        };


        /// <summary>
        /// Builds the items for AddStockToBlock's context menu: one entry per block named after it,
        /// a separator only when there is at least one block, then a "新建板块" entry. Each block
        /// entry's Tag holds the block and the shared securities list for OnAddToMenuClick.
        /// </summary>
        internal static List<object> 构架全局右击菜单(List<Security> securities)
        {
            var items = new List<object>();

            //动态生成“添加到”菜单
            foreach (var item in BlockManager.Instance.AllBlocks())
            {
                var menuItem = new MenuItem
                {
                    Tag = (item, securities),
                    Header = item.Block.name,
                };
                menuItem.Click += OnAddToMenuClick;
                items.Add(menuItem);
            }
            var separator = new Separator { Height = 1, Margin = new Avalonia.Thickness(0, 2, 0, 2) };
            var addMenu = new MenuItem
            {
                Tag = securities,
                Header = "新建板块",
            };
            addMenu.Click += CreateBlock;
            if (items.Count > 0)
            {
                items.Add(separator);
            }
            items.Add(addMenu);
            return items;
        }

        internal static void OnAddToMenuClick(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Acts only when the Tag is a (BlockStockItem, List<Security>) tuple, so the tuple
            // built in 构架全局右击菜单 must keep that shape; otherwise the click does nothing.
            if (sender is MenuItem menu && menu.Tag is ValueTuple<BlockStockItem, List<Security>> pair)
            {
                BlockManager.Instance.AddSecurityToBlock(pair.Item1.Block, pair.Item2, true);
            }
        }

        /// <summary>
        /// Reserves the next block through GetNextBlock; a null result means no further block can
        /// be created, and the user gets a prompt instead.
        /// </summary>
        internal static async void CreateBlock(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.Tag is List<Security> securities)
            {
                var blockManager = BlockManager.Instance;
                var newBlock = blockManager.GetNextBlock();
                if (newBlock == null)
                {
                    await MessageBox.ShowPromptBox("创建板块数量已达上限");
                    return;
                }
                var editBlockWindow = new EditBlock();
                // The dialog is owned by the desktop main window; the first callback validates
                // names with IsValidName, and the second receives the result and the chosen name.
                editBlockWindow.ShowDialog(newBlock.name, (Avalonia.Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow, (string name) =>
                {
                    return blockManager.IsValidName(name);
                },
                (bool isOk, string name) =>
                {
                    if (isOk)
                    {
                        // On confirmation a new Block keeps the reserved id with the chosen name,
                        // and it is added to the manager before the securities are added to it.
                        newBlock = new Block(newBlock.id, name);
                        blockManager.AddBlock(newBlock);
                        blockManager.AddSecurityToBlock(newBlock, securities);
                    }
                });
            }
        }
        #endregion
    }
}
