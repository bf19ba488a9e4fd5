/*
 * Backs a security info panel with bindable price, change, trading-status text, highlight, the
 * user's mark and latest tag, and the watchlist button label. The start command sets isShowing, so
 * assigning Security then fetches the quote snapshot, highlight and mark and subscribes to live
 * pushes. The stop command clears isShowing, drops the watchlist listener and clears the push
 * jobs. Live pushes and historical snapshots (chosen by CurTime or IsDataFromSuperTradeCache) both
 * go through update_data, which patches the shared WatchSecurity and rebuilds the status text. For
 * US and Hong Kong codes that match the closure pattern, a closure reason is fetched first, and a
 * non-empty reason turns their text into the market-closed label.
 */
using Avalonia.Media;
using Avalonia.Media.Immutable;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Interface;

using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.UI;
using DrabeTia.Util.Extensions;

using ReactiveUI;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    public class SecurityInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// When true, push registration loads a historical snapshot for CurTime instead of
        /// subscribing to live pushes, so the shown values stay at that moment.
        /// </summary>
        public bool IsDataFromSuperTradeCache { get; set; } = false;

        /// <summary>
        /// Gate for network work: the start command sets it and the stop command clears it.
        /// RefreshWatchSecurity, RefreshHighLight and push registration do nothing while it is
        /// false.
        /// </summary>
        private bool isShowing = false;
        /// <summary>
        /// Live subscriptions for the current security; ClearDataCache empties it before each new
        /// fetch and on stop.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// Owner that performs the actual watchlist add or remove; null when the parameterless
        /// constructor is used, in which case the command does nothing.
        /// </summary>
        private readonly QuoteViewModel _quote = null;
        private readonly ISecurityTagService _securityTagService = null;

        private string _deleteOrAddWatchText = "";
        public string DeleteOrAddWatchText
        {
            get { return _deleteOrAddWatchText; }
            set => this.RaiseAndSetIfChanged(ref _deleteOrAddWatchText, value);
        }
        /// <summary>
        /// Closure reason for the current status code when it matches; when non-empty, the US and
        /// Hong Kong status text shows the market-closed label whatever the code says.
        /// </summary>
        private string _reason;
        private Security security;

        //标签
        private string _mark;

        private string _markColor;
        private string _lastestTagDate;
        private string _lastestTagContent;
        private WatchSecurity watchSecurity;
        private string _stopBrandText;
        private bool _isStopBrandVisible;
        private Brush _stopBrandForeground;

        /// <summary>
        /// Fields read from a historical snapshot; unlike list_current_fields it has no stop_brand,
        /// so replayed data never changes the status text.
        /// </summary>
        public List<QuoteField> CurtimeFields = new List<QuoteField>()
        {
            QuoteFields.prev_close,
            QuoteFields.latest,
            QuoteFields.rise_percentage,
            QuoteFields.rise_amount
        };

        public Security Security
        {
            get { return security; }
            // A new security triggers highlight, quote and mark refresh. The two async refreshes
            // are started without awaiting, so the setter returns before their fetches finish and
            // each checks isShowing itself.
            set
            {
                this.RaiseAndSetIfChanged(ref security, value);
                RefreshHighLight();
                RefreshWatchSecurity();
                RefreshMark();
                ChangeWatchSecurityState();
            }
        }

        /// <summary>
        /// Holds the fetched quote snapshot; update_data writes its price fields in place rather
        /// than replacing the object.
        /// </summary>
        public WatchSecurity WatchSecurity
        {
            get
            {
                return watchSecurity;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref watchSecurity, value);
            }
        }

        public string StopBrandText
        {
            get { return _stopBrandText; }
            set
            {
                this.RaiseAndSetIfChanged(ref _stopBrandText, value);
            }
        }

        public bool IsStopBrandVisble
        {
            get { return _isStopBrandVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isStopBrandVisible, value);
            }
        }

        /// <summary>
        /// While true, RefreshHighLight clears the highlight instead of fetching it.
        /// </summary>
        public bool IsHistoryTrend
        {
            get { return _isHistoryTrend; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isHistoryTrend, value);
            }
        }

        public Brush StopBrandForeground
        {
            get
            {
                return _stopBrandForeground;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _stopBrandForeground, value);
            }
        }

        private string highLight;

        public string HighLight
        {
            get { return highLight; }
            set => this.RaiseAndSetIfChanged(ref highLight, value);
        }

        public string Mark
        {
            get => _mark;
            set => this.RaiseAndSetIfChanged(ref _mark, value);
        }

        public string MarkColor
        {
            get => _markColor;
            set => this.RaiseAndSetIfChanged(ref _markColor, value);
        }

        public string LastestTagDate
        {
            get => _lastestTagDate;
            set => this.RaiseAndSetIfChanged(ref _lastestTagDate, value);
        }

        public string LastestTagContent
        {
            get => _lastestTagContent;
            set => this.RaiseAndSetIfChanged(ref _lastestTagContent, value);
        }

        private bool _isHistoryTrend = false;
        private List<QuoteField> _list_current_fields = null;

        /// <summary>
        /// Built on first read and reused afterwards. The same list is passed to the live
        /// subscription and to the decoding of each push, so both see the same fields.
        /// </summary>
        public List<QuoteField> list_current_fields
        {
            get
            {
                if (_list_current_fields == null)
                {
                    _list_current_fields = new List<QuoteField>()
                {
                    QuoteFields.security_name
                    , QuoteFields.latest
                    , QuoteFields.prev_close
                    , QuoteFields.rise_percentage
                    , QuoteFields.rise_amount
                    , QuoteFields.stop_brand
                    ,
                };
                }
                return _list_current_fields;
            }
        }

        public DateTime _CurTime;

        public DateTime CurTime
        {
            get { return _CurTime; }
            // Assigning the same time again is ignored; a different time is stored and the
            // snapshot for that moment is loaded at once.
            set
            {
                if (DateTime.Compare(_CurTime, value) == 0)
                    return;
                _CurTime = value;
                RequestHistoryData();
            }
        }

        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }

        public ReactiveCommand<string, Task> MarketChangedCommand { get; private set; }

        private readonly Lazy<ReactiveCommand<Security, Unit>> _deleteorAddSecurityCommand;

        /// <summary>
        /// Built on first use from the lazy field, and forwards the chosen security to the owning
        /// quote view model.
        /// </summary>
        public ReactiveCommand<Security, Unit> DeleteOrAddSecurityCommand => _deleteorAddSecurityCommand?.Value ?? ReactiveCommand.Create<Security>(arg =>
        {

        });

        /// <summary>
        /// While shown, the panel is subscribed to the shared tag service so mark, color and tag
        /// edits made elsewhere refresh it. Mark and color changes refresh for any security, while
        /// tag changes refresh only when they concern the displayed one.
        /// </summary>
        public SecurityInfoViewModel()
        {
            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
            MarketChangedCommand = ReactiveCommand.Create<string, Task>(MarketChangedHanlder);
            _securityTagService = SecurityTagService.Instance;

            _deleteorAddSecurityCommand = new Lazy<ReactiveCommand<Security, Unit>>(() => ReactiveCommand.Create<Security>(arg => _quote?.DeleteOrAddWatchSecurity(arg)));
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the commands and tag subscriptions
        /// exist before the owner is stored.
        /// </summary>
        public SecurityInfoViewModel(QuoteViewModel quoteViewModel) : this()
        {
            _quote = quoteViewModel;
        }

        private void StartRefreshDataHandler()
        {
            // isShowing is set before the null check, so a Security assigned later still passes
            // the isShowing gate and loads its data.
            isShowing = true;
            _securityTagService.MarkChangedEvent -= SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent -= SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent -= SecurityTagService_TagChangedEvent;
            _securityTagService.MarkChangedEvent += SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent += SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent += SecurityTagService_TagChangedEvent;
            if (Security == null) return;
            // 监听自选池的变化
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            RefreshWatchSecurity();
            RefreshHighLight();
            RefreshMark();
        }

        /// <summary>
        /// Runs when the user's watchlist changes: it recolors the name from the current security
        /// and updates the add or remove label.
        /// </summary>
        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (null != security)
            {
                // 改变WatchSecurity前景色
                if (WatchSecurity != null)
                {
                    WatchSecurity.Foreground = security.SecurityForeground();
                }
                // 改变删除加自选状态
                ChangeWatchSecurityState();
            }
        }

        /// <summary>
        /// 改变删除加自选状态
        /// </summary>
        private void ChangeWatchSecurityState()
        {
            // A bad security leaves the label unchanged. Otherwise the label offers removal when
            // the security is already in the watchlist, and adding when it is not.
            if (!security.IsBad())
            {
                if (MainController.Instance.SelfStock.CurrentSecuities.Contains(this.security))
                {
                    this.DeleteOrAddWatchText = "删自选";
                }
                else
                {
                    this.DeleteOrAddWatchText = "加自选";
                }
            }
        }

        /// <summary>
        /// Unsubscribes so watchlist changes stop arriving while hidden; ClearDataCache then drops
        /// the live push jobs.
        /// </summary>
        private void StopRefreshDataHandler()
        {
            isShowing = false;
            MainController.Instance.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            _securityTagService.MarkChangedEvent -= SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent -= SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent -= SecurityTagService_TagChangedEvent;
            ClearDataCache();
        }

        private async Task MarketChangedHanlder(string market)
        {
            // Empty market names are ignored; a match reloads the quote and then the mark for the
            // current security.
            if (string.IsNullOrEmpty(market))
                return;

            if (Security != null && Security.Market.ToString().IndexOf(market) >= 0)
            {
                await RefreshWatchSecurity();
                RefreshMark();
            }
        }

        /// <summary>
        /// The arguments are unused; any mark color change reloads mark and color for the displayed
        /// security.
        /// </summary>
        private void SecurityTagService_MarkColorChangedEvent(Security arg1, string arg2)
        {
            RefreshMark();
        }

        private void SecurityTagService_MarkChangedEvent(Security arg1, string arg2)
        {
            RefreshMark();
        }

        private void SecurityTagService_TagChangedEvent(Security security)
        {
            // Only tag edits for the displayed security trigger a reload.
            if (security == Security)
            {
                RefreshMark();
            }
        }

        /// <summary>
        /// 更新标的数据展示
        /// </summary>
        /// <returns></returns>
        private async Task RefreshWatchSecurity()
        {
            // Runs only while showing a usable security. Old push jobs are dropped before the
            // fetch, so pushes for the previous security stop updating the shared WatchSecurity.
            if (!(isShowing && !Security.IsBad()) || Security.IsBadSecurity()) return;
            ClearDataCache();

            WatchSecurity _watch = await FetchHelper.FetchWatchSecurity(Security);
            // Security may change while the fetch is awaited; a result for an older security is
            // dropped so it cannot overwrite the newer one.
            if (_watch.Security != Security)
            {
                // 防止快速切换导致交叉
                return;
            }
            WatchSecurity = _watch;

            var stopBrand = watchSecurity.StopBrand;
            // The closure reason is fetched for codes of at least three characters when a US code
            // starts with C2, a Hong Kong code starts with B2, or, in any market, the third
            // character is 2. For example "T02" matches by its third character, while "T01"
            // matches none of the rules.
            _reason = null;
            if (!string.IsNullOrEmpty(stopBrand)
                && stopBrand.Length >= 3
                && (
                    ((Security.Market.IsOneOfUsa() && stopBrand.StartsWith("C2")) ||
                    (Security.Market.IsOneOfHongkong() && stopBrand.StartsWith("B2"))) ||
                     stopBrand[2] == '2'
                   )
                )
            {
                _reason = await RequestReason();
            }

            bool isStopBrandVisible;  // 获取isStopBrandVisible的值

            // Visibility is applied only on this full refresh; pushes update the text but keep the
            // current visibility.
            StopBrandText = ParseStopBrandText(stopBrand, out isStopBrandVisible);
            IsStopBrandVisble = isStopBrandVisible;
            // Registered last, after WatchSecurity is set, because update_data does nothing while
            // WatchSecurity is null.
            WatchSecurityPushJobRegister(Security); //重新注册回调
        }

        /// <summary>
        /// 清理数据缓存
        /// </summary>
        private void ClearDataCache()
        {
            // Stop is called while the jobs are still in the bag, then Clear drops them, so a
            // later registration starts from an empty set.
            pushJobs?.Stop();
            pushJobs?.Clear();
        }

        /// <summary>
        /// 行情推送监听
        /// </summary>
        /// <param name="security"></param>
        private void WatchSecurityPushJobRegister(Security security)
        {
            // Skips when hidden or when the security is bad, so nothing is subscribed for an
            // unusable selection.
            if (!isShowing || security.IsBad()) return;

            // 如果历史趋势开关开启使用超级交易缓存历史数据，取消行情连接
            if (IsDataFromSuperTradeCache)
            {
                // 历史趋势 行情推送不更新
                RequestHistoryData();
                // Returning here means no live subscription exists while historical data is shown.
                return;
            }

            // 行情推送带来 latest rise rise_percentage
            var job = DataCenterExtension.SubscribeRealtimeV2(DataCenter.Current, security, list_current_fields);
            // The handler is attached per job, and each job is kept in pushJobs so ClearDataCache
            // can reach it later.
            job.Pushed += WatchSecurity_Pushed;
            // 添加
            pushJobs.Add(job);
        }

        /// <summary>
        /// 更新标的数据事件处理
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="rspV2"></param>
        private async void WatchSecurity_Pushed(DataPushJob pushJob, DataResponse rspV2)
        {
            // An async void handler cannot hand exceptions back to a caller, so every failure is
            // caught and logged here instead of reaching the synchronization context.
            try
            {
                GenericSubscribePushData reply = new GenericSubscribePushData(rspV2 as DataResponseV2, list_current_fields);

                // A reply may carry several securities; only the fields for the displayed one are
                // applied.
                Dictionary<Field, Object> data = reply.find_data_by_security(Security);  // 推送字段更新到UI

                await update_data(data);

            }
            catch (Exception exp)
            {
                Logger.Error(exp.GetMessageAndStackTrace(), true);
            }
        }

        private async Task update_data(Dictionary<Field, Object> data)
        {
            // Nothing is applied until WatchSecurity exists. Only fields present in the dictionary
            // are written, so a push carrying just latest leaves change and percentage as they
            // were.
            if (data != null && watchSecurity != null)
            {
                // Prices use the security's own decimal digits, so latest and change display with
                // the same precision.
                uint decimaldigit = collection_profile.GetCodeDecimal(Security);
                object latest;
                if (data.TryGetValue(QuoteFields.latest, out latest))
                {
                    WatchSecurity.Latest = new Price(latest.ValueAsDouble(), decimaldigit);
                }

                object rise_amount;
                if (data.TryGetValue(QuoteFields.rise_amount, out rise_amount))
                {
                    WatchSecurity.Rise = new Price(rise_amount.ValueAsDouble(), decimaldigit);
                }

                object rise_percentage;
                if (data.TryGetValue(QuoteFields.rise_percentage, out rise_percentage))
                {
                    WatchSecurity.RisePercentage = rise_percentage.ValueAsDouble();
                }

                object stopBrand;
                if (data.TryGetValue(QuoteFields.stop_brand, out stopBrand))
                {
                    string stopBrandStr = stopBrand?.ToString();  // 确保非空引用
                    WatchSecurity.StopBrand = stopBrandStr;

                    // Same closure-pattern test as in RefreshWatchSecurity, so a status change
                    // that arrives by push fetches the reason before the text is rebuilt.
                    _reason = null;
                    if (!string.IsNullOrEmpty(stopBrandStr)
                        && stopBrandStr.Length >= 3
                        && (
                            ((Security.Market.IsOneOfUsa() && stopBrandStr.StartsWith("C2")) ||
                            (Security.Market.IsOneOfHongkong() && stopBrandStr.StartsWith("B2"))) ||
                             stopBrandStr[2] == '2'
                           )
                        )
                    {
                        _reason = await RequestReason();
                    }

                    bool s;
                    // The visibility result is discarded here; a push changes only the text and
                    // the foreground.
                    StopBrandText = ParseStopBrandText(stopBrandStr, out s);
                }

            }
        }

        /// <summary>
        /// 更新亮点信息
        /// </summary>
        private async Task RefreshHighLight()
        {
            // History mode or no security clears the highlight. Otherwise it is fetched only while
            // showing, and a hidden panel keeps its previous text.
            if (Security == null || IsHistoryTrend)
            {
                HighLight = null;
                return;
            }

            if (isShowing)
            {
                // Highlights are requested only for the listed US and Hong Kong markets; every
                // other market gets an empty highlight.
                if (
            Security.Market.IsOneOf(
                // 美股
                Markets.USZA,
                Markets.QuitArrange,
                Markets.USHA,
                Markets.USHT,
                Markets.StockOff,
                //港股
                Markets.HongkongStock,
                Markets.HongkongStockG,
                Markets.HongkongW,
                Markets.HongkongD,
                Markets.HongkongB,
                Markets.HongkongFund,
                Markets.USKM,
                Markets.USKG,
                Markets.UZKM)
            ||
            Security.Market.IsOneOf(
                //美股
                Markets.UsaAmes,
                Markets.UsaNasdaqQ,
                Markets.UsaNasdaqS,
                Markets.UsaNyse,
                Markets.UsaUnyc)
        )
                {
                    var requested = Security;
                    var highLightText = await FetchHelper.RequestHighLight(requested);
                    if (requested == Security)
                    {
                        HighLight = highLightText;
                    }
                }
                else
                {
                    HighLight = null;
                }

            }

        }

        /// <summary>
        /// 刷新标的信息（标记）
        /// </summary>
        private void RefreshMark()
        {
            // Reads mark, color and latest tag from the tag service; a security without tags
            // clears both tag fields.
            if (Security == null)
            {
                return;
            }

            Mark = _securityTagService.GetMark(Security);
            MarkColor = _securityTagService.GetColor(Security);

            var tagMode = _securityTagService.GetLastestTag(security);
            if (tagMode == null)
            {
                LastestTagDate = null;
                LastestTagContent = null;
            }
            else
            {
                // Year, month and day, then a 12-hour clock with the current culture's AM/PM
                // designator.
                LastestTagDate = tagMode.Date.ToString("yyyy年MM月dd日 tt hh:mm:ss");
                LastestTagContent = tagMode.Content;
            }
        }

        /// <summary>
        /// 根据停牌信息解析文本，用于更新UI
        /// </summary>
        /// <param name="stopBrand">停牌状态</param>
        /// <param name="isStopBrandVisible">是否显示 StopBrand 相关文本</param>
        private string ParseStopBrandText(string stopBrand, out bool isStopBrandVisible)
        {
            // Starts with text "--" and visible. An empty code returns at once without touching
            // the foreground.
            var text = "--";
            isStopBrandVisible = true; // 默认显示
            bool isSpecial = false;
            if (string.IsNullOrEmpty(stopBrand))
            {
                return text;
            }

            // Shanghai codes shorter than two characters yield text only for Shanghai bonds, which
            // use the first character. This early return also skips the foreground update.
            if (Security.Market.ParentMarket == Markets.ShanghaiIndex) // 上证指数
            {
                if (stopBrand.Length < 2)
                {
                    if (Security.Market == Markets.ShanghaiBond)
                    {
                        if (stopBrand.Length > 0)
                        {
                            text = GetShangHaiBondStopBrandText(stopBrand[0]);
                        }
                    }
                    return text;
                }
                else
                {
                    // For example "H1" gives the after-hours fixed-price text and sets isSpecial,
                    // which switches the foreground brush.
                    text = GetShangHaiStockStopBrandText(stopBrand, out isSpecial);
                }
            }
            else if (Security.Market.ParentMarket == Markets.ShenzhenIndex) // 深证指数
            {
                if (stopBrand.Length >= 2)
                {
                    // Only the first two characters are passed, so a Shenzhen code such as "T01"
                    // is read as "T0".
                    text = GetShenZhenStockStopBrandText(stopBrand.Substring(0, 2), out isSpecial);
                }
            }
            else if (Security.Market.IsOneOfHongkong()) // 港股
            {
                text = GetHongKongStopBrandText(stopBrand);
            }
            else if (Security.Market.IsOneOfUsa()) // 美股
            {
                text = GetUsaStopBrandText(stopBrand);
            }
            else
            {
                // Markets outside Shanghai, Shenzhen, Hong Kong and the US hide the status field
                // and keep "--".
                isStopBrandVisible = false; // 不支持的市场，隐藏
            }

            // Hong Kong and US codes never set isSpecial, so they always get the gray brush.
            HandleSpecialCase(isSpecial);

            return text;
        }

        /// <summary>
        /// 根据是否为特殊状态设置停牌文本前景色
        /// </summary>
        /// <param name="isSpecial">是否为特殊状态</param>
        private void HandleSpecialCase(bool isSpecial)
        {
            if (isSpecial)
            {
                // The after-hours fixed-price state uses the value color; every other state uses
                // the gray brush.
                StopBrandForeground = (Brush)PrivotecTheme.Brushes[BrushKeys.DataFieldValue];
            }
            else
            {
                StopBrandForeground = (Brush)PrivotecTheme.Brushes[BrushKeys.Gray8];
            }
        }

        /// <summary>
        /// Maps a single Shanghai bond status character to its label; unknown characters keep "--".
        /// </summary>
        private string GetShangHaiBondStopBrandText(char stopBrand)
        {
            string SetBrandText = "--";
            if (stopBrand == '0')
            {
                SetBrandText = "未上市";
            }
            else if (stopBrand == 'C')
            {
                SetBrandText = "盘前集合竞价";
            }
            else if (stopBrand == 'T')
            {
                SetBrandText = "连续竞价";
            }
            else if (stopBrand == 'E')
            {
                SetBrandText = "闭市";
            }
            else if (stopBrand == 'P')
            {
                SetBrandText = "停牌";
            }
            else if (stopBrand == 'M')
            {
                SetBrandText = "可恢复交易熔断";
            }
            else if (stopBrand == 'N')
            {
                SetBrandText = "不可恢复交易熔断";
            }
            else if (stopBrand == 'U')
            {
                SetBrandText = "收盘集合竞价";
            }
            else if (stopBrand == 'A')
            {
                SetBrandText = "连续竞价关闭";
            }
            else if (stopBrand == 'H')
            {
                SetBrandText = "盘后固价";
            }
            return SetBrandText;
        }

        /// <summary>
        /// A third character of 0 is checked first, so "T10" is reported as not listed even though
        /// it starts with T1. C and T need a second character of exactly 1, while E, P, M, N, U, A
        /// and H match on the first character alone.
        /// </summary>
        private string GetShangHaiStockStopBrandText(string stopBrand, out bool isAfterPrice)
        {
            isAfterPrice = false; // 初始化输出参数
            string SetBrandText = "--";
            if (string.IsNullOrEmpty(stopBrand) || stopBrand.Length < 2)
            {
                return SetBrandText;
            }
            else
            {
                string stopBrand2 = stopBrand.Substring(0, 2);
                if (stopBrand.Length > 2 && stopBrand[2] == '0')
                {
                    SetBrandText = "未上市";
                }
                else if (stopBrand2 == "C1")
                {
                    SetBrandText = "盘前集合竞价";
                }
                else if (stopBrand2 == "T1")
                {
                    SetBrandText = "连续竞价";
                }
                else if (stopBrand2[0] == 'E')
                {
                    SetBrandText = "闭市";
                }
                else if (stopBrand2[0] == 'P')
                {
                    SetBrandText = "停牌";
                }
                else if (stopBrand2[0] == 'M')
                {
                    SetBrandText = "可恢复交易熔断";
                }
                else if (stopBrand2[0] == 'N')
                {
                    SetBrandText = "不可恢复交易熔断";
                }
                else if (stopBrand2[0] == 'U')
                {
                    SetBrandText = "收盘集合竞价";
                }
                else if (stopBrand2[0] == 'A')
                {
                    SetBrandText = "连续竞价关闭";
                }
                else if (stopBrand2[0] == 'H')
                {
                    SetBrandText = "盘后固价";
                    isAfterPrice = true;
                }

                return SetBrandText;
            }
        }

        /// <summary>
        /// A second character of 1 means suspended and wins over every phase letter, so "T1" shows
        /// suspended while "T0" shows continuous trading. O, T and V need a second character of 0;
        /// the remaining letters match on the first character alone.
        /// </summary>
        private string GetShenZhenStockStopBrandText(string stopBrand, out bool isAfterPrice)
        {
            isAfterPrice = false; // 初始化输出参数
            string SetBrandText = "--";
            if (string.IsNullOrEmpty(stopBrand) || stopBrand.Length < 2)
            {
                return SetBrandText;
            }
            else
            {
                if (stopBrand[1] == '1')
                {
                    SetBrandText = "停牌";
                }
                else if (stopBrand == "O0")
                {
                    SetBrandText = "盘前集合竞价";
                }
                else if (stopBrand == "T0")
                {
                    SetBrandText = "连续竞价";
                }
                else if (stopBrand == "V0")
                {
                    SetBrandText = "波动性中断";
                }
                else if (stopBrand[0] == 'B')
                {
                    SetBrandText = "连续竞价";
                }
                else if (stopBrand[0] == 'C')
                {
                    SetBrandText = "收盘集合竞价";
                }
                else if (stopBrand[0] == 'E')
                {
                    SetBrandText = "闭市";
                }
                else if (stopBrand[0] == 'H')
                {
                    SetBrandText = "临时停牌";
                }
                else if (stopBrand[0] == 'A')
                {
                    SetBrandText = "盘后固价";
                    isAfterPrice = true;
                }
                return SetBrandText;
            }
        }

        /// <summary>
        /// Needs at least three characters. A known closure reason overrides the code and shows
        /// market closed; otherwise the first three characters are mapped.
        /// </summary>
        private string GetHongKongStopBrandText(string stopBrand)
        {
            string SetBrandText = "--";
            if (string.IsNullOrEmpty(stopBrand) || stopBrand.Length < 3)
            {
                return SetBrandText;
            }

            string src = stopBrand.Substring(0, 3);
            if (string.IsNullOrEmpty(_reason))
            {
                SetBrandText = GetHongKongStatusText(src);
            }
            else
            {
                SetBrandText = "闭市";
            }
            return SetBrandText;

        }

        /// <summary>
        /// Same rules as the Hong Kong variant, mapped through the US status table.
        /// </summary>
        private string GetUsaStopBrandText(string stopBrand)
        {
            string SetBrandText = "--";
            if (string.IsNullOrEmpty(stopBrand) || stopBrand.Length < 3)
            {
                return SetBrandText;
            }

            string src = stopBrand.Substring(0, 3);
            if (string.IsNullOrEmpty(_reason))
            {
                SetBrandText = GetUsaStatusText(src);
            }
            else
            {
                SetBrandText = "闭市";
            }
            return SetBrandText;
        }


        /// <summary>
        /// 获取RTHT美股港股关市原因
        /// </summary>
        private async Task<string> RequestReason()
        {
            // Returns null on any failure, a non-zero code or an empty data value; only a
            // successful response with non-empty data returns its text.
            var reasons = string.Empty;

            try
            {
                // When no Hong Kong server code is found, the returned "--" is not JSON, so
                // parsing throws and the catch turns it into null.
                var connectStr = await GetClosedReason();
                using (JsonDocument doc = JsonDocument.Parse(connectStr))
                {
                    JsonElement jObject = doc.RootElement;
                    JsonElement code = jObject.GetProperty("code");
                    // The code property is read as text and then converted, so a numeric 0 and a
                    // string "0" both count as success; non-numeric text throws and is caught
                    // below.
                    if (Convert.ToInt32(code.ToString()) == 0)
                    {
                        JsonElement data = jObject.GetProperty("data");
                        if (string.IsNullOrEmpty(data.ToString()))
                        {
                            return null;
                        }
                        else
                        {
                            reasons = data.ToString();
                            return reasons;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private async Task<string> GetClosedReason()
        {
            // US securities send their own code with market usk, and Hong Kong securities first
            // need a server code with market hk. Other markets send an empty code and market.
            var market = string.Empty;
            var code = string.Empty;
            if (Security.Market.IsOneOfUsa())
            {
                market = "usk";
                code = Security.Code.ToString();
            }
            else if (Security.Market.IsOneOfHongkong())
            {
                var code_ = await GetServerCode(Security);
                if (code_ == null)
                    return "--";

                market = "hk";
                code = code_;
            }
            var reasonss = await Globals.HttpGetStringAsync("https://zx.quotes.example/offshoretrade/status/reason?code=" + code + "&market=" + market);

            return reasonss;
        }

        private async Task<string> GetServerCode(Security sec)
        {
            // Prefers the code from the offshore trade cache. Otherwise it queries the data center
            // by security code and takes the first match's display code, returning null when
            // neither source has one.
            var secu = await OffshoreTradeData.instance.GetDataAsync(Security);
            if (secu == null)
            {
                DataResponseV2 rsp_v2 = await DataCenterExtension.RequestQuerySecuritiesV2(DataCenter.Current, sec.Code.ToString());
                CodeListReplyData reply_data = new CodeListReplyData(rsp_v2);
                if (reply_data.data.Count > 0)
                {
                    CodeListItem itemdata = reply_data.data.First();
                    return itemdata.code_display;
                }
            }
            else
            {
                return secu.StockCode;
            }
            return null;
        }

        /// <summary>
        /// Looks up the snapshot for Security at CurTime. A missing row leaves an empty dictionary,
        /// which update_data treats as no change.
        /// </summary>
        private void RequestHistoryData()
        {
            try
            {
                // 从数据中心获取一个历史截点的行情数据，该数据是基于 ExtendedFieldValue
                Dictionary<Field, FieldValue> row = TrendDetailsDataCache.instance.GetDataItem(Security, CurTime, CurtimeFields);
                //对 ExtendedFieldValue 的数值进行处理，这里是用来过滤数据的。获取到最简单与 field 对应的值的列表
                Dictionary<Field, Object> data = new Dictionary<Field, Object>();


                if (row != null)
                {
                    data = row.ConvertToObjectDic();
                }

                // 更新 UI 界面上显示的数据
                update_data(data);

            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(SecurityInfoViewModel)}::{nameof(RequestHistoryData)} {exp.Message} {exp.StackTrace}", true);
            }

        }

        /// <summary>
        /// The first character picks the trading phase, and a second character of 1 overrides it
        /// with suspended; for example "T10" gives suspended. Input needs at least two characters;
        /// callers pass three.
        /// </summary>
        internal static string GetHongKongStatusText(string stop)
        {
            string SetBrandText = "--";
            if (stop[0] == 'O' || stop[0] == 'D' || stop[0] == 'Z')
            {
                SetBrandText = "开市前阶段";
            }
            else if (stop[0] == 'T')
            {
                SetBrandText = "持续交易时段";
            }
            else if (stop[0] == 'C')
            {
                SetBrandText = "收市竞价";
            }
            else if (stop[0] == 'B')
            {
                SetBrandText = "闭市";
            }
            if (stop[1] == '1')
            {
                SetBrandText = "停牌";
            }
            return SetBrandText;
        }

        /// <summary>
        /// Same scheme for US codes: P, O, B and C select the pre-market, regular, after-hours and
        /// closed phases, and a second character of 1 means suspended.
        /// </summary>
        internal static string GetUsaStatusText(string stop)
        {
            string SetBrandText = "--";
            if (stop[0] == 'P')
            {
                SetBrandText = "盘前交易阶段";
            }
            else if (stop[0] == 'O')
            {
                SetBrandText = "盘中交易阶段";
            }
            else if (stop[0] == 'B')
            {
                SetBrandText = "盘后交易阶段";
            }
            else if (stop[0] == 'C')
            {
                SetBrandText = "闭市";
            }
            if (stop[1] == '1')
            {
                SetBrandText = "停牌";
            }
            return SetBrandText;
        }
    }
}
