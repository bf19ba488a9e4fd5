/*
 * Drives the quote screen for one selected security and a watch list. Each Refresh handler is
 * bound to a command that the view fires on a property change, and it reads the new security or
 * security list from the event arguments. Every handler follows the same order: stop and clear its
 * push-job group in FetchHelper, fetch a snapshot, assign it to a bound property, then subscribe
 * to real-time pushes whose handlers patch that snapshot in place. Pointer commands on the trend
 * and candlestick charts feed a debounced background calculation that fills the crosshair slider
 * texts and the floating readout. The add/remove command edits the main controller's watch list
 * and hands the main view model a copy of it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Reactive;
using System.Runtime.InteropServices;

using Avalonia;
using Avalonia.Threading;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Layout;

using ReactiveUI;
using DynamicData;

using Privotec.Core;
using Privotec.Core.Protocols;
using TimeZoneMarketInfoService = Privotec.Sdk.TimeZoneMarketInfoService;

using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using DrabeTia.Mvvm.Helpers;
using DrabeTia.Mvvm.Controller;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;

namespace DrabeTia.Mvvm.ViewModels
{
    public class QuoteViewModel : ViewModelBase
    {
        /// <summary>
        /// Pixel inset between a chart control's bounds and its plotting area. The crosshair
        /// visibility test and every slider calculation subtract it from the pointer position and
        /// from the chart height.
        /// </summary>
        private const int OxyPlotMargin = 8;

        /// <summary>
        /// Currently shown security. It is replaced only through the WatchSecurity setter, which
        /// also re-registers its price subscription, and push handlers compare pushed codes against
        /// it.
        /// </summary>
        private WatchSecurity _watchSecurity;
        private ObservableCollection<WatchSecurity> _watchList = new ObservableCollection<WatchSecurity>();
        /// <summary>
        /// Fields shown in the key-figure board, in display order. RefreshWatchData fetches and
        /// subscribes exactly these, minus the price-limit fields for Hong Kong and US markets.
        /// </summary>
        private ObservableCollection<QuoteField> _displayQuoteFields = new ObservableCollection<QuoteField>() {
            QuoteFields.high,
            QuoteFields.open,
            QuoteFields.low,
            QuoteFields.prev_close,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.volume_ratio,
            QuoteFields.turnover_rate,

            QuoteFields.amplitude,
            QuoteFields.real_turnover_rate,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.out_volume,
            QuoteFields.in_volume,

            QuoteFields.static_price_earnings,
            QuoteFields.price_earnings_ttm,

            QuoteFields.market_capitalization,

            QuoteFields.LTSZ,

            QuoteFields.ZGB,
            QuoteFields.outstanding_shares,
        };
        private ObservableCollection<QuoteTradingHistoryData> _quoteTradingHistoryDatas = new ObservableCollection<QuoteTradingHistoryData>();
  

        private string _f10Address = "";
        /// <summary>
        /// Guard flag taken with Interlocked.Exchange by the trade and trend push handlers: it is 1
        /// while one of them checks that a push belongs to WatchSecurity and 0 otherwise. A handler
        /// that finds it already at 1 skips the check and processes its push as is.
        /// </summary>
        private int usingsource = 0;
        /// <summary>
        /// Label of the watch-list toggle button, set by RefreshQuoteDetail and
        /// DeleteOrAddWatchSecurity from whether the security is in the controller's list.
        /// </summary>
        private string _deleteOrAddWatchText = "";
        public string F10Address
        {
            get => _f10Address;
            set => this.RaiseAndSetIfChanged(ref _f10Address, value);
        }
        public string DeleteOrAddWatchText
        {
            get => _deleteOrAddWatchText;
            set => this.RaiseAndSetIfChanged(ref _deleteOrAddWatchText, value);
        }
        /// <summary>
        /// One token source per pointer move. CaculatePosition cancels every other source in this
        /// set, so only the newest move finishes its readout calculation.
        /// </summary>
        private HashSet<CancellationTokenSource> cancellationTokenSources = new HashSet<CancellationTokenSource>();

        public ObservableCollection<WatchSecurity> WatchList
        {
            get => _watchList;
            set => this.RaiseAndSetIfChanged(ref _watchList, value);
        }

        public WatchSecurity WatchSecurity
        {
            get => _watchSecurity;
            set
            {                
                // A rejected value leaves the current selection and its price subscription
                // untouched.
                if (value.IsBad())
                {
                    Logger.Info($"WatchSecurity:{this._watchSecurity?.Code} is bad");
                    return;
                }
                // Only a change of the underlying Security resets the crosshair, informs the main
                // view model and resubscribes. Assigning another WatchSecurity object for the same
                // security only swaps the reference.
                if (this._watchSecurity == null || this._watchSecurity.Security != value.Security)
                {
                    this.CrossLineAndFloatWindowVisible = false;
                    Controller.MainController.Instance.MainViewModel.Security = value;
                    WatchSecurityPushJobRegister(value.Security);
                }

                this.RaiseAndSetIfChanged(ref _watchSecurity, value);
                // The button label is raised again here so the view re-reads it whenever the
                // selection object changes.
                this.RaisePropertyChanged("DeleteOrAddWatchText");
            }
        }

        /// <summary>
        /// Keeps one price subscription for the selected security. The job group is stopped and
        /// emptied before the new job is added, so pushes for the previous selection no longer
        /// reach this view model.
        /// </summary>
        private void WatchSecurityPushJobRegister(Security security)
        {
            FetchHelper.WatchSecurityPushjobs.Stop();
            FetchHelper.WatchSecurityPushjobs.Clear();


            var fieldList = new List<QuoteField>
            {
                QuoteFields.security_name,
                QuoteFields.latest,
                QuoteFields.prev_close,
                QuoteFields.rise_percentage,
                QuoteFields.rise_amount
            };

            // The subscription covers name, latest, previous close and change fields. The handler
            // below copies only latest, change amount and change percentage into WatchSecurity.
            var job = DataCenterExtension.SubscribeRealtimeV2(DataCenter.Current, security, fieldList);
            job.Pushed += (pushJob, rspV2) => {
                try
                {
                    // Decodes the push against the same field list used to subscribe, then picks
                    // the row for this security. A push without such a row is ignored.
                    GenericSubscribePushData push_data = new GenericSubscribePushData(rspV2 as DataResponseV2, fieldList);
                    Dictionary<Field, object> dic = push_data.find_data_by_security(security);

                    if (dic == null)
                        return;

                    // A row without full_code is skipped entirely, even if it carries prices.
                    if (dic.ContainsKey(QuoteFields.full_code))
                    {
                        if (this.WatchSecurity != null)
                        {
                            // Decimal count for this code, passed to Price so pushed doubles keep
                            // the security's display precision.
                            uint codeDecimalValue = security.GetCodeDecimal();
                            if (dic.TryGetValue(QuoteFields.latest, out object msgLatest))
                            {
                                this.WatchSecurity.Latest = new Price(msgLatest.ValueAsDouble(),codeDecimalValue);
                            }

                            if (dic.TryGetValue(QuoteFields.rise_amount, out object msgRise))
                            {
                                this.WatchSecurity.Rise = new Price(msgRise.ValueAsDouble(), codeDecimalValue);
                            }

                            if (dic.TryGetValue(QuoteFields.rise_percentage, out object msgRisePercentage))
                            {
                                this.WatchSecurity.RisePercentage = msgRisePercentage.ValueAsDouble();
                            }
                        }
                    }
                } catch(Exception exp)
                {
                    Logger.Info(exp.StackTrace);
                }                
            };
            // Joining the group lets the next selection change stop this job through Stop and
            // Clear.
            FetchHelper.WatchSecurityPushjobs.Add(job);
        }

        /// <summary>
        /// Crosshair position in chart pixels. OnMouseMoveHandler writes it from the pointer, and
        /// CaculatePosition snaps the X value to the nearest data column.
        /// </summary>
        private double _HorizontalLineY;
        private double _VerticalLineX;
        /// <summary>
        /// Texts for the bottom (time), left and right slider labels at the crosshair.
        /// </summary>
        private string _BottomSliderText;
        private string _LeftSliderText;
        private string _RightSliderText;
        private bool _CrossLineVisible;
        private bool _FloatWindowVisible;
        /// <summary>
        /// Set by a mouse press once both chart period arrays exist. It is cleared when the
        /// selected security changes and whenever SelectedIndex is read.
        /// </summary>
        private bool _CrossLineAndFloatWindowVisible;
        private int _SelectedIndex;
        /// <summary>
        /// Readout for the floating window. It is always replaced with a fresh copy of Trend_dic or
        /// Kline_dic, so the new reference raises a property change.
        /// </summary>
        private Dictionary<QuoteField, object> _FloatWindowData;
        private ObservableCollection<SecurityWatchData> _securityDataList;
        /// <summary>
        /// Ask and bid rows of the order book. Pushes replace them row by row instead of replacing
        /// the collections.
        /// </summary>
        private ObservableCollection<QuoteAskBidData> _securityAskDatas;
        private ObservableCollection<QuoteAskBidData> _securityBidDatas;
        private ObservableCollection<NewsInfo> _stockInfoList;
        private NewsInfo _selectedStockInfo;
        private NewsInfo _selectedAnnouncement;
        private ObservableCollection<NewsInfo> _announcementList;
        /// <summary>
        /// Trend points keyed by minute, together with MaxPrice, MinPrice, MaxVolume and PrevClose.
        /// TradeTrend_Pushed mutates these in place.
        /// </summary>
        private TradingTrendData _tradingTrendDatas;
        /// <summary>
        /// Session boundaries as consecutive open/close pairs. TotalMinutes and the push time
        /// filter both rely on this pairing.
        /// </summary>
        private DateTime[] _tradingTrendPeriods;
        private TradingKLineData _tradingKLineDatas;
        private DateTime[] _tradingKLinePeriods;
        /// <summary>
        /// Working dictionaries reused across pointer moves and trend pushes. They keep the last
        /// readout, so a push for the minute under the crosshair can update it.
        /// </summary>
        private Dictionary<QuoteField, object> Trend_dic = new Dictionary<QuoteField, object>();
        private Dictionary<QuoteField, object> Kline_dic = new Dictionary<QuoteField, object>();
        private DateTime _CurTime;
        /// <summary>
        /// Numeric format for prices: "F" plus the security's decimal count. The trend and
        /// candlestick refreshes set it.
        /// </summary>
        public string _PriceFormat;
        /// <summary>
        /// Set by RefreshTradingHistoryData for Shenzhen A and B shares. Each pushed tick copies it
        /// into IsShowTradingCount.
        /// </summary>
        private bool isShenZhen;
        /// <summary>
        /// Right-hand pixel limit for the crosshair. It holds the X of the last data column as
        /// computed by the most recent CaculatePosition run.
        /// </summary>
        private double rightmost;
        public DateTime CurTime
        {
            get => _CurTime;
            set => this.RaiseAndSetIfChanged(ref _CurTime, value);
        }
        public string PriceFormat
        {
            get => _PriceFormat;
            set => this.RaiseAndSetIfChanged(ref _PriceFormat, value);
        }

        
        public double HorizontalLineY { get => _HorizontalLineY; set => this.RaiseAndSetIfChanged(ref _HorizontalLineY, value); }
        public double VerticalLineX { get => _VerticalLineX; set => this.RaiseAndSetIfChanged(ref _VerticalLineX, value); }
        public string BottomSliderText { get => _BottomSliderText; set => this.RaiseAndSetIfChanged(ref _BottomSliderText, value); }
        public string LeftSliderText { get => _LeftSliderText; set => this.RaiseAndSetIfChanged(ref _LeftSliderText, value); }
        public string RightSliderText { get => _RightSliderText; set => this.RaiseAndSetIfChanged(ref _RightSliderText, value); }
        public bool CrossLineVisible { get => _CrossLineVisible; set => this.RaiseAndSetIfChanged(ref _CrossLineVisible, value); }
        public bool FloatWindowVisible { get => _FloatWindowVisible; set => this.RaiseAndSetIfChanged(ref _FloatWindowVisible, value); }
        public bool CrossLineAndFloatWindowVisible { get => _CrossLineAndFloatWindowVisible; set => this.RaiseAndSetIfChanged(ref _CrossLineAndFloatWindowVisible, value); }
        public int SelectedIndex
        {
            get
            {
                // Reading the index also hides the crosshair and floating window, so every read
                // from a binding resets that state. TradeTrend_Pushed reads _SelectedIndex
                // directly, which has no such effect.
                this.CrossLineAndFloatWindowVisible = false;
                return _SelectedIndex;
            }
            set => this.RaiseAndSetIfChanged(ref _SelectedIndex, value);
        }
        public Dictionary<QuoteField, object> FloatWindowData
        {
            get => _FloatWindowData;
            set => this.RaiseAndSetIfChanged(ref _FloatWindowData, value);
        }       
        public ObservableCollection<SecurityWatchData> SecurityDataList
        {
            get => _securityDataList;
            set => this.RaiseAndSetIfChanged(ref _securityDataList, value);
        }
        public ObservableCollection<QuoteField> DisplayQuoteFields
        {
            get => _displayQuoteFields;
            set => this.RaiseAndSetIfChanged(ref _displayQuoteFields, value);
        }
        public ObservableCollection<QuoteAskBidData> SecurityAskDatas
        {
            get => _securityAskDatas;
            set => this.RaiseAndSetIfChanged(ref _securityAskDatas, value);
        }
        public ObservableCollection<QuoteAskBidData> SecurityBidDatas
        {
            get => _securityBidDatas;
            set => this.RaiseAndSetIfChanged(ref _securityBidDatas, value);
        }
        /// <summary>Both sides of the order book, as the order-book board (BidAskBoard) reads them.</summary>
        public SecurityAskBidData AskBidData => new SecurityAskBidData { AskDatas = SecurityAskDatas, BidDatas = SecurityBidDatas };
        public ObservableCollection<NewsInfo> StockInfoList
        {
            get => _stockInfoList;
            set => this.RaiseAndSetIfChanged(ref _stockInfoList, value);
        }
        public NewsInfo SelectedStockInfo
        {
            get => _selectedStockInfo;
            set => this.RaiseAndSetIfChanged(ref _selectedStockInfo, value);
        }
        public NewsInfo SelectedAnnouncement
        {
            get => _selectedAnnouncement;
            set => this.RaiseAndSetIfChanged(ref _selectedAnnouncement, value);
        }
        public ObservableCollection<NewsInfo> AnnouncementList
        {
            get => _announcementList;
            set => this.RaiseAndSetIfChanged(ref _announcementList, value);
        }
        public ObservableCollection<QuoteTradingHistoryData> QuoteTradingHistoryDatas
        {
            get => _quoteTradingHistoryDatas;
            set
            {
                this.RaiseAndSetIfChanged(ref _quoteTradingHistoryDatas, value);          
            }
        }
        public TradingTrendData TradingTrendDatas
        {
            get => _tradingTrendDatas;
            set => this.RaiseAndSetIfChanged(ref _tradingTrendDatas, value);
        }
        public DateTime[] TradingTrendPeriods
        {
            get => _tradingTrendPeriods;
            set => this.RaiseAndSetIfChanged(ref _tradingTrendPeriods, value);
        }
        public TradingKLineData TradingKLineDatas
        {
            get => _tradingKLineDatas;
            set => this.RaiseAndSetIfChanged(ref _tradingKLineDatas, value);
        }
        public DateTime[] TradingKLinePeriods
        {
            get => _tradingKLinePeriods;
            set => this.RaiseAndSetIfChanged(ref _tradingKLinePeriods, value);
        }

        /// <summary>
        /// The widgets hand the Security they show (PrivotecControl.Security); the selection's
        /// WatchSecurity carries its quote, any other security comes bare.
        /// </summary>
        private SecurityBase SecurityOf(AvaloniaPropertyChangedEventArgs args) => args.NewValue as SecurityBase
            ?? (WatchSecurity != null && WatchSecurity.Security.Equals(args.NewValue) ? WatchSecurity : new SecurityBase { Security = args.NewValue as Security });

        /// <summary>
        /// Each Refresh command takes property-change arguments whose NewValue carries the input: the
        /// security (read through SecurityOf) for the single-security refreshes, and a
        /// List&lt;Security&gt; for the watch list.
        /// </summary>
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshNewsCommand { get; private set; }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchListCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshWatchDataCommand { get; private set; }
        public ReactiveCommand<Security, Unit> RefreshF10AddressCommand { get; private set; }
        public ReactiveCommand<Security, Unit> DeleteWatchSecurityCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshAskBidDataCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingHistoryCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingTrendCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshTradingKLineCommand { get; private set; }
        public ReactiveCommand<AvaloniaPropertyChangedEventArgs, Unit> RefreshQuoteDetailCommand { get; private set; }
        

        /// <summary>
        /// Pointer commands from the trend and candlestick charts. The move handler expects the
        /// event source to lie inside one of those two chart types.
        /// </summary>
        public ReactiveCommand<PointerEventArgs, Unit> MouseMoveCommand { get; private set; }
        public ReactiveCommand<PointerEventArgs, Unit> MouseEnterCommand { get; private set; }
        public ReactiveCommand<PointerEventArgs, Unit> MouseLeaveCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> MouseDownCommand { get; private set; }       

        

        /// <summary>
        /// Wires every command to its handler and starts the clock timer. No data is fetched until
        /// the view fires a refresh command.
        /// </summary>
        public QuoteViewModel()
        {
            RefreshNewsCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshNews(args));
            RefreshWatchListCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshWatchList(args));
            RefreshWatchDataCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshWatchData(args));
            RefreshAskBidDataCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshAskBidData(args));
            RefreshTradingHistoryCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshTradingHistoryData(args));
            RefreshF10AddressCommand = ReactiveCommand.Create<Security>(args => this.RefreshF10AddressData(new SecurityBase { Security = args }));
            RefreshTradingTrendCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshTradingTrendData(args));
            RefreshTradingKLineCommand = ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshTradingKLineData(args));
            DeleteWatchSecurityCommand = ReactiveCommand.Create<Security>(arg => this.DeleteOrAddWatchSecurity(new SecurityBase { Security = arg }));
            RefreshQuoteDetailCommand= ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>(args => this.RefreshQuoteDetail(args));
            MouseMoveCommand = ReactiveCommand.Create<PointerEventArgs>(args => this.OnMouseMoveHandler(args));
            MouseDownCommand = ReactiveCommand.Create<RoutedEventArgs>(arg => this.OnMouseDownHandler(arg));
            MouseEnterCommand = ReactiveCommand.Create<PointerEventArgs>(args => this.OnMouseEnterHandler(args));
            MouseLeaveCommand = ReactiveCommand.Create<PointerEventArgs>(args => this.OnMouseLeaveHandler(args));
            this.InitTime();
        }

        private void InitTime()
        {
            // DispatcherTimer ticks on the UI thread once per second, so CurTime is set without
            // marshalling.
            var dt = new DispatcherTimer();
            dt.Tick += ShowCurTimer;
            dt.Interval = new TimeSpan(0, 0, 0, 1, 0);
            dt.Start();
        }

        private void ShowCurTimer(object sender, EventArgs e)
        {
            this.CurTime = System.DateTime.Now;
        }

        /// <summary>
        /// Fetches the news list and the announcement list in parallel and assigns them only after
        /// both finish. If either fetch throws, the exception is logged and neither list changes.
        /// </summary>
        private async void RefreshNews(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshNews");

            try
            {
                var security = SecurityOf(args).Security;                

                if (security.IsBad())
                    return;

                List<Task<ObservableCollection<NewsInfo>>> taskList = new List<Task<ObservableCollection<NewsInfo>>>();

                taskList.Add(FetchHelper.FetchNewsInfoListData(security, InfoType.InfoRendundantByTime));
                taskList.Add(FetchHelper.FetchNewsInfoListData(security, InfoType.Announcement));
                // WhenAll returns results in task order, so index 0 is the news list and index 1
                // the announcements.
                var result = await Task.WhenAll(taskList.ToArray());
                this.StockInfoList = result[0];
                this.AnnouncementList = result[1];
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }
            Logger.Info($"ENDRefreshNews");
        }

        /// <summary>
        /// Replaces the whole watch list. Old push jobs are stopped first, the snapshot is fetched
        /// and assigned, and only then are new jobs subscribed, so every push finds its row already
        /// in WatchList.
        /// </summary>
        private async void RefreshWatchList(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshWatchList");

            try
            {
                var listSecurity = args.NewValue as List<Security>;

                // A NewValue that is not a List<Security> returns early, leaving the current list
                // and its subscriptions running.
                if (listSecurity == null)
                    return;

                // Stopping before the await means no old push can land on the list while the new
                // snapshot is being fetched.
                FetchHelper.WatchListPushjobs.Stop();
                FetchHelper.WatchListPushjobs.Clear();

                // fetch from data center
                this.WatchList = await FetchHelper.FetchWatchListData(args.NewValue as List<Security>);

                var fieldList = new List<QuoteField>
                            {
                                QuoteFields.security_name,
                                QuoteFields.latest,
                                QuoteFields.prev_close,
                                QuoteFields.rise_percentage,
                                QuoteFields.rise_amount
                            };

                // register push service
                var jobs = DataCenterExtension.SubscribeRealtimeV2(DataCenter.Current, args.NewValue as List<Security>, fieldList);
                // SubscribeRealtimeV2 on a list yields several jobs. They all share
                // WatchList_Pushed and join the group that the next refresh stops.
                foreach (var job in jobs)
                {
                    job.Pushed += WatchList_Pushed;
                    FetchHelper.WatchListPushjobs.Add(job);
                }
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }
            Logger.Info($"ENDRefreshWatchList");
        }

        /// <summary>
        /// Applies a watch-list push to matching rows. Each pushed row is matched by comparing its
        /// full_code string with Security.ToString(), and rows for codes not in WatchList are
        /// dropped. Latest, change amount and change percentage are each written only when present
        /// in the push.
        /// </summary>
        private void WatchList_Pushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                var fieldList = new List<QuoteField>
                            {
                                QuoteFields.security_name,
                                QuoteFields.latest,
                                QuoteFields.rise_percentage,
                                QuoteFields.rise_amount
                            };

                GenericSubscribePushData push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fieldList);

                foreach (var dic in push_data.data.Values)
                {
                    if (dic.ContainsKey(QuoteFields.full_code))
                    {
                        var full_code = dic[QuoteFields.full_code].ValueAsString();
                        // Matching runs on a copy of WatchList, but the WatchSecurity objects
                        // found are the same instances as in the bound list, so setting their
                        // properties updates the view.
                        var watchSecurityList = WatchList.ToList();
                        var watch = watchSecurityList.Find(f => f.Security.ToString() == full_code);
                        if (watch != null)
                        {
                            uint codeDecimalValue = watch.Security.GetCodeDecimal();
                            int qId = watchSecurityList.IndexOf(watch);                            

                            if (dic.TryGetValue(QuoteFields.latest, out object msgLatest))
                            {
                                watch.Latest = new Price(msgLatest.ValueAsDouble(), codeDecimalValue);
                            }    

                            if (dic.TryGetValue(QuoteFields.rise_amount, out object msgRise))
                            {
                                watch.Rise = new Price(msgRise.ValueAsDouble(), codeDecimalValue);
                            }

                            if (dic.TryGetValue(QuoteFields.rise_percentage, out object msgRisePercentage))
                            {
                                watch.RisePercentage = msgRisePercentage.ValueAsDouble();
                            }
                        }
                    }
                }
            } catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }            
        }

        /// <summary>
        /// Fills the key-figure board for one security and keeps it live: fetch values for the
        /// chosen fields, assign them to SecurityDataList, then subscribe to the same fields.
        /// </summary>
        private async void RefreshWatchData(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshWatchData");
            try
            {
                var security = SecurityOf(args).Security;

                if (security.IsBad())
                    return;

                // Stopping first means a push from the previous security's board job cannot write
                // into the new board.
                FetchHelper.BriefBoardPushjobs.Stop();
                FetchHelper.BriefBoardPushjobs.Clear();

                // fetch from data center
                List<QuoteField> actualDisplayFields = new List<QuoteField>();
                // Hong Kong and US securities drop upperlim and lowerlim. The same reduced list is
                // used for the fetch, the subscription and the decoding of pushes, so all three
                // stay aligned.
                if (security.Market.IsOneOfHongkong() || security.Market.IsOneOfUsa())
                {
                    actualDisplayFields = _displayQuoteFields.Except(
                        new List<QuoteField>() {
                            QuoteFields.upperlim,
                            QuoteFields.lowerlim
                        }
                        ).ToList();
                }
                else
                {
                    actualDisplayFields = _displayQuoteFields.ToList();
                }
                

                var result = await FetchHelper.FetchWatchSecurityData(security, actualDisplayFields);

                this.SecurityDataList = result;

                // register push service
                var job = DataCenterExtension.SubscribeRealtimeV2(DataCenter.Current, security, actualDisplayFields);
                job.Pushed += (pushJob, rsp_v2) => Dispatcher.UIThread.Post(() => {
                    try
                    {
                        GenericSubscribePushData push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, actualDisplayFields);

                        // Rows are looked up by the security selected when the push arrives, not
                        // by the security captured at subscription time.
                        Dictionary<Field, object> dic = push_data.find_data_by_security(this.WatchSecurity.Security);

                        if (dic == null)
                            return;

                        foreach (var item in dic)
                        {
                            // For each pushed field, the matching board row is found by FieldInfo
                            // and replaced by a new SecurityWatchData that keeps the old PrevClose
                            // and takes the new value. Replacing the element makes the collection
                            // raise a change for that index. Pushed fields with no board row are
                            // ignored.
                            var securityWatchDataList = this.SecurityDataList.ToList();

                            SecurityWatchData dataItem = securityWatchDataList.Find(f => f.FieldInfo == item.Key);                            

                            if (dataItem != null)
                            {
                                int index = securityWatchDataList.IndexOf(dataItem);

                                SecurityWatchData newSecurityDataItem = new SecurityWatchData();

                                newSecurityDataItem.FieldInfo = dataItem.FieldInfo;
                                newSecurityDataItem.PrevClose = dataItem.PrevClose;
                                newSecurityDataItem.FieldValue = item.Value;
                                newSecurityDataItem.Security = this.WatchSecurity.Security;

                                SecurityDataList[index] = newSecurityDataItem;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.Info(exp.StackTrace);
                    }
                     
                });
                // The board job joins its own group, separate from the price and order-book jobs,
                // so each refresh stops only its own kind.
                FetchHelper.BriefBoardPushjobs.Add(job);
            }
            catch (Exception exp)
            {
                Logger.Error(exp.StackTrace);
            }            
            Logger.Info($"ENDRefreshWatchData"); 
        }

        /// <summary>
        /// Loads the five-level order book and keeps it updated. The snapshot comes back as ask
        /// rows (Item1) and bid rows (Item2), each row knowing its price field.
        /// FetchHelper.DicPriceIdToCountId maps each price field to its count field.
        /// </summary>
        private async void RefreshAskBidData(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshAskBidData");

            try
            {
                var security = SecurityOf(args).Security;

                if (security.IsBad())
                    return;

                // Clears the previous security's order-book job before the fetch, so its pushes
                // cannot rewrite the new rows.
                FetchHelper.AskBidPushjobs.Stop();
                FetchHelper.AskBidPushjobs.Clear();

                // fetch from data center
                var fieldList = new List<QuoteField>
                {
                    QuoteFields.ask_count_1, QuoteFields.ask_price_1,
                    QuoteFields.ask_count_2, QuoteFields.ask_price_2,
                    QuoteFields.ask_count_3, QuoteFields.ask_price_3,
                    QuoteFields.ask_count_4, QuoteFields.ask_price_4,
                    QuoteFields.ask_count_5, QuoteFields.ask_price_5,

                    QuoteFields.bid_count_1, QuoteFields.bid_price_1,
                    QuoteFields.bid_count_2, QuoteFields.bid_price_2,
                    QuoteFields.bid_count_3, QuoteFields.bid_price_3,
                    QuoteFields.bid_count_4, QuoteFields.bid_price_4,
                    QuoteFields.bid_count_5, QuoteFields.bid_price_5,

                    QuoteFields.full_code
                };

                var result = await FetchHelper.FetchSecurityAskBidData(security, fieldList);
                this.SecurityAskDatas = result.Item1;
                this.SecurityBidDatas = result.Item2;
                this.RaisePropertyChanged(nameof(AskBidData));

                // register push service
                var job = DataCenterExtension.SubscribeRealtimeV2(DataCenter.Current, security, fieldList);
                job.Pushed += (pushJob, rsp_v2) => Dispatcher.UIThread.Post(() => {

                    try
                    {
                        GenericSubscribePushData push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fieldList);
                        Dictionary<Field, object> dic = push_data.find_data_by_security(security);
                        if (dic == null)
                            return;

                        // Only a push carrying both first-level counts is treated as a book
                        // update. Other pushes leave both sides unchanged.
                        if (dic.Any() && dic.ContainsKey(QuoteFields.bid_count_1) && dic.ContainsKey(QuoteFields.ask_count_1))
                        {
                            uint codeDecimalValue = security.GetCodeDecimal();
                            int index = 0;
                            while (index < SecurityAskDatas.Count)
                            {
                                var item = SecurityAskDatas[index];
                                var priceItem = new QuoteAskBidData(item);
                                if (dic.ContainsKey(item.FieldInfo))
                                {
                                    // A price of 0 is shown as NaN, meaning no quote at that
                                    // level. A field missing from the push keeps the value copied
                                    // from the old row.
                                    priceItem.Price = new Price((dic[item.FieldInfo].ValueAsDouble() == 0) ? Double.NaN : dic[item.FieldInfo].ValueAsDouble(), codeDecimalValue);
                                }                                                                       
                                if (dic.ContainsKey(FetchHelper.DicPriceIdToCountId[item.FieldInfo]))
                                {
                                    // Counts follow the same rule: 0 becomes NaN, and a missing
                                    // count keeps the copied value.
                                    priceItem.Count = dic[FetchHelper.DicPriceIdToCountId[item.FieldInfo]].ValueAsDouble() == 0 ? Double.NaN : dic[FetchHelper.DicPriceIdToCountId[item.FieldInfo]].ValueAsDouble();
                                }
                                
                                // Hong Kong counts are multiplied by 100, so a pushed count of 12
                                // is shown as 1200. NaN stays NaN.
                                if (security.Market.IsOneOfHongkong()) {

                                    priceItem.Count = priceItem.Count * 100d;
                                }

                                // Each row is replaced with a new QuoteAskBidData, so the bound
                                // list raises a replace for that position. The ask side goes
                                // through the Replace extension by item, and the bid side below
                                // through the indexer.
                                SecurityAskDatas.Replace(item, priceItem);
                                ++index;
                                                                                       
                            }

                            for (int i = 0; i < SecurityBidDatas.Count; i++)
                            {
                                var item = SecurityBidDatas[i];
                                QuoteAskBidData priceItem = new QuoteAskBidData(item);
                                if (dic.ContainsKey(item.FieldInfo))
                                {
                                    priceItem.Price = new Price((dic[item.FieldInfo].ValueAsDouble() == 0) ? Double.NaN : dic[item.FieldInfo].ValueAsDouble(), codeDecimalValue);
                                }                                   
                                if (dic.ContainsKey(FetchHelper.DicPriceIdToCountId[item.FieldInfo]))
                                {
                                    priceItem.Count = dic[FetchHelper.DicPriceIdToCountId[item.FieldInfo]].ValueAsDouble() == 0 ? Double.NaN : dic[FetchHelper.DicPriceIdToCountId[item.FieldInfo]].ValueAsDouble();
                                }
                                                                   
                                if (security.Market.IsOneOfHongkong()) {
                                    priceItem.Count = priceItem.Count * 100d;
                                }

                                SecurityBidDatas[i] = priceItem;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.Info(exp.StackTrace);
                    }
                });
                FetchHelper.AskBidPushjobs.Add(job);
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(RefreshTradingHistoryData)};StackTrace:{exp.StackTrace}");
            }            
            Logger.Info($"ENDRefreshAskBidData");
        }

        /// <summary>
        /// Loads the trade-tick list and appends live ticks to it. The snapshot fetch receives the
        /// Shenzhen flag, and the subscription uses the same field list, handled by
        /// TradeHistory_Pushed.
        /// </summary>
        private async void RefreshTradingHistoryData(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshTradingHistoryData");

            try
            {
                var security = SecurityOf(args).Security;

                if (security.IsBad())
                    return;

                // Reset before the market test, so a previous Shenzhen selection does not carry
                // over to the next security.
                isShenZhen = false;

                if (security.Market.IsOneOf(new Market[] { Markets.ShenzhenStockA, Markets.ShenzhenStockB }))
                    isShenZhen = true;                

                FetchHelper.TradeHistoryPushjobs.Stop();
                FetchHelper.TradeHistoryPushjobs.Clear();

                // fetch from data center
                var fields = new List<QuoteField>
                {
                    QuoteFields.date_time,
                    QuoteFields.latest,
                    QuoteFields.volclass,
                    QuoteFields.transaction_count,
                    QuoteFields.latest_transaction_volume,
                    QuoteFields.QZXCCBHL
                };

                var result = await FetchHelper.FetchTradingHistoryData(security, fields, isShenZhen);
                this.QuoteTradingHistoryDatas = result;
                // register push service
                var job = DataCenterExtension.SubscribeTradeHistoryV2(DataCenter.Current, security, fields);
                job.Pushed += TradeHistory_Pushed;
                FetchHelper.TradeHistoryPushjobs.Add(job);
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(RefreshTradingHistoryData)};StackTrace:{exp.StackTrace}");
            }
            Logger.Info($"ENDRefreshTradingHistoryData");
        }
        /// <summary>
        /// Appends pushed ticks to QuoteTradingHistoryDatas. Per-tick trade counts are derived from
        /// the running transaction_count against the baseline held in FetchHelper.PreBidCountUp.
        /// </summary>
        private void TradeHistory_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.Post(() => TradeHistory_Pushed(pushJob, data_response));
                return;
            }
            try
            {
                TradeHistoryReplyData push_data = new TradeHistoryReplyData(data_response as DataResponseV2, false);
                // The security check runs only when this handler wins the usingsource flag. If the
                // trend handler holds it at that moment, the check is skipped. A push for another
                // code releases the flag and is dropped.
                if (Interlocked.Exchange(ref usingsource, 1) == 0)
                {
                    if (push_data.security != this.WatchSecurity.Security)
                    {
                        Interlocked.Exchange(ref usingsource, 0);
                        Logger.Error($"{nameof(TradeHistory_Pushed)}推送错误 {push_data.security}->{this.WatchSecurity.Security}");
                        return;
                    }
                    Interlocked.Exchange(ref usingsource, 0);
                }

                
                // Every appended tick carries the previous close of the current selection, used
                // for colouring against the prior day.
                double preClose = WatchSecurity.PrevClose;
                foreach (var p in push_data.data)
                {
                    // transaction_count is a running total. Each tick's trade count is its
                    // difference from FetchHelper.PreBidCountUp.
                    double newBidCountUp = p.values[QuoteFields.transaction_count].ValueAsDouble();

                    // A tick whose time equals the last row's time, or whose count is NaN, is not
                    // appended, so a repeated push of the newest tick adds nothing.
                    if (this.QuoteTradingHistoryDatas.Last().TradingTime != p.date_time && !double.IsNaN(newBidCountUp))
                    {
                        int volclass = 0;
                        int PoS = 0; //校准
                        if (p.values.TryGetValue(QuoteFields.volclass, out FieldValue VolPros))
                        {
                            volclass = VolPros.ValueAsInt32();

                            // For volclass 16, 17 or 21, the QZXCCBHL field supplies an integer
                            // added both to this tick's count and to the stored running count.
                            if (Convert.ToInt32(volclass) == 16 || Convert.ToInt32(volclass) == 17 || Convert.ToInt32(volclass) == 21)
                            {
                                if (p.values.TryGetValue(QuoteFields.QZXCCBHL, out FieldValue numricRatio))
                                {
                                    PoS = numricRatio.ValueAsInt32();
                                }
                            }
                        }

                        // Double.MinValue marks a missing count. Substituting the previous running
                        // count makes this tick's count equal to PoS.
                        if (newBidCountUp == Double.MinValue)
                        {
                            newBidCountUp = FetchHelper.PreBidCountUp;
                        }

                        uint codeDecimalValue = this.WatchSecurity.Security.GetCodeDecimal();
                        // Hong Kong volumes are multiplied by 100, the same scaling the order book
                        // applies to counts.
                        this.QuoteTradingHistoryDatas.Add(new QuoteTradingHistoryData
                        {
                            TradingTime = p.date_time,
                            TradingPrice = new Price(p.values[QuoteFields.latest].ValueAsDouble(), codeDecimalValue),            //成交价格
                            TradingVolume = (p.values[QuoteFields.latest_transaction_volume].ValueAsDouble() * (_watchSecurity.Security.Market.IsOneOfHongkong() ? 100 : 1)).ToString(),      //每秒成交         
                            TradingCount = newBidCountUp - FetchHelper.PreBidCountUp + PoS,          //成交单数
                            TradingVolclass = Convert.ToInt32(volclass),                //成交标志
                            PrevClose = preClose,
                            IsShowTradingCount = isShenZhen
                        });

                        // Stores the baseline for the next tick, including PoS. With PreBidCountUp
                        // 1000, a pushed count of 1005 and PoS 2, this tick shows 7 trades and the
                        // baseline becomes 1007.
                        FetchHelper.PreBidCountUp = newBidCountUp + PoS;
                    }
                }                               
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(TradeHistory_Pushed)};StackTrace:{exp.StackTrace}");
            }
        }
        /// <summary>
        /// Prepares the intraday chart. It builds the session boundaries as DateTime values,
        /// fetches the minute points, assigns them on the UI dispatcher, subscribes to trend pushes
        /// and sets PriceFormat. TradingTrendPeriods is set before the data and the subscription,
        /// both of which read it.
        /// </summary>
        private async void RefreshTradingTrendData(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshTradingTrendData");

            try
            {
                var security = SecurityOf(args);

                if (security.Security.IsBad())
                    return;

                FetchHelper.TradeTrendPushjobs.Stop();
                FetchHelper.TradeTrendPushjobs.Clear();

                var fields = new List<QuoteField>
                {
                    QuoteFields.date_time,
                    QuoteFields.latest,
                    QuoteFields.transaction_volume,
                    QuoteFields.transaction_amount,
                    QuoteFields.average_price,
                };

                var session = TimeZoneMarketInfoService.Instance.GetSession(security.Security);
                // No cached session exists for this security. Today's time info is requested once,
                // saved into the service and read back as the session.
                if (session.Length == 0)
                {
                    var rsp = await DataCenterExtension.RequestTodayTimeInfoV2(DataCenter.Current, security.Security);
                    var replyString = rsp.AsString();
                    TimeZoneMarketInfoService.Instance.SaveData(security.Security, replyString);
                    session = TimeZoneMarketInfoService.Instance.GetSession(security.Security);
                }

                var convertTimeArg = FetchHelper.GetTimeConvertArg(security.Security);
                // Each session time is converted through the same argument object, with only its
                // Time changed. The array keeps session order, which the push handler reads as two
                // open/close pairs at indexes 0 to 3.
                DateTime[] time = new DateTime[session.Length];                      
                for (int i = 0; i < session.Length; i++)
                {
                    convertTimeArg.Time = session[i];
                    time[i] = PrivotecHelper.TimeToOtherDateTime(convertTimeArg);
                }
                this.TradingTrendPeriods = time;


                TradingTrendData result = await FetchHelper.FetchTradingTrendData(security, fields);
                // The assignment is posted to the UI dispatcher and awaited before subscribing, so
                // the first push always finds TradingTrendDatas set.
                await Dispatcher.UIThread.InvokeAsync(
                    new Action(()=> { this.TradingTrendDatas = result; }),
                    DispatcherPriority.Normal
                );
                
                // register push service
                var job = DataCenterExtension.SubscribeTrendV2(DataCenter.Current, security.Security, fields);
                job.Pushed += TradeTrend_Pushed;
                FetchHelper.TradeTrendPushjobs.Add(job);

                // A decimal count of 2 gives "F2", so the sliders show 10.5 as 10.50.
                this.PriceFormat = $"F{security.Security.GetCodeDecimal()}";
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(RefreshTradingTrendData)};StackTrace:{exp.StackTrace}");
            }
            Logger.Info($"ENDRefreshTradingTrendData");
        }
        /// <summary>
        /// Merges trend pushes into TradingTrendDatas.PointDatas, keyed by minute. A push for a
        /// minute already present overwrites that point, and a new minute adds one. After the loop,
        /// a single property change tells the chart to redraw. Price and volume extremes are
        /// widened as points change and never narrowed.
        /// </summary>
        private void TradeTrend_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                var setAddClose = false;
                var push_data = new TrendReplyData(data_response as DataResponseV2);

                // Same usingsource guard as TradeHistory_Pushed. While it is held, the pushed
                // security is checked against WatchSecurity and setAddClose is decided. If the
                // other handler holds the flag, setAddClose stays false.
                if(Interlocked.Exchange(ref usingsource, 1) == 0)
                {
                    if (push_data.data_ex.Values.Any(it => new Security(it.value.ValueAsString()) != WatchSecurity.Security))
                    {
                        Interlocked.Exchange(ref usingsource, 0);
                        Logger.Error($"{nameof(TradeTrend_Pushed)}推送错误 {push_data.data_ex.FirstOrDefault().Value}->{WatchSecurity.Security}");
                        return;
                    }
                    // For securities in the index list, the price range uses only the latest
                    // price. Otherwise it also takes in the average price.
                    setAddClose = Security.GetSecurityIndexList().Contains(WatchSecurity.Security);
                    Interlocked.Exchange(ref usingsource, 0);
                }



                // New points are numbered from the current point count, so Index stays a 0-based
                // position, which CaculatePosition uses as the crosshair column.
                int index = this.TradingTrendDatas.PointDatas.Count;
                foreach (var p in push_data.data)
                {
                    // 必须要在上午时段 或者 下午时段 或者集合竞价阶段，才可添加数据
                    DateTime tradeTime = p.date_time;
                    // Time is moved to the end of its minute, so 09:31:45 becomes 09:32:00, the
                    // key of that minute's point.
                    tradeTime = tradeTime.AddSeconds(-p.date_time.Second);
                    tradeTime = tradeTime.AddMinutes(1);

                    // Pushes outside the two sessions in TradingTrendPeriods are skipped: before
                    // index 0, between indexes 1 and 2, or after index 3. The array must hold at
                    // least four entries.
                    if (tradeTime < TradingTrendPeriods[0] ||
                        (tradeTime > TradingTrendPeriods[1] && tradeTime < TradingTrendPeriods[2]) ||
                        tradeTime > TradingTrendPeriods[3])
                    {
                        continue;
                    }

                    double lastLatest = double.NaN;
                    double lastVolume = 0;
                    double lastAmount = 0;
                    DateTime lastTime = DateTime.MinValue;

                    // lastTime becomes the latest existing key before this minute. Its cumulative
                    // volume and amount are the baselines for this minute's increments.
                    foreach(var tmpItem in TradingTrendDatas.PointDatas.Keys)
                    {
                        if(tmpItem<tradeTime && tmpItem > lastTime)
                        {
                            lastTime = tmpItem;
                        }
                    }                       
                    
                    if (this.TradingTrendDatas.PointDatas.ContainsKey(tradeTime))
                    {
                        // The first point (Index 0) has no predecessor, so its increments are the
                        // cumulative values themselves, and its previous latest falls back to its
                        // own latest.
                        if (this.TradingTrendDatas.PointDatas[tradeTime].Index==0)
                        {
                            lastLatest = double.NaN;
                            lastVolume = 0;
                            lastAmount = 0;
                        }
                        else
                        {
                            lastLatest = this.TradingTrendDatas.PointDatas[lastTime].TradingLatest;
                            lastVolume = this.TradingTrendDatas.PointDatas[lastTime].TradingSumVolume;
                            lastAmount = this.TradingTrendDatas.PointDatas[lastTime].TradingSumAmount;
                        }

                        // A cumulative volume or amount smaller than the stored one marks an older
                        // push, and the whole push is then dropped. Double.MinValue marks an
                        // absent value and is not treated as smaller.
                        if (this.TradingTrendDatas.PointDatas[tradeTime].TradingSumVolume > p.field_values[QuoteFields.transaction_volume].ValueAsDouble()
                            && p.field_values[QuoteFields.transaction_volume].ValueAsDouble() != Double.MinValue)                        
                        {
                            return;
                        }

                        if (this.TradingTrendDatas.PointDatas[tradeTime].TradingSumAmount > p.field_values[QuoteFields.transaction_amount].ValueAsDouble()
                            && p.field_values[QuoteFields.transaction_amount].ValueAsDouble() != Double.MinValue)
                        {
                            return;
                        }

                        this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest = p.field_values[QuoteFields.latest].ValueAsDouble();
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingPreLatest = double.IsNaN(lastLatest) ? p.field_values[QuoteFields.latest].ValueAsDouble() : lastLatest;               
                        // The volume increment is divided by 100: a baseline of 120000 and a push
                        // of 150000 give TradingVolume 300. The average price is cumulative amount
                        // over cumulative volume.
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingVolume = (p.field_values[QuoteFields.transaction_volume].ValueAsDouble() - lastVolume) / 100.0;
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingSumVolume = p.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingAmount = p.field_values[QuoteFields.transaction_amount].ValueAsDouble() - lastAmount;
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingSumAmount = p.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                        this.TradingTrendDatas.PointDatas[tradeTime].TradingAverage = p.field_values[QuoteFields.transaction_amount].ValueAsDouble() / p.field_values[QuoteFields.transaction_volume].ValueAsDouble();

                        // Min and max are taken per point and only widen the chart's stored range,
                        // so an overwritten minute never shrinks it.
                        var minPriceNum = setAddClose ? this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest : Math.Min(this.TradingTrendDatas.PointDatas[tradeTime].TradingAverage, this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest);
                        var maxPriceNum = setAddClose ? this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest : Math.Max(this.TradingTrendDatas.PointDatas[tradeTime].TradingAverage, this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest);

                        if (this.TradingTrendDatas.MaxPrice < maxPriceNum)
                            this.TradingTrendDatas.MaxPrice = maxPriceNum;
                        if (this.TradingTrendDatas.MinPrice > minPriceNum)
                            this.TradingTrendDatas.MinPrice = minPriceNum;
                        if (this.TradingTrendDatas.MaxVolume < this.TradingTrendDatas.PointDatas[tradeTime].TradingVolume)
                            this.TradingTrendDatas.MaxVolume = this.TradingTrendDatas.PointDatas[tradeTime].TradingVolume;

                        //Key = time,Value = data
                        if (Trend_dic.TryGetValue(QuoteFields.date_time, out object value) && value.Equals(tradeTime.ToString("HH:mm")) && _SelectedIndex == 0)
                        {
                            // When the floating window shows this minute on the trend tab (index
                            // 0), its readout is refreshed with the same formulas that
                            // CaculatePosition uses.
                            Trend_dic[QuoteFields.latest] = this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest;
                            Trend_dic[QuoteFields.rise_amountplus] = Math.Round((this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest - this.TradingTrendDatas.PointDatas[tradeTime].TradingPreClose), 2);
                            Trend_dic[QuoteFields.rise_percentage] = (this.TradingTrendDatas.PointDatas[tradeTime].TradingLatest - this.TradingTrendDatas.PointDatas[tradeTime].TradingPreClose) / this.TradingTrendDatas.PointDatas[tradeTime].TradingPreClose * 100.0;
                            Trend_dic[QuoteFields.average_price] = this.TradingTrendDatas.PointDatas[tradeTime].TradingAverage;
                            Trend_dic[QuoteFields.transactionLatestVolume] = this.TradingTrendDatas.PointDatas[tradeTime].TradingVolume * (_watchSecurity.Security.Market.IsOneOfHongkong() ? 100 : 1);
                            Trend_dic[QuoteFields.transaction_amount] = this.TradingTrendDatas.PointDatas[tradeTime].Index == 0 ? this.TradingTrendDatas.PointDatas[tradeTime].TradingSumAmount : (this.TradingTrendDatas.PointDatas[tradeTime].TradingSumAmount - this.TradingTrendDatas.PointDatas[lastTime].TradingSumAmount);

                            this.FloatWindowData = Trend_dic.ToDictionary(it => it.Key, it => it.Value);
                        }

                        break;
                    }
                    else
                    {                                                
                        // For a new minute, the baselines come from the previous point, and the
                        // new point takes the chart's PrevClose as its TradingPreClose.
                        lastLatest = this.TradingTrendDatas.PointDatas[lastTime].TradingLatest;
                        lastVolume = this.TradingTrendDatas.PointDatas[lastTime].TradingSumVolume;
                        lastAmount = this.TradingTrendDatas.PointDatas[lastTime].TradingSumAmount;

                        if (this.TradingTrendDatas.PointDatas[lastTime].TradingSumVolume > p.field_values[QuoteFields.transaction_volume].ValueAsDouble()
                            && p.field_values[QuoteFields.transaction_volume].ValueAsDouble() != Double.MinValue)
                        {
                            return;
                        }

                        if (lastAmount > p.field_values[QuoteFields.transaction_amount].ValueAsDouble()
                            && p.field_values[QuoteFields.transaction_amount].ValueAsDouble() != Double.MinValue)
                        {
                            return;
                        }

                        var newVolume = (p.field_values[QuoteFields.transaction_volume].ValueAsDouble() - TradingTrendDatas.PointDatas[lastTime].TradingSumVolume) / 100.0;
  

                        var newTrendData = new SecurityPointData
                        {
                            Index = index,
                            TradingTime = tradeTime,
                            TradingLatest = p.field_values[QuoteFields.latest].ValueAsDouble(),
                            TradingPreLatest = TradingTrendDatas.PointDatas[lastTime].TradingLatest,
                            TradingVolume = newVolume,
                            TradingAmount = p.field_values[QuoteFields.transaction_amount].ValueAsDouble() - lastAmount,
                            TradingSumAmount = p.field_values[QuoteFields.transaction_amount].ValueAsDouble(),
                            TradingSumVolume = p.field_values[QuoteFields.transaction_volume].ValueAsDouble(),
                            TradingAverage = p.field_values[QuoteFields.transaction_amount].ValueAsDouble() / p.field_values[QuoteFields.transaction_volume].ValueAsDouble(),
                            TradingPreClose = this.TradingTrendDatas.PrevClose,
                        };
                        // Keeps numbering consecutive when one push adds several minutes.
                        index++;
                        
                        var minPriceNum = setAddClose ? newTrendData.TradingLatest : Math.Min(newTrendData.TradingAverage, newTrendData.TradingLatest);
                        var maxPriceNum = setAddClose ? newTrendData.TradingLatest : Math.Max(newTrendData.TradingAverage, newTrendData.TradingLatest);

                        if (this.TradingTrendDatas.MaxPrice < maxPriceNum)
                            this.TradingTrendDatas.MaxPrice = maxPriceNum;
                        if (this.TradingTrendDatas.MinPrice > minPriceNum)
                            this.TradingTrendDatas.MinPrice = minPriceNum;
                        
                        if (this.TradingTrendDatas.MaxVolume < newTrendData.TradingVolume)
                            this.TradingTrendDatas.MaxVolume = newTrendData.TradingVolume;
                        this.TradingTrendDatas.PointDatas.Add(tradeTime, newTrendData);
                    }

                }

                // Points are mutated or added inside the same objects, so the chart is told
                // explicitly that TradingTrendDatas changed.
                this.RaisePropertyChanged("TradingTrendDatas");
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(TradeTrend_Pushed)};StackTrace:{exp.StackTrace}");
                // Releases the guard flag in case the exception was thrown while this handler held
                // it.
                Interlocked.Exchange(ref usingsource, 0);
            }
        }
        /// <summary>
        /// Loads the daily candlesticks. There is no push subscription, so candles change only when
        /// this command runs again. Periods come from the fetched result.
        /// </summary>
        private async void RefreshTradingKLineData(AvaloniaPropertyChangedEventArgs args)
        {
            Logger.Info($"STARTRefreshTradingKLineData");

            try
            {
                var security = SecurityOf(args);

                if (security.Security.IsBad())
                    return;

                TradingKLineData result = await FetchHelper.FetchTradingKLineData(security);

                this.TradingKLineDatas = result;
                this.TradingKLinePeriods = result.Periods;

                this.PriceFormat = $"F{security.Security.GetCodeDecimal()}";
            }
            catch (Exception exp)
            {
                Logger.Error($"{nameof(RefreshTradingKLineData)};StackTrace:{exp.StackTrace}");
            }
            Logger.Info($"ENDRefreshTradingKLineData");
        }

        /// <summary>
        /// Builds the fundamentals page address for the security and opens it in the system browser
        /// through a child process.
        /// </summary>
        private void RefreshF10AddressData(SecurityBase s)
        {
            Logger.Info("STARTRefreshF10AddressData");

            try
            {
                var security = s.Security;
                if (security.IsBad())
                    return;

                var rootURL = "http://basic.10jqka.com.cn";
                var suffixURL = string.Empty;
              

                // For these market kinds, the path is the parent market's OldID followed by the
                // code: an OldID of 7 and code 123456 give "/7/123456/". Other markets get the
                // site root.
                if (security.Market.IsOneOfShanghaiShenzhenStockA() || 
                    security.Market.IsOneofBonds() || 
                    security.Market.IsOneOfStockB() || 
                    security.Market.IsOneOf(new Market[]{ Markets.UKQBYG}) ||
                    security.Market.IsOption())
                {
                    var id = security.Market.ParentMarket.Info.OldID;
                    suffixURL = "/" + id.ToString() + "/" + security.Code.ToString() + "/";
                }
                else
                {
                    suffixURL = "/";
                }

                // Written to the field rather than the property, so F10Address raises no change
                // notification here.
                _f10Address = rootURL + suffixURL;

                var cmdType = string.Empty;
                var cmdarg = string.Empty;
                // Windows opens the address through rundll32 with the url.dll protocol handler,
                // and Linux through sensible-browser.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    cmdType += "rundll32";
                    cmdarg = "url.dll,FileProtocolHandler " + _f10Address;
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    cmdType += "sensible-browser";
                    cmdarg = _f10Address;
                }
                var processStartInfo = new ProcessStartInfo(cmdType, cmdarg);
                processStartInfo.CreateNoWindow = true;
                // CreateNoWindow keeps a console from appearing for the launcher process.
                var proCmd = Process.Start(processStartInfo);
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }
            Logger.Info("ENDRefreshF10AddressData");
        }

        /// <summary>
        /// Sets the toggle button label from whether the controller's watch list contains the
        /// security: the remove label when present, the add label otherwise.
        /// </summary>
        private async void RefreshQuoteDetail(AvaloniaPropertyChangedEventArgs arg)
        {
            Logger.Info($"STARTRefreshQuoteDetail");

            try
            {
                var security = SecurityOf(arg).Security;

                if (Controller.MainController.Instance.WatchSecurityList.Contains(security))
                {
                    DeleteOrAddWatchText = "删自选";
                }
                else
                {
                    DeleteOrAddWatchText = "加自选";
                }
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }

            Logger.Info($"ENDRefreshQuoteDetail");
        }
        /// <summary>
        /// Toggles watch-list membership. A listed security is removed, and any other is inserted
        /// at the front so it shows first; the label then switches to the opposite action.
        /// </summary>
        private void DeleteOrAddWatchSecurity(SecurityBase arg)
        {
            Logger.Info("STARTDeleteOrAddWatchSecurity");
            try
            {                
                var security = arg.Security;

                if (Controller.MainController.Instance.WatchSecurityList.Contains(security))
                {                    
                    Controller.MainController.Instance.WatchSecurityList.Remove(security);
                    DeleteOrAddWatchText = "加自选";
                }
                else
                {
                    Controller.MainController.Instance.WatchSecurityList.Insert(0,security);
                    DeleteOrAddWatchText = "删自选";
                }
                // The main view model gets a new copy, a different reference from the controller's
                // list, so later edits to the controller's list do not alter it.
                Controller.MainController.Instance.MainViewModel.SecurityList = new List<Security>(Controller.MainController.Instance.WatchSecurityList);
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }

            Logger.Info("ENDDeleteOrAddWatchSecurity");
        }
        /// <summary>
        /// Moves the crosshair to the pointer and starts a background recalculation of the
        /// readouts.
        /// </summary>
        private void OnMouseMoveHandler(PointerEventArgs args)
        {
            var chart = (args.Source as Visual);
            try
            {
                // Climbs from the event source through the visual parents to the enclosing chart,
                // so positions are measured in chart coordinates.
                while (!(chart is SecurityTrendChart) && !(chart is SecurityKLineChart))
                {
                    chart = chart.GetVisualParent();
                }
            }
            catch (Exception exp)
            {
                Logger.Info(exp.StackTrace);
            }
            var position = args.GetPosition(chart);
            // A move to the same point is ignored, so no new calculation is queued.
            if (position.Y == HorizontalLineY && VerticalLineX == args.GetPosition(chart).X)
                return;
            HorizontalLineY = position.Y;
            VerticalLineX = position.X;


            var widthHeight = 15;
            if (chart is SecurityTrendChart) widthHeight = 20;

            // The crosshair shows only inside the plot area: margin at the top, 58 px on the left,
            // 50 px plus margin on the right, and margin plus 15 (candlestick) or 20 (trend) at
            // the bottom. On a 400 px high trend chart, Y must lie between 8 and 372.
            this.CrossLineVisible = (HorizontalLineY >= OxyPlotMargin)
                && (HorizontalLineY <= chart.Bounds.Height - OxyPlotMargin - widthHeight)
                && (VerticalLineX >= 58)
                && (VerticalLineX <= chart.Bounds.Width - 50 - OxyPlotMargin);                
            
            // X is clamped to the last data column found by the previous calculation, so the
            // crosshair cannot pass the newest point.
            if (VerticalLineX > rightmost)
            {
                VerticalLineX = rightmost;
            }

            // Each move gets its own token for the debounce in CaculatePosition. Handled stops the
            // event from reaching outer controls.
            var cts = new CancellationTokenSource();
            cancellationTokenSources.Add(cts);

            Task.Run(() => CaculatePosition(chart, cts), cts.Token);
            args.Handled = true;
        }

        /// <summary>
        /// Debounces and computes the readouts. It cancels every older pending token, waits 16 ms
        /// and quits if a newer move cancelled it meanwhile, so a burst of moves yields one
        /// calculation for the last position. It then snaps VerticalLineX to a data column, fills
        /// the slider texts and builds FloatWindowData from the point under the crosshair.
        /// </summary>
        private async Task CaculatePosition(Visual chart, CancellationTokenSource cts)
        {
            foreach(var item in cancellationTokenSources.Where(item => (item != cts) && !(item.IsCancellationRequested)))
            {                
                item.Cancel();
            }
            await Task.Delay(16);
            if (cts.IsCancellationRequested) return;

            if (chart is SecurityTrendChart)            //SecurityTrendChart
            {
                // Nothing is shown until the trend periods and at least one point are loaded.
                if (TradingTrendPeriods == null || TradingTrendDatas.PointDatas.Count <= 0)
                    return;

                //纵向滑块饿计算
                if (HorizontalLineY < chart.Bounds.Height * (5.0 / 7.0))
                {
                    // The upper five sevenths of the chart are the price pane. Y maps linearly
                    // from PriceRangeMax at the top margin down to PriceRangeMin at the pane
                    // bottom.
                    var position_y = HorizontalLineY - OxyPlotMargin;
                    var position_all = chart.Bounds.Height * (5.0 / 7.0) - OxyPlotMargin;
                    var maxPrice = TradingTrendDatas.MaxPrice;
                    var minPrice = TradingTrendDatas.MinPrice;
                    var prevClose = TradingTrendDatas.PrevClose;

                    // The price range is made symmetric around the previous close using the larger
                    // deviation, with 0.1 percent headroom when the high deviates more. With a
                    // close of 10, high 10.4 and low 9.9, the range is 9.6 to 10.4104, and Y 8
                    // reads 10.4104 (10.41 in F2) and 4.10%.
                    var PriceRangeMin = minPrice < prevClose ? (maxPrice - prevClose > prevClose - minPrice ? prevClose * 2 - maxPrice : minPrice) : prevClose;
                    var PriceRangeMax = maxPrice > prevClose ? (maxPrice - prevClose > prevClose - minPrice ? maxPrice * 1.001 : prevClose * 2 - minPrice) : prevClose;

                    var date_all = PriceRangeMax - PriceRangeMin;

                    this.LeftSliderText = ((PriceRangeMax) - (date_all * position_y / position_all)).ToString(PriceFormat); 
                    this.RightSliderText = (((PriceRangeMax) - (date_all * position_y / position_all) - prevClose) / prevClose * 100.0).ToString("F2") + "%";                                                                                                                                                                                                                                                                                                    
                }
                else
                {
                    // In the lower volume pane, the reading runs from MaxVolume at the pane top
                    // down to 0. The pane height is reduced by twice the margin and 20 px, and
                    // both slider texts show the same volume.
                    var position_y = HorizontalLineY - OxyPlotMargin - chart.Bounds.Height * (5.0 / 7.0);
                    var position_all = chart.Bounds.Height * (2.0 / 7.0) - OxyPlotMargin * 2 - 20;
                    var date_all = TradingTrendDatas.MaxVolume;

                    this.LeftSliderText = (TradingTrendDatas.MaxVolume - (date_all * position_y / position_all)).ToString("F0");
                    this.RightSliderText = (TradingTrendDatas.MaxVolume - (date_all * position_y / position_all)).ToString("F0");
                }

                // Column width is the width between the 58 px side gutters divided by the session
                // minutes. A width of 598 with sessions 09:30–11:30 and 13:00–15:00 gives 241
                // minutes and 2 px per column, and X 100 snaps to index 21, clamped to the last
                // existing point.
                var per_width = (chart.Bounds.Width - (58 + 58)) / TotalMinutes(TradingTrendPeriods);
                var PointerIndex = Math.Max(Math.Min(TradingTrendDatas.PointDatas.Count - 1,
                    (int)Math.Round((VerticalLineX - 58) / per_width)
                ), 0);
                VerticalLineX = 58 + PointerIndex * per_width;
                // The right limit is kept for OnMouseMoveHandler's next clamp.
                rightmost = 58 + (TradingTrendDatas.PointDatas.Count - 1) * per_width;


                DateTime tradingTime = DateTime.MinValue;
                DateTime preTime = DateTime.MinValue;

                // PointDatas is keyed by time, so the points at PointerIndex and the one before it
                // are found by scanning for their Index values.
                foreach (var point in TradingTrendDatas.PointDatas)
                {
 
                    if(point.Value.Index == PointerIndex - 1)
                    {
                        preTime = point.Key;
                    }

                    if (point.Value.Index == PointerIndex)
                    {
                        tradingTime = point.Key;
                    }
                }

                this.BottomSliderText = TradingTrendDatas.PointDatas[tradingTime].TradingTime.ToString("HH:mm");
                var it = TradingTrendDatas.PointDatas[tradingTime];
                Trend_dic[QuoteFields.prev_close] = TradingTrendDatas.PrevClose;
                Trend_dic[QuoteFields.date_time] = it.TradingTime.ToString("HH:mm");
                Trend_dic[QuoteFields.latest] = it.TradingLatest;
                Trend_dic[QuoteFields.rise_amountplus] = Math.Round((it.TradingLatest - it.TradingPreClose), 2);
                Trend_dic[QuoteFields.rise_percentage] = (it.TradingLatest - it.TradingPreClose) / it.TradingPreClose * 100.0;
                Trend_dic[QuoteFields.average_price] = it.TradingAverage;
                Trend_dic[QuoteFields.transactionLatestVolume] = it.TradingVolume * (_watchSecurity.Security.Market.IsOneOfHongkong() ? 100 : 1);
                // At index 0 the amount is the cumulative amount. Otherwise it is the difference
                // from the previous point.
                Trend_dic[QuoteFields.transaction_amount] = PointerIndex == 0 ? it.TradingSumAmount : (it.TradingSumAmount - TradingTrendDatas.PointDatas[preTime].TradingSumAmount);

                FloatWindowData = Trend_dic.ToDictionary(it => it.Key, it => it.Value);
            }
            else if (chart is SecurityKLineChart)        //SecurityKLineChart
            {
                // Nothing is shown until the candlestick periods and at least one candle are
                // loaded.
                if (TradingKLinePeriods == null || TradingKLineDatas.KLineDatas.Count <= 0)
                    return;

                //纵向滑块饿计算
                if (HorizontalLineY < chart.Bounds.Height * (5.0 / 7.0))
                {
                    var position_y = HorizontalLineY - OxyPlotMargin;
                    // The price pane maps MaxPrice to MinPrice over the pane height less both
                    // margins. The right text is the same price with two fixed decimals rather
                    // than a percentage.
                    var position_all = chart.Bounds.Height * (5.0 / 7.0) - OxyPlotMargin * 2;
                    var date_all = TradingKLineDatas.MaxPrice - TradingKLineDatas.MinPrice;

                    this.LeftSliderText = ((TradingKLineDatas.MaxPrice) - (date_all * position_y / position_all)).ToString(PriceFormat);
                    this.RightSliderText = ((TradingKLineDatas.MaxPrice) - (date_all * position_y / position_all)).ToString("F2");
                }
                else
                {
                    var position_y = HorizontalLineY - OxyPlotMargin - chart.Bounds.Height * (5.0 / 7.0);
                    var position_all = chart.Bounds.Height * (2.0 / 7.0) - OxyPlotMargin * 2 - 15;
                    var date_all = TradingKLineDatas.MaxVolume;

                    this.LeftSliderText = (TradingKLineDatas.MaxVolume - (date_all * position_y / position_all)).ToString("F0");
                    this.RightSliderText = (TradingKLineDatas.MaxVolume - (date_all * position_y / position_all)).ToString("F0");
                }

                // Columns are one period wide. The pointer index is clamped between 1 and the
                // candle count and then reduced by one, and the crosshair sits at the right edge
                // of that column. A width of 416 with 100 periods gives 3 px per column, so X 130
                // gives 24, index 23, and X 130 again.
                var per_width = (chart.Bounds.Width - (58 + 58)) / TradingKLinePeriods.Count();
                var PointerIndex = Math.Max(Math.Min(TradingKLineDatas.KLineDatas.Count,
                    (int)Math.Round((VerticalLineX - 58) / per_width)
                ), 1) - 1;
                VerticalLineX = 58 + PointerIndex * per_width + per_width;
                rightmost = 58 + TradingKLineDatas.KLineDatas.Count * per_width;

                // Weekday names are picked by the integer value of DayOfWeek, where Sunday is 0.
                var week = new[] { "", EnumDayOfWeek.一.ToString(), EnumDayOfWeek.一.ToString(), EnumDayOfWeek.二.ToString(), EnumDayOfWeek.三.ToString(), EnumDayOfWeek.四.ToString(), EnumDayOfWeek.五.ToString(), EnumDayOfWeek.六.ToString(), EnumDayOfWeek.日.ToString() };
                var dt = TradingKLineDatas.KLineDatas[PointerIndex].TradingDateTime;
                this.BottomSliderText = dt.ToString("yyyyMMdd") + " 星期" + week[(int)dt.DayOfWeek];

                var it = TradingKLineDatas.KLineDatas[PointerIndex];
                Kline_dic[QuoteFields.prev_close] = it.TradingPrevClose;
                Kline_dic[QuoteFields.date_time] = dt.ToString("yyyyMMdd") + "/" + week[(int)dt.DayOfWeek];
                // Carries the current left slider text, the price at the crosshair height.
                Kline_dic[QuoteFields.data] = LeftSliderText;
                Kline_dic[QuoteFields.open] = it.TradingOpen;
                Kline_dic[QuoteFields.close] = it.TradingClose;
                Kline_dic[QuoteFields.high] = it.TradingHigh;
                Kline_dic[QuoteFields.low] = it.TradingLow;
                // Change and amplitude are relative to the previous close. A previous close of 10,
                // open 10.1, close 10.4, high 10.5 and low 10.0 give 3% and 5%.
                Kline_dic[QuoteFields.rise_percentage] = (it.TradingClose - it.TradingOpen) / it.TradingPrevClose * 100.0;
                Kline_dic[QuoteFields.amplitudeplus] = (it.TradingHigh - it.TradingLow) / it.TradingPrevClose * 100.0;
                Kline_dic[QuoteFields.transactionLatestVolume] = it.TradingVolume * (_watchSecurity.Security.Market.IsOneOfHongkong() ? 100 : 1);
                Kline_dic[QuoteFields.transaction_amount] = it.TradingVolumeAmount;
                Kline_dic[QuoteFields.turnover_rate] = it.TradingTurnoverRate;


                FloatWindowData = Kline_dic.ToDictionary(it => it.Key, it => it.Value);
            }
        }

        /// <summary>
        /// Counts chart columns across all sessions. Each open/close pair adds its length in
        /// minutes, and one is added to the total. A null array gives 0, and an odd length throws.
        /// </summary>
        private double TotalMinutes(DateTime[] dateArray)
        {
            if (dateArray == null) return 0;
            if (dateArray.Length % 2 != 0) throw new Exception("Data Invalid");
            var halfArrayLength = dateArray.Length / 2;
            var result = 1.0;
            for (int i = 0; i < halfArrayLength; i++)
            {
                result += dateArray[i * 2 + 1].Subtract(dateArray[i * 2]).TotalMinutes;
            }
            return result;
        }

        /// <summary>
        /// Weekday names used for the candlestick date label.
        /// </summary>
        private enum EnumDayOfWeek
        {
            一,
            二,
            三,
            四,
            五,
            六,
            日
        };

        /// <summary>
        /// Shows the crosshair and floating window only after both the trend and the candlestick
        /// periods have been loaded.
        /// </summary>
        private void OnMouseDownHandler(object args)
        {
            Logger.Info("STARTOnMouseDownHandler");
            if (TradingTrendPeriods != null && TradingKLinePeriods != null)
            {
                CrossLineAndFloatWindowVisible = true;
            }

            Logger.Info("ENDOnMouseDownHandler");
        }
        /// <summary>
        /// The floating window follows pointer presence over the chart, independently of the
        /// crosshair flags set by a press.
        /// </summary>
        private void OnMouseEnterHandler(PointerEventArgs args)
        {
            FloatWindowVisible = true;
        }
        private void OnMouseLeaveHandler(PointerEventArgs args)
        {
            FloatWindowVisible = false;
        }
    }
}
