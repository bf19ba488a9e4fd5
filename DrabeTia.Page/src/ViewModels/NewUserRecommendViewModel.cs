/*
 * Loads up to three stock recommendations from a strategy service and lets a new user add them to
 * the watchlist or dismiss the window. The constructor starts the download at once and keeps the
 * task, so a view can await GetDataResult before showing the list. Each strategy contributes only
 * its first stock. Each stock is shown with a holding period and a rise probability drawn from two
 * parallel arrays. Adding to the watchlist resolves each code to a Security before adding it, and
 * then closes the window.
 */
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;
using Avalonia.Controls;
using Privotec.Cbas;
using Privotec.Core;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using Newtonsoft.Json;
using ReactiveUI;
using System.Reactive;
using System.Windows.Input;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// Recommends is filled only by UpdateRecommends. The add command reads the same collection, so
    /// whatever has loaded by the time of the click is what gets added.
    /// </summary>
    public class NewUserRecommendViewModel : ViewModelBase
    {
        /// <summary>
        /// Requested once per instance. A reply is used only when it parses as RecommendResponse
        /// with err_code 0.
        /// </summary>
        private const string RecommendUrl = "http://ai.quotes.example/transfer/index/index?app=19";

        public PrivotecObservableCollection<RecommendStock> Recommends
        {
            get
            {
                return _recommends;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _recommends, value);
            }
        }

        public ICommand QuitCommand => _quitCommand.Value;

        public ICommand AddSelfStockCommand => _addSelftStockCommand.Value;

        /// <summary>
        /// 加入数量，按照加入数量计算胜率等
        /// </summary>
        private readonly int[] _recommendDataCount = new int[] { 3, 5, 10 };

        /// <summary>
        /// 基础上涨概率
        /// </summary>
        private readonly int[] _baseRiseRate = new int[] { 75, 70, 65 };

        private PrivotecObservableCollection<RecommendStock> _recommends = new();

        /// <summary>
        /// Both commands are built lazily on first access. Either may be run with a null window;
        /// then the window is simply not closed.
        /// </summary>
        private readonly Lazy<ReactiveCommand<Window, Unit>> _quitCommand = new(() => ReactiveCommand.Create<Window>(window =>
        {
            // The click is passed to PrivotecCbas before the window closes, so it is sent even
            // though the recommendations are not used.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "新用户福利", "不感兴趣");
            window?.Close();
        }));

        private readonly Lazy<ICommand> _addSelftStockCommand;

        public NewUserRecommendViewModel()
        {
            // Built in the constructor rather than in a field initializer because the lambda calls
            // an instance method.
            _addSelftStockCommand = new Lazy<ICommand>(() => ReactiveCommand.Create<Window>(window => ExecuteAddSelfStockCommand(window)));
            // Loading starts here and is never restarted. The stored task is the only way for a
            // caller to know when Recommends is ready.
            _dataTask = UpdateRecommends();
        }

        private readonly Task _dataTask;
        /// <summary>
        /// 异步回调接口
        /// </summary>
        /// <returns></returns>
        public Task GetDataResult() => _dataTask;


        private async Task ExecuteAddSelfStockCommand(Window window)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "新用户福利", "加入自选");

            // Walks from the last recommendation to the first, so the watchlist receives them in
            // reverse display order.
            for (int i = Recommends.Count - 1; i >= 0; i--)
            {
                var item = Recommends[i];
                // Each code is resolved one at a time. Only the first returned entry is used, and
                // a code with no match is skipped without a message.
                CodeListReplyData reply;
                try
                {
                    var rspV2 = await DataCenter.Current.RequestQuerySecuritiesV2(item.Code);
                    reply = new CodeListReplyData(rspV2);
                }
                catch (Exception)
                {
                    continue;
                }
                if (reply.data.Count == 0)
                {
                    continue;
                }
                var codeSecurity = reply.data[0];

                var security = new Security(Market.Parse(codeSecurity.market_str), new Code(codeSecurity.code));
                // An entry whose market and code do not form a valid Security is dropped, and the
                // loop goes on to the rest.
                if (Security.IsNullOrBad(security))
                {
                    continue;
                }

                // The user's setting is reloaded for every stock, so it decides whether each new
                // item goes to the top of the list.
                MainController.Instance.SelfStock.Add(security, MainController.Instance.SelfBlockSetting.Load().AddNewItemToTop);
            }

            // Closes only after every lookup has finished, whether or not any stock was added.
            window?.Close();
        }

        /// <summary>
        /// 更新个股推荐
        /// </summary>
        /// <returns></returns>
        private async Task UpdateRecommends()
        {
            // The list is cleared first, so an empty or failed reply leaves no recommendations.
            Recommends.Clear();

            // addIndex indexes _recommendDataCount and _baseRiseRate in step. It stays between 0
            // and 2 because the loop stops after three added stocks.
            int addIndex = 0; // 下标
            Random random = new();
            var replyStr = await Globals.HttpGetStringAsync(RecommendUrl);
            if (!string.IsNullOrEmpty(replyStr))
            {
                RecommendResponse recommendData = null;
                try
                {
                    recommendData = JsonConvert.DeserializeObject<RecommendResponse>(replyStr);
                }
                catch (JsonException)
                {
                }
                if (recommendData != null && recommendData.IsSuccess && recommendData.Data != null)
                {
                    // 添加策略推荐的股票，不够要继续添加
                    foreach (var item in recommendData.Data)
                    {
                        // A strategy with no stocks is skipped without advancing addIndex, so the
                        // next usable strategy still gets the next period.
                        if (item.Datas == null || item.Datas.Count == 0)
                        {
                            continue;
                        }
                        var tmp = item.Datas[0];
                        // The first added stock shows a 3-day holding period and 75 plus Next(0,
                        // 5), which is 0 to 4, giving 75–79%. The second gets 5 days and 70–74%,
                        // the third 10 days and 65–69%.
                        Recommends.Add(new RecommendStock
                        {
                            Name = tmp.Name,
                            Reason = item.Name, // 策略名称
                            Code = tmp.Code,
                            Probability = $"持股{_recommendDataCount[addIndex]}天，最大上涨概率{_baseRiseRate[addIndex] + random.Next(0, 5)}%",
                        });
                        addIndex++;
                        if (Recommends.Count >= 3)
                        {
                            break;
                        }
                    }

                }
            }
        }

        public class RecommendResponse
        {
            public RecommendResponse()
            {
            }

            /// <summary>
            /// Only an err_code of exactly 0 counts as success. The data list is not checked here.
            /// </summary>
            public bool IsSuccess => ErrorCode == 0;

            [JsonProperty("err_code")]
            public int ErrorCode { get; init; }

            [JsonProperty("data")]
            public List<RecommendStrategy> Data { get; init; }
        }

        public record RecommendStrategy
        {

            [JsonProperty("id")]
            public int Id { get; init; }

            [JsonProperty("strategy_name")]
            public string Name { get; init; }

            /// <summary>
            /// Only the first entry of this list is ever read, and the strategy name becomes the
            /// stock's Reason.
            /// </summary>
            [JsonProperty("stock_info")]
            public List<StockInfo> Datas { get; init; }
        }

        public record StockInfo
        {
            [JsonProperty("stock_code")]
            public string Code { get; init; }

            [JsonProperty("stock_name")]
            public string Name { get; init; }
        }
    }
}
