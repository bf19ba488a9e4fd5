/*
 * View model for a new-user recommendation window. Its constructor starts an HTTP load that fills
 * Recommends with up to three stocks, and GetDataResult returns that same task so callers can
 * await it. Both commands take the window as their parameter. The quit command logs a "not
 * interested" action and closes the window. The add command logs its action, looks up each loaded
 * code through the data center behind a rate limiter, adds the valid securities to the
 * self-selected list, and then closes the window.
 */
using Avalonia.Controls;
using Privotec;
using Privotec.Api.Quotes;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk.Misc;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 新用户推荐界面
    /// </summary>
    public class NewUserRecommendViewModel : ViewModelBase
    {
        private const string RecommendUrl = "http://ai.recommend.example/transfer/index/index?app=19";

        /// <summary>
        /// 推荐列表
        /// </summary>
        public ObservableCollection<RecommendStock> Recommends
        {
            get => _recommends;
            set => this.RaiseAndSetIfChanged(ref _recommends, value);
        }
        /// <summary>
        /// 不感兴趣
        /// </summary>
        public ICommand QuitCommand => _quitCommand.Value;
        /// <summary>
        /// 加入自选
        /// </summary>
        public ICommand AddSelfStockCommand => _addSelftStockCommand.Value;

        /// <summary>
        /// Parallel arrays indexed by the position of a kept stock. Entry i gives the holding days
        /// and the base rise percentage. For the second stock, that gives "持股5天" and a rate of 70
        /// plus rd.Next(0, 5), so 70 to 74.
        /// </summary>
        private readonly int[] _recommendDataCount = new int[] { 3, 5, 10 };
        private readonly int[] _baseRiseRate = new int[] { 75, 70, 65 };
        private ObservableCollection<RecommendStock> _recommends = new ObservableCollection<RecommendStock>();
        /// <summary>
        /// Holds the load started in the constructor. GetDataResult hands out this task rather than
        /// starting a new load.
        /// </summary>
        private readonly Task _dataTask;
        /// <summary>
        /// Built lazily on first access. Passing a null window only skips closing it.
        /// </summary>
        private readonly Lazy<ReactiveCommand<Window, Unit>> _quitCommand = new(() =>
        {
            return ReactiveCommand.Create<Window>(window =>
            {
                PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                    new string[] { "新用户福利", "不感兴趣" });
                window?.Close();
            });
        });
        private readonly Lazy<ICommand> _addSelftStockCommand;

        public NewUserRecommendViewModel()
        {
            _addSelftStockCommand = new(() =>
            {
                return ReactiveCommand.Create<Window>((window) => { ExecuteAddSelfStockCommand(window); });
            });
            // Starts loading as soon as the view model exists. Any exception is kept in the task
            // rather than thrown here.
            _dataTask = UpdateRecommends();
        }

        public Task GetDataResult() => _dataTask;

        private async Task ExecuteAddSelfStockCommand(Window window)
        {
            PrivotecCbas.Current.SendAction(Privotec.Cbas.CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                new string[] { "新用户福利", "加入自选" });

            // Walks the loaded list from last to first, resolving one code per pass.
            for (int i = Recommends.Count - 1; i >= 0; --i)
            {
                var item = Recommends[i];
                async Task<DataResponseV2> fetch()
                {
                    return await Privotec.Core.DataCenter.Current.RequestQuerySecuritiesV2(item.Code);
                }

                // Each lookup goes through the shared limiter. A null response returns at once, so
                // later items are not added and the window stays open.
                var rsp = await SlidingController.KeywordWindowLimiter.CallAsync(fetch);
                if (rsp == null) { return; }

                CodeListReplyData replyData = new CodeListReplyData(rsp);
                // Only the first matching entry is used. A code that resolves to nothing, or to a
                // security that IsNullOrBad rejects, is skipped without adding anything.
                if (replyData.data.Count > 0)
                {
                    var replyItem = replyData.data[0];
                    var security = new Security(replyItem.market_str,
                                    new Code(replyItem.code));
                    if (Security.IsNullOrBad(security) == false)
                    {
                        // The setting is reloaded for each item, so it decides whether each stock
                        // goes to the top of the list.
                        MainController.Instance.SelfStock.Add(security,
                            MainController.Instance.SelfBlockSetting.Load().AddNewItemToTop);
                    }
                }
            }
            window?.Close();
        }

        private async Task UpdateRecommends()
        {
            // Clearing first means the list only ever holds stocks from this response.
            Recommends.Clear();

            int addIndex = 0;
            Random rd = new Random();
            // A null or empty response leaves the list empty, and the task still completes
            // normally.
            var response = await Globals.HttpGetStringAsync(RecommendUrl, false);
            if (string.IsNullOrEmpty(response) == false)
            {
                var data = JsonConvert.DeserializeObject<RecommendResponse>(response);
                if (data.IsSuccess == true)
                {
                    foreach (var item in data.Data)
                    {
                        // Strategies without stock info are skipped without advancing addIndex.
                        // Only the first stock of each strategy is kept, and the strategy name
                        // becomes its reason.
                        if (item.Datas != null && item.Datas.Count > 0)
                        {
                            var stockInfo = item.Datas[0];
                            Recommends.Add(new RecommendStock()
                            {
                                Name = stockInfo.Name,
                                Reason = item.Name,
                                Code = stockInfo.Code,
                                Probability = $"持股{_recommendDataCount[addIndex]}天，最大上涨概率{_baseRiseRate[addIndex] + rd.Next(0, 5)}%"
                            });
                            ++addIndex;
                            // Stopping at three keeps addIndex inside the three-entry arrays
                            // above.
                            if (Recommends.Count >= 3)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 多路选股策略数据返回
        /// </summary>
        public class RecommendResponse
        {
            /// <summary>
            /// 错误码
            /// </summary>
            [JsonProperty("err_code")]
            public int ErrorCode { get; init; }
            /// <summary>
            /// 多路选股策略列表
            /// </summary>
            [JsonProperty("data")]
            public List<RecommendStrategy> Data { get; init; }
            /// <summary>
            /// 是否成功
            /// </summary>
            public bool IsSuccess => this.ErrorCode == 0;
        }

        /// <summary>
        /// 多路选股策略
        /// </summary>
        public record RecommendStrategy
        {
            /// <summary>
            /// 策略ID
            /// </summary>
            [JsonProperty("id")]
            public int Id { get; init; }
            /// <summary>
            /// 策略名称
            /// </summary>
            [JsonProperty("strategy_name")]
            public string Name { get; init; }
            /// <summary>
            /// 个股数据
            /// </summary>
            [JsonProperty("stock_info")]
            public List<StockInfo> Datas { get; init; }
        }

        /// <summary>
        /// 个股数据
        /// </summary>
        public record StockInfo
        {
            /// <summary>
            /// 代码
            /// </summary>
            [JsonProperty("stock_code")]
            public string Code { get; init; }
            /// <summary>
            /// 名称
            /// </summary>
            [JsonProperty("stock_name")]
            public string Name { get; init; }
        }
    }
}
