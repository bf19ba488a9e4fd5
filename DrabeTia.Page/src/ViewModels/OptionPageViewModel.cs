/*
 * Drives an option chain page: an exchange choice filters option kinds, a kind choice fills the
 * underlying grid, and a row selected there loads that underlying's options into call, strike and
 * put grids. Option lists come from stock link tables. One realtime quote request sorts them into
 * calls and puts with strike prices, and the results are cached per underlying (and per expiry
 * label for non-futures kinds), so reselecting an underlying skips the request. The selection
 * index setters call their handlers directly, so assigning an index is itself a navigation step,
 * and two flags stop the nested calls that InitKind and InitcmdExpireData would otherwise trigger.
 * A realtime subscription on the chosen underlying recolours call and put rows whenever its latest
 * price moves into a different gap between strikes. ClearData, which also runs PushStop, resets
 * the subscription and grid contents before each new chain is loaded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using ReactiveUI;
using DrabeTia.Widgets;
using DrabeTia.UI;
using Avalonia.Media;
using Privotec.Core;
using DrabeTia.Util;
using Privotec.Sdk;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Resources;
using System.Collections.ObjectModel;
using Privotec.Core.Protocols;
using Privotec.Core.Extension;
using System.Linq;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// All page state lives in fields; the async handlers compare against _selectSecurity after
    /// each await so that results arriving after the selection moved on are dropped.
    /// </summary>
    public class OptionPageViewModel: ViewModelBase
    {
        #region 对外命令
        public ReactiveCommand<SetSelectionSecurityEventArgs, System.Reactive.Unit> FutSelectionChangeCommad;

        #endregion

        #region 成员变量
        /// <summary>
        /// Grid of underlying securities; its SelectionSecurityChangedNotify event is the entry
        /// point that loads an option chain.
        /// </summary>
        public SecurityGridViewModel FutSecurityGridViewMode { get; private set; }
        /// <summary>
        /// Call, strike and put grids are filled together by FillGridData; the strike grid takes
        /// its rows from the call list of the same underlying (and expiry), so each strike row
        /// belongs to one call.
        /// </summary>
        public SecurityGridViewModel CallOptionsGridViewMode { get; private set; }
        public SecurityGridViewModel ExercisePriceGridViewMode { get; private set; }
        public SecurityGridViewModel PutOptionsGridViewMode { get; private set; }
        /// <summary>
        /// Maps exchange display names shown in the exchange box to the market of their
        /// underlyings; CmbExchange_SelectionChanged matches option kinds by comparing MarketCode
        /// with that market's string form.
        /// </summary>
        private Dictionary<string, Market> _marketKindDic = new Dictionary<string, Market>
        { { "上海证券交易所", Markets.ShanghaiFund },
          { "深圳证券交易所", Markets.ShenzhenFund},
          { "中金所", Markets.ShanghaiIndex},
          { "上期所", Markets.ShangHaiFutures},
          { "大商所", Markets.DaLianFutures},
          { "郑商所", Markets.ZhengZhouFutures}
        };

        /// <summary>
        /// Every option kind loaded by RefreshPage; while it is empty, making the page visible
        /// reloads it.
        /// </summary>
        private List<OptionKind> _allOptionKinds = new List<OptionKind>();
        /// <summary>
        /// Subset of _allOptionKinds for the selected exchange; it feeds kindList and is searched
        /// by display name.
        /// </summary>
        private List<OptionKind> _optionKinds = new List<OptionKind>();
        /// <summary>
        /// Kind chosen in the kind box, null until the first valid choice, and most loading steps
        /// return early while it is null. Its IsFutures string selects the per-expiry caches
        /// (anything but "1") or the per-underlying lists ("1").
        /// </summary>
        private OptionKind _selectOption = null;

        /// <summary>
        /// Underlying whose chain is shown; BadSecurity means none. It is reread after awaits to
        /// detect a newer selection.
        /// </summary>
        private Security _selectSecurity = Security.BadSecurity;
        /// <summary>
        /// Guards only the compare, clear and assign of _selectSecurity in
        /// DataGridSelectionChanged; other reads and writes are unlocked.
        /// </summary>
        private readonly object _selectLock = new object();
        /// <summary>
        /// Non-futures caches, keyed by underlying and then by the expiry label built in
        /// ClassifySecurity. Only the call side keeps strike prices per label, and the strike
        /// column is built from them.
        /// </summary>
        private ConcurrentDictionary<Security, Dictionary<string, List<Security>>> _etfCallSecurityDic = new ConcurrentDictionary<Security, Dictionary<string, List<Security>>>();
        private ConcurrentDictionary<Security, Dictionary<string, List<Security>>> _etfPutSecurityDic = new ConcurrentDictionary<Security, Dictionary<string, List<Security>>>();
        private ConcurrentDictionary<Security, Dictionary<string, Dictionary<Security, double>>> _etfCallExercisePriceDic = new ConcurrentDictionary<Security, Dictionary<string, Dictionary<Security, double>>>();
        /// <summary>
        /// Expiry labels per underlying in string order, copied into expireList by
        /// InitcmdExpireData.
        /// </summary>
        private Dictionary<Security, List<string>> _etfExpireDayDic = new Dictionary<Security, List<string>>();
        /// <summary>
        /// Per-underlying lists of every call and put with their strikes, filled for every kind.
        /// FillGridData uses the lists only for futures kinds, while SetBackgroundColor always
        /// colours from the two strike dictionaries.
        /// </summary>
        private ConcurrentDictionary<Security, List<Security>> _callSecurityDic = new ConcurrentDictionary<Security, List<Security>>();
        private ConcurrentDictionary<Security, List<Security>> _putSecurityDic = new ConcurrentDictionary<Security, List<Security>>();
        private ConcurrentDictionary<Security, Dictionary<Security, double>> _callExercisePriceDic = new ConcurrentDictionary<Security, Dictionary<Security, double>>();
        private ConcurrentDictionary<Security, Dictionary<Security, double>> _putExercisePriceDic = new ConcurrentDictionary<Security, Dictionary<Security, double>>();
        /// <summary>
        /// Fields requested in ClassifySecurity for each option: call/put flag and strike, the
        /// expiry day or exercise day, and option_info, which the two fund option markets require.
        /// </summary>
        private List<QuoteField> _optionFieldsList = new List<QuoteField> {
            QuoteFields.full_code, 
            QuoteFields.option_info,
            QuoteFields.option_exercise_day,
            QuoteFields.option_expire_day,
            QuoteFields.option_callput_flag,
            QuoteFields.option_exercise_price
        };
        /// <summary>
        /// Maps an underlying's market to the market its options trade in; option codes read from
        /// the stock link table become Securities in that market.
        /// </summary>
        private Dictionary<Market, Market> _optionMarketDic = new Dictionary<Market, Market>
        { 
          { Markets.ShanghaiFund, Markets.SHANGFOption },
          { Markets.ShenzhenFund, Markets.SHENFOption},
          { Markets.USHI, Markets.IndexOption},
          { Markets.ShangHaiFutures, Markets.SHOption},
          { Markets.DaLianFutures, Markets.DLOption},
          { Markets.ZhengZhouFutures, Markets.ZZOption}
        };
        /// <summary>
        /// Maps an underlying's market to the key of the stock link table listing its options. Both
        /// callers index it directly, which throws KeyNotFoundException for a market that is not a
        /// key.
        /// </summary>
        private Dictionary<Market, string> _stocklinkMarketDic = new Dictionary<Market, string>
        { 
          { Markets.ShanghaiFund, "Stock_16_F_SO" },
          { Markets.ShenzhenFund, "Stock_32_F_SO"},
          { Markets.USHI, "Stock_16_X_IO"},
          { Markets.ShangHaiFutures, "Stock_64_C_SO"},
          { Markets.DaLianFutures, "Stock_64_C_DO"},
          { Markets.ZhengZhouFutures, "Stock_64_C_ZO"}
        };
        /// <summary>
        /// Push jobs owned by this page: Subscribe adds one, and PushStop detaches the handler,
        /// stops them all and empties the list.
        /// </summary>
        private List<DataPushJob> _pushJobs = new();
        /// <summary>
        /// Fields subscribed on the underlying: its code, name and latest price.
        /// </summary>
        private List<QuoteField> _subScribeFields = new List<QuoteField> {
            QuoteFields.full_code,
            QuoteFields.security_name,
            QuoteFields.latest
        };
        /// <summary>
        /// Last known underlying price, -1 until the first quote arrives and after every reset;
        /// DoSubScribeReply compares each push against it.
        /// </summary>
        private double _lastPrice = -1;
        /// <summary>
        /// Strike prices of the shown chain in ascending order; DoSubScribeReply uses the gaps
        /// between neighbours to decide when to recolour and does nothing while it is empty.
        /// </summary>
        private List<double> _currentCodeExeList = new List<double>();
        /// <summary>
        /// Columns of the underlying grid; latest gets its own DisplayName, the others keep the
        /// field's default caption.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForFut = new List<DataField>() {
            new DataField { Field = QuoteFields.zero, TextAlignment = "Right", Width = 50 },
            new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 91 },
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 120 },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91, DisplayName = "现价" },
            new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position_increase_daily, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.open, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.high, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.low, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.prev_close, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.pre_settlement, TextAlignment = "Right", Width = 91 }
        };
        /// <summary>
        /// Call columns run in the mirror order of _displayQuoteFieldsForPut, so latest price is
        /// last on the call side and first on the put side, next to the strike column between them.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForCall = new List<DataField>() {
            new DataField { Field = QuoteFields.option_exercise_day, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.vega, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.theta, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rho, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.gamma, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.delta, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.theory_price, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.real_lever_ratio, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.maturity_premia, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.lever_ratio, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.history_volatility, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.implied_volatility, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.inner_value, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.time_value, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position_increase_daily, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91 }
        };
        /// <summary>
        /// Single strike column; its text comes from the LocalData that InitExerciseData builds,
        /// not from a quote field.
        /// </summary>
        public readonly List<DataField> _displayQuoteFieldsForExercise = new List<DataField>() {
            new DataField { Field = QuoteFields.exerciseprice, TextAlignment = "Right", Width = 70, DisplayName = "行权价" }
        };
        public readonly List<DataField> _displayQuoteFieldsForPut = new List<DataField>() {
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.bid_price_1, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.ask_price_1, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.transaction_volume, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.position_increase_daily, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.time_value, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.inner_value, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.implied_volatility, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.history_volatility, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.lever_ratio, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.maturity_premia, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.real_lever_ratio, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.theory_price, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.delta, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.gamma, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.rho, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.theta, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.vega, TextAlignment = "Right", Width = 91 },
            new DataField { Field = QuoteFields.option_exercise_day, TextAlignment = "Right", Width = 91 }
        };

        /// <summary>
        /// True while CmbExchange_SelectionChanged rebuilds kindList, so the kind handler triggered
        /// by InitKind returns without loading anything.
        /// </summary>
        private bool _isChangeMarket = false;
        private DateTime _lastMarketChangedTime = default;
        /// <summary>
        /// True while InitcmdExpireData selects the first expiry, so CmbExpire_SelectionChanged
        /// does not fill the grids; the caller fills them itself right after.
        /// </summary>
        private bool _isInitingcmdExpireData = false;
        #endregion

        #region 成员属性
        private string _SecuryName = string.Empty;
        public string SecuryName
        {
            get => this._SecuryName;
            set => this.RaiseAndSetIfChanged(ref _SecuryName, value);
        }
        /// <summary>
        /// Caption bound to the kind box label.
        /// </summary>
        private string _textPZ = "品种";
        public string textPZ
        {
            get => this._textPZ;
            set => this.RaiseAndSetIfChanged(ref _textPZ, value);
        }
        private ObservableCollection<string> _exchangeList = new ObservableCollection<string>();
        public ObservableCollection<string> exchangeList
        {
            get => this._exchangeList;
            set => this.RaiseAndSetIfChanged(ref _exchangeList, value);
        }
        private int _exchangeSelInd = 0;
        public int exchangeSelInd
        {
            get => this._exchangeSelInd;
            set
            {
                // RaiseAndSetIfChanged only decides whether a change is announced; the handler
                // below still runs on every assignment, even an unchanged one.
                this.RaiseAndSetIfChanged(ref _exchangeSelInd, value);
                CmbExchange_SelectionChanged();
            }
        }
        private ObservableCollection<string> _kindList = new ObservableCollection<string>();
        public ObservableCollection<string> kindList
        {
            get => this._kindList;
            set => this.RaiseAndSetIfChanged(ref _kindList, value);
        }
        private int _kindSelInd = 0;
        public int kindSelInd
        {
            get => this._kindSelInd;
            set
            {
                // Like exchangeSelInd, every assignment runs the kind handler, which loads the
                // underlyings of the chosen kind.
                this.RaiseAndSetIfChanged(ref _kindSelInd, value);
                CmbKind_SelectionChanged();
            }
        }
        private ObservableCollection<string> _expireList = new ObservableCollection<string>();
        public ObservableCollection<string> expireList
        {
            get => this._expireList;
            set => this.RaiseAndSetIfChanged(ref _expireList, value);
        }
        private int _expireSelInd = 0;
        public int expireSelInd
        {
            get => this._expireSelInd;
            set
            {
                // Every assignment reruns the expiry handler, which refills the grids unless the
                // expiry list is being initialised.
                this.RaiseAndSetIfChanged(ref _expireSelInd, value);
                CmbExpire_SelectionChanged();
            }
        }
        /// <summary>
        /// False for futures kinds, which have no expiries; CmbExpire_SelectionChanged ignores the
        /// box while it is false.
        /// </summary>
        private bool _expireVisible = true;
        public bool expireVisible
        {
            get => this._expireVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref _expireVisible, value);
            }
        }

        /// <summary>
        /// Theme brushes for the call header, strike column and put header, read once when the view
        /// model is built.
        /// </summary>
        private IBrush _rengouFore = PrivotecTheme.Brushes[BrushKeys.C1];
        public IBrush rengouFore
        {
            get { return this._rengouFore; }
            set { this.RaiseAndSetIfChanged(ref _rengouFore, value); }
        }

        private IBrush _rengouBack = PrivotecTheme.Brushes[BrushKeys.Red4];
        public IBrush rengouBack            //认购背景色
        {
            get { return this._rengouBack; }
            set { this.RaiseAndSetIfChanged(ref _rengouBack, value); }
        }

        private IBrush _ExerciseBack = PrivotecTheme.Brushes[BrushKeys.F3];
        public IBrush ExerciseBack            //行权价列背景色
        {
            get { return this._ExerciseBack; }
            set { this.RaiseAndSetIfChanged(ref _ExerciseBack, value); }
        }

        private IBrush _renguFore = PrivotecTheme.Brushes[BrushKeys.C1];
        public IBrush renguFore
        {
            get { return this._renguFore; }
            set { this.RaiseAndSetIfChanged(ref _renguFore, value); }
        }
        private IBrush _renguBack = PrivotecTheme.Brushes[BrushKeys.Green4];
        public IBrush renguBack            //认沽背景色
        {
            get { return this._renguBack; }
            set { this.RaiseAndSetIfChanged(ref _renguBack, value); }
        }
        private int _FutGridIndex = 0;
        public int FutGridIndex
        {
            get { return this._FutGridIndex; }
            set
            {
                // Changing the underlying grid index reruns the expiry handler, which refills the
                // grids for the current underlying when an expiry is selected.
                this.RaiseAndSetIfChanged(ref _FutGridIndex, value);
                CmbExpire_SelectionChanged();
            }
        }
        private bool _OptionVisible = true;
        public bool OptionVisible
        {
            get { return this._OptionVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _OptionVisible, value);
                // Becoming visible reloads the page only when no option kinds are loaded;
                // RefreshPage is started without awaiting, so the setter returns before the kinds
                // arrive.
                if (_OptionVisible)
                {
                    if (_allOptionKinds.Count > 0)
                    {
                        return;
                    }
                    RefreshPage();
                }
            }
        }
        #endregion
        #region 构造、初始化函数
        /// <summary>
        /// The grids must exist before RefreshPage, because ClearData writes to them, and the
        /// selection event is hooked before loading so the first selection is seen. RefreshPage is
        /// not awaited, so construction ends before the kinds are loaded.
        /// </summary>
        public OptionPageViewModel()
        {
            InitFutSecurityGrid();
            InitOptionSecurityGrid();

            FutSecurityGridViewMode.SelectionSecurityChangedNotify += DataGridSelectionChanged;
            RefreshPage();
        }

        private void InitFutSecurityGrid()
        {
            FutSecurityGridViewMode = new SecurityGridViewModel();
            // The underlying grid reads its rows from a local list that CmbKind_SelectionChanged
            // supplies, with full_code as its sort field.
            FutSecurityGridViewMode.InitData(_displayQuoteFieldsForFut, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.QUOTE_GRID_TYPE, default(SortOrder));
            FutSecurityGridViewMode.CurrentTitle = "期权标的";
        }
        private void InitOptionSecurityGrid()
        {
            CallOptionsGridViewMode = new SecurityGridViewModel();
            // Call and put grids get option_exercise_price as sort field, and the strike grid gets
            // QuoteFields.zero.
            CallOptionsGridViewMode.InitData(_displayQuoteFieldsForCall, Blocks.local_securities, QuoteFields.option_exercise_price, GRID_TYPE.QUOTE_GRID_TYPE, default(SortOrder));
            CallOptionsGridViewMode.CurrentTitle = "期权";
            CallOptionsGridViewMode.is_calloption = true;
            ExercisePriceGridViewMode = new SecurityGridViewModel();
            ExercisePriceGridViewMode.InitData(_displayQuoteFieldsForExercise, Blocks.local_securities, QuoteFields.zero, GRID_TYPE.QUOTE_GRID_TYPE, default(SortOrder));
            ExercisePriceGridViewMode.CurrentTitle = "期权";

            PutOptionsGridViewMode = new SecurityGridViewModel();
            PutOptionsGridViewMode.InitData(_displayQuoteFieldsForPut, Blocks.local_securities, QuoteFields.option_exercise_price, GRID_TYPE.QUOTE_GRID_TYPE, default(SortOrder));
            PutOptionsGridViewMode.CurrentTitle = "期权";
            PutOptionsGridViewMode.is_putoption = true;
        }
        #endregion
        #region 事件逻辑代码
        /// <summary>
        /// 标的选择更改
        /// </summary>
        /// <param name="selectSecurity"></param>
        private async void DataGridSelectionChanged(Security selectSecurity)
        {
            // Null is ignored outright; a bad security still clears the page below.
            if (selectSecurity == null)
                return;
            // Check, clear and assign run as one step under the lock; reselecting the underlying
            // already shown returns without clearing.
            lock (_selectLock)
            {
                if (_selectSecurity.Equals(selectSecurity))
                {
                    return;
                }

                // 清空数据
                ClearData();
                // ClearData sets _selectSecurity to BadSecurity, so the new value must be assigned
                // after it.
                _selectSecurity = selectSecurity;
            }

            // After clearing, a bad security leaves the page empty and unsubscribed.
            if (Security.IsNullOrBad(selectSecurity))
            {
                return;
            }
            PushStop();
            _lastPrice = -1;

            // Fetches the name and latest price of the underlying; the price seeds _lastPrice so
            // colouring is right before the first push.
            var callPutV2 = await DataCenter.Current.RequestRealTimeV2WithCache(new List<Security> { selectSecurity }, _subScribeFields, string.Empty);

            // A newer selection replaced this one during the await and now owns the page.
            if (!selectSecurity.Equals(_selectSecurity))
            {
                return;
            }
            var callPutreply = new RealtimeReplyDataWithCache(callPutV2, _subScribeFields);
            if (callPutreply.Data.ContainsKey(selectSecurity))
            {
                // The reply is read only when it holds the underlying; otherwise the name stays
                // empty and _lastPrice stays -1.
                SecuryName = callPutreply.Data[selectSecurity][QuoteFields.security_name].ToString();
                // If the text does not parse, TryParse writes 0 into _lastPrice.
                double.TryParse(callPutreply.Data[selectSecurity][QuoteFields.latest].ToString(), out _lastPrice);
            }
            
            // Runs after _selectSecurity is set, because Subscribe reads that field.
            Subscribe();

            // Without a chosen kind the caches cannot be used, so only the quote and the
            // subscription are set up.
            if (_selectOption == null)
            {
                return;
            }
            // Cache hit: non-futures kinds need both per-expiry caches for this underlying.
            // InitcmdExpireData must run before FillGridData, which reads the selected expiry
            // label.
            if (_selectOption.IsFutures != "1" && _etfCallSecurityDic.ContainsKey(selectSecurity) && _etfPutSecurityDic.ContainsKey(selectSecurity))
            {
                // 查询缓存
                InitcmdExpireData(selectSecurity);
                FillGridData(selectSecurity);
                return;
            } 
            else if(_selectOption.IsFutures == "1" && _callSecurityDic.ContainsKey(selectSecurity) && _putSecurityDic.ContainsKey(selectSecurity))
            {
                FillGridData(selectSecurity);
                return;
            }

            // 上市标的
            List<KeyValuePair<string, string>> list_pair = StockLinkClass.Instance.GetStockLink(_stocklinkMarketDic[selectSecurity.Market]);
            List<Security> listNew = new List<Security>();
            foreach (var pair in list_pair)
            {
                if (pair.Key == selectSecurity.Code.ToString())
                {
                    if (string.IsNullOrWhiteSpace(pair.Value))
                    {
                        continue;
                    }
                    string[] codes = pair.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var o in codes)
                    {
                        string[] codeArr = o.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (codeArr.Length != 2)
                        {
                            continue;
                        }
                        // An underlying market missing from _optionMarketDic yields no options,
                        // and ClassifySecurity then returns without caching.
                        if (_optionMarketDic.ContainsKey(selectSecurity.Market))
                        {
                            listNew.Add(new Security(_optionMarketDic[selectSecurity.Market], codeArr[1]));
                        }
                    }
                }
            }
            // Classification fills the caches even if the selection changes meanwhile; only the
            // display step after the check is skipped, and the cached chain is used when the
            // underlying is chosen again.
            await ClassifySecurity(selectSecurity, listNew);

            if (!selectSecurity.Equals(_selectSecurity))
                return;
            InitcmdExpireData(selectSecurity);
            FillGridData(selectSecurity);
        }

        /// <summary>
        /// 更新菜单
        /// </summary>
        private async Task RefreshPage()
        {
            // 清空数据
            ClearData();
            // Every chain cache is dropped, so each underlying is classified again under the
            // reloaded kinds.
            _etfCallSecurityDic.Clear();
            _etfPutSecurityDic.Clear();
            _etfCallExercisePriceDic.Clear();
            _etfExpireDayDic.Clear();

            _callSecurityDic.Clear();
            _putSecurityDic.Clear();
            _callExercisePriceDic.Clear();
            _putExercisePriceDic.Clear();
        
            // The kinds must be loaded before InitExchange, whose handler filters them by market.
            _allOptionKinds = await OptionKindClass.Getinstance().GetOptionKindList();
            InitExchange();
        }
        /// <summary>
        /// 初始化交易所
        /// </summary>
        private void InitExchange()
        {
            // Exchange names are added only on the first load; later refreshes keep them.
            if (exchangeList.Count == 0)
            {
                foreach (var market in _marketKindDic)
                {
                    exchangeList.Add(market.Key);
                }
            }

            // Assigning -1 first makes the following 0 a real change, so bound views are notified
            // even when index 0 was already selected; each assignment also calls
            // CmbExchange_SelectionChanged.
            exchangeSelInd = -1;
            exchangeSelInd = 0;
        }

        /// <summary>
        /// 初始化合约
        /// </summary>
        private void InitKind()
        {
            kindList.Clear();
            // Kinds without a display name are left out, since the kind handler finds kinds by
            // display name.
            foreach (var option in _optionKinds)
            {
                if (string.IsNullOrWhiteSpace(option.DisplayName))
                {
                    continue;
                }
                kindList.Add(option.DisplayName);
            }

            // Clears the selection; CmbExchange_SelectionChanged selects index 0 afterwards, once
            // _isChangeMarket is off.
            kindSelInd = -1;
        }

        /// <summary>
        /// 初始化cmb_expire
        /// </summary>
        private void InitcmdExpireData(Security selectSecurity)
        {
            // The list is cleared before the kind check, so an old expiry list never stays visible
            // for a new underlying.
            expireList.Clear();
            expireSelInd = -1;
            if (_selectOption == null)
            {
                return;
            }
            // Only non-futures kinds have expiry labels; for futures kinds the list stays empty.
            if (_selectOption.IsFutures != "1")
            {
                if (_etfExpireDayDic.ContainsKey(selectSecurity))
                {
                    _isInitingcmdExpireData = true;
                    List<string> expireDayList = _etfExpireDayDic[selectSecurity];
                    foreach (var date in expireDayList)
                    {
                        expireList.Add(date);
                    }
                    // Selects the first label in string order while the flag keeps the expire
                    // handler from filling the grids.
                    expireSelInd = 0;
                    _isInitingcmdExpireData = false;
                }
            }
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        private void ClearData()
        {
            // Stops pushes first, so a push cannot recolour rows of the chain being cleared.
            PushStop();
            _lastPrice = -1;
            // Callers that go on to load a chain must set _selectSecurity again afterwards.
            _selectSecurity = Security.BadSecurity;
            SecuryName = "";
            _currentCodeExeList.Clear();
            expireList.Clear();
            
            // Gives the strike grid an empty list and empty LocalData, and the call and put grids
            // empty lists. The three RequestSecurityData calls below then redraw them blank, and
            // they are not awaited.
            if (ExercisePriceGridViewMode.FetchSecurityList is ILocalSecurityList exerciseLocalSecurityList)
            {
                exerciseLocalSecurityList.LocalSecurities = new List<Security>();
            }
            if (ExercisePriceGridViewMode.FetchSecurityList is BlocksFetchSecurityList.FetchSecurityListByLocal exerciseLocalDataList)
            {
                exerciseLocalDataList.is_optionexeprice = true;
                exerciseLocalDataList.LocalData = new Dictionary<Security, Dictionary<Field, object>>();
            }
            if (CallOptionsGridViewMode.FetchSecurityList is ILocalSecurityList callLocalSecurityList)
            {
                callLocalSecurityList.LocalSecurities = new List<Security>();
            }
            if (PutOptionsGridViewMode.FetchSecurityList is ILocalSecurityList putLocalSecurityList)
            {
                putLocalSecurityList.LocalSecurities = new List<Security>();
            }
            
            ExercisePriceGridViewMode.RequestSecurityData(null, true);
            CallOptionsGridViewMode.RequestSecurityData(null, true);
            PutOptionsGridViewMode.RequestSecurityData(null, true);
        }
        /// <summary>
        /// 设置做市商价格区间背景色
        /// </summary>
        /// <param name="lastPrice"></param>
        /// <param name="refreshNow"></param>
        private void SetBackgroundColor(double lastPrice, bool refreshNow)
        {
            // Builds one brush key per option by comparing lastPrice with its strike. A call is
            // Red2 when the price is above the strike, Green2 below it and transparent at it, and
            // puts use the reverse. For example at a price of 2.55 a call at 2.50 is Red2 and one
            // at 2.60 Green2, while puts at those strikes are Green2 and Red2.
            Dictionary<Security, string> dict = new Dictionary<Security, string>();
            Dictionary<Security, string> dictPut = new Dictionary<Security, string>();
            // Only underlyings with classified calls get call colours, and the same holds for puts
            // below; each side is sent to its grid separately.
            if (_callExercisePriceDic.ContainsKey(_selectSecurity))
            {
                Dictionary<Security, double> dicDouble = _callExercisePriceDic[_selectSecurity];
                foreach (var d in dicDouble)
                {
                    dict[d.Key] = lastPrice > d.Value ?
                        BrushKeys.Red2 : lastPrice < d.Value ?
                        BrushKeys.Green2 : BrushKeys.Transparent;
                }

                CallOptionsGridViewMode?.SetCusBackgroundColor(dict);
            }
            if (_putExercisePriceDic.ContainsKey(_selectSecurity))
            {
                Dictionary<Security, double> dicDouble = _putExercisePriceDic[_selectSecurity];
                foreach (var d in dicDouble)
                {
                    dictPut[d.Key] = lastPrice < d.Value ?
                        BrushKeys.Red2 : lastPrice > d.Value ?
                        BrushKeys.Green2 : BrushKeys.Transparent;
                }
                PutOptionsGridViewMode?.SetCusBackgroundColor(dictPut);
            }
        }
        /// <summary>
        /// 选择交易所事件
        /// </summary>
        private void CmbExchange_SelectionChanged()
        {
            // Ignores an index outside the list and a blank name.
            if (!exchangeList.TryEnumerable(exchangeSelInd, out string? selValue) || string.IsNullOrEmpty(selValue))
                return;

            // While the flag is set, the kind handler that InitKind triggers returns at once.
            _isChangeMarket = true;
            Market selectMarket = _marketKindDic[selValue.ToString()];
            // A kind belongs to the exchange when its MarketCode equals the Market's string form.
            _optionKinds = _allOptionKinds.FindAll(x => x.MarketCode.Equals(selectMarket.ToString()));
            if (_optionKinds == null)
            {
                _optionKinds = new List<OptionKind>();
            }
            InitKind();
            _isChangeMarket = false;

            // Setting 0 after the flag is cleared runs the kind handler for the first kind.
            kindSelInd = 0;
        }
        /// <summary>
        /// 合约代码选择事件
        /// </summary>
        private async void CmbKind_SelectionChanged()
        {
            if (!kindList.TryEnumerable(kindSelInd, out string? selectedValue) || string.IsNullOrEmpty(selectedValue))
                return;

            // Returns during an exchange switch; CmbExchange_SelectionChanged selects a kind once
            // the list is rebuilt.
            if (_isChangeMarket)
            {
                return;
            }
            // Clears before resolving the kind, so the previous chain disappears even if the kind
            // is not found.
            ClearData();
            var optionKind = _optionKinds.Find(x => selectedValue.ToString().Equals(x.DisplayName));
            if (optionKind == null)
                return;
            _selectOption = optionKind;
            // Futures kinds build the underlying list in one of two ways, and a FuturesCode takes
            // precedence over a LinkName.
            if (_selectOption.IsFutures == "1")
            {
                List<Security> futSecurityList = null;
                // 期货标的
                if (!string.IsNullOrWhiteSpace(_selectOption.FuturesCode) && !string.IsNullOrWhiteSpace(_selectOption.MarketCode))
                {
                    if (!exchangeList.TryEnumerable(exchangeSelInd, out string? exchangeSelValue) || string.IsNullOrWhiteSpace(exchangeSelValue))
                    {
                        return;
                    }
                    if (_marketKindDic.TryGetValue(exchangeSelValue.ToString(), out Market selectMarket))
                    {
                        // 标的
                        List<KeyValuePair<string, string>> list_pair = StockLinkClass.Instance.GetStockLink(_stocklinkMarketDic[selectMarket]);
                        List<Security> securityList = new List<Security>();
                        foreach (var pair in list_pair)
                        {
                            if (pair.Key.Length < 5)
                            {
                                continue;
                            }
                            if (Regex.Replace(pair.Key, @"[0-9]", "").Equals(_selectOption.FuturesCode))
                            {
                                securityList.Add(new Security(selectMarket, pair.Key));
                            }
                        }
                        futSecurityList = securityList.OrderBy(x => x.ToString()).ToList();
                    }
                }
                else if(!string.IsNullOrWhiteSpace(_selectOption.LinkName) && !string.IsNullOrWhiteSpace(_selectOption.MarketCode))
                {
                    // Otherwise the full market list of MarketCode is fetched together with names,
                    // and a security is kept when the first two characters of its name equal
                    // LinkName.
                    var rsp_v2 = await DataCenter.Current.RequestMarketSecurityListV2(_selectOption.MarketCode);
                    var reply_data = new MarketListReplyData(rsp_v2);
                    if (reply_data.securities != null)
                    {
                        // 获取标的名称
                        var realtime_rsp_v2 = await DataCenter.Current.RequestRealTimeV2WithCache(reply_data.securities, new List<QuoteField>{QuoteFields.security_name});
                        var realtime_reply_data = new RealtimeReplyDataWithCache(realtime_rsp_v2);

                        var list = realtime_reply_data.Data.Where(se => se.Value.ContainsKey(QuoteFields.security_name) && !string.IsNullOrWhiteSpace(se.Value[QuoteFields.security_name].ToString()) && se.Value[QuoteFields.security_name].ToString().Substring(0,2).Equals(_selectOption.LinkName)).ToList();
                        // 除去主连、连续、指数
                        var select_list = list.Where(q => !q.Value[QuoteFields.security_name].ToString().Contains("主连") && !q.Value[QuoteFields.security_name].ToString().Contains("连续") && !q.Value[QuoteFields.security_name].ToString().Contains("指数")).ToList();
                        futSecurityList = select_list.Select(q => q.Key).ToList();
                    }
                    else
                    {
                        // A reply without securities gives an empty underlying list.
                        futSecurityList = new List<Security>();
                    }
                }
                else
                {
                    futSecurityList = new List<Security>();
                }
                // The underlying grid reads this list on its next RequestSecurityData.
                if (FutSecurityGridViewMode.FetchSecurityList is ILocalSecurityList localSecurityList)
                {
                    localSecurityList.LocalSecurities = futSecurityList;
                }
                // Futures kinds have no expiry box.
                expireVisible = false;
            }
            else
            {
                // Non-futures kinds list their underlyings in LinkCode as comma-separated codes in
                // MarketCode. Bad securities are dropped, and when none remain the grid's list is
                // not replaced.
                if (string.IsNullOrWhiteSpace(_selectOption.LinkCode) || string.IsNullOrWhiteSpace(_selectOption.MarketCode))
                {
                    return;
                }
                string[] codes = _selectOption.LinkCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<Security> securities = new List<Security>();
                foreach (var code in codes)
                {
                    Security sec = new Security(_selectOption.MarketCode, code);
                    if (!Security.IsNullOrBad(sec))
                    {
                        securities.Add(sec);
                    }
                }
                if (securities.Count > 0)
                {
                    if (FutSecurityGridViewMode.FetchSecurityList is ILocalSecurityList localSecurityList)
                    {
                        localSecurityList.LocalSecurities = securities;
                    }
                }
                expireVisible = true;
            }
            
            // Reloads the underlying grid from the list just set.
            FutRequestSecurityData();
            
        }
        /// <summary>
        /// 刷新Option列表数据
        /// </summary>
        public async void FutRequestSecurityData()
        {
            await FutSecurityGridViewMode.RequestSecurityData(null, true);
        }
        /// <summary>
        /// 选择有效期事件
        /// </summary>
        private async void CmbExpire_SelectionChanged()
        {
            // Runs only while the expiry box is visible and a non-blank label is selected.
            if (!(expireVisible && expireList.TryEnumerable(expireSelInd, out string? selItem)) || string.IsNullOrWhiteSpace(selItem))
                return;
            // During InitcmdExpireData the caller fills the grids itself, so filling here would
            // run twice.
            if (!_isInitingcmdExpireData)
            {
                FillGridData(_selectSecurity);
            }
            
        }
        /// <summary>
        /// 期权标的分类-上海/深圳
        /// </summary>
        private async Task ClassifySecurity(Security selectSecurity, List<Security> securies)
        {
            // With no options nothing is cached, so the next selection of this underlying requests
            // again.
            if (securies == null || securies.Count == 0)
            {
                return;
            }
            
            Dictionary<string, Dictionary<Security, double>> etfCallExePriceDic = new Dictionary<string, Dictionary<Security, double>>();
            Dictionary<string, List<Security>> etfCallDic = new Dictionary<string, List<Security>>();
            Dictionary<string, List<Security>> etfPutDic = new Dictionary<string, List<Security>>();
            List<string> expireDayList = new List<string>();

            Dictionary<Security, double> callExePriceDic = new Dictionary<Security, double>();
            Dictionary<Security, double> putExePriceDic = new Dictionary<Security, double>();

            List<Security> callList = new List<Security>();
            List<Security> putList = new List<Security>();

            // A single realtime request covers all options; Reset runs on the responses right
            // after RealtimeReplyData is built from them.
            IEnumerable<DataResponseV2> callPutV2 = await DataCenter.Current.RequestRealtimeV2(securies, _optionFieldsList);
            var callPutreply = new RealtimeReplyData(callPutV2);
            DataResponseV2Extension.Reset(callPutV2);

            foreach(var security in securies)
            {
                // Options without a reply, or without a flag and strike, are skipped.
                if (!callPutreply.data.ContainsKey(security))
                {
                    continue;
                }
                var dic = callPutreply.data[security];
                if (dic.Keys.Contains(QuoteFields.option_callput_flag) && dic.Keys.Contains(QuoteFields.option_exercise_price))
                {
                    // A missing kind, a missing expiry or exercise day (index options need the
                    // exercise day, others the expiry day), or missing option_info on the two fund
                    // option markets ends the whole method with return, so nothing from this
                    // request is cached.
                    if (_selectOption == null)
                    {
                        return;
                    }
                    if (_selectOption.IsFutures != "1")
                    {
                        if (security.Market.Equals(Markets.IndexOption) && !dic.ContainsKey(QuoteFields.option_exercise_day) 
                            || (!security.Market.Equals(Markets.IndexOption) && !dic.ContainsKey(QuoteFields.option_expire_day)))
                        {
                            return;
                        }
                        if (security.Market.IsOneOf(new[] { Markets.SHANGFOption, Markets.SHENFOption }) && !dic.ContainsKey(QuoteFields.option_info))
                        {
                            return;
                        }
                        
                    }
                    
                    // Options whose strike is NaN are skipped.
                    double exercisePrice = dic[QuoteFields.option_exercise_price].ValueAsDouble();
                    if (double.IsNaN(exercisePrice))
                    {
                        continue;
                    }
                    // Flag "C" marks a call; any other flag value is filed as a put.
                    if(dic[QuoteFields.option_callput_flag].ValueAsString().Equals("C"))
                    {
                        callList.Add(security);
                        // TryAdd keeps the first strike if a security appears twice.
                        callExePriceDic.TryAdd(security, exercisePrice);

                    }
                    else
                    {
                        putList.Add(security);
                        putExePriceDic.TryAdd(security, exercisePrice);
                    }
                    if (_selectOption.IsFutures != "1")
                    {
                        // The chosen day is read as a yyyyMMdd string and parsed for the day count
                        // below.
                        string expireday = security.Market.Equals(Markets.IndexOption)?dic[QuoteFields.option_exercise_day].ValueAsString():dic[QuoteFields.option_expire_day].ValueAsString();
                        DateTime expireDate = System.DateTime.Today;
                        DateTime.TryParseExact(expireday, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None,out expireDate);
                        // Fund option labels: when option_info is longer than 11 characters, its
                        // characters 7–10 and character 11 joined by a space, otherwise the yyMM
                        // part of the date followed by " M". A day count to expiry is appended, so
                        // an option seven days out ends with " (7天）". With short option_info and
                        // an expiry under six characters, the raw date string is the label.
                        if (security.Market.IsOneOf(new[] { Markets.SHANGFOption, Markets.SHENFOption}))
                        {
                            string optioninfo = dic[QuoteFields.option_info].ValueAsString();
                            if (optioninfo.Length > 11 || (optioninfo.Length <= 11 && expireday.Length >= 6))
                                expireday = (optioninfo.Length > 11 ? optioninfo.Substring(7, 4) + " " + optioninfo.Substring(11, 1) : expireday.Substring(2, 4) + " M") + " (" + expireDate.Subtract(System.DateTime.Today).Days.ToString() + "天）";

                        }
                        else if(security.Market.IsOneOf(new[] { Markets.IndexOption }))
                        {
                            // Index option labels use the kind's LinkName, or "IO" when the kind
                            // is not found, followed by yyMM and the same day count.
                            var tag = _allOptionKinds.Find(p => p.DisplayName == _selectOption.DisplayName);
                            if (expireday.Length >= 6)
                            {
                                string linkName = tag != null?tag.LinkName:"IO";
                                expireday = linkName + expireday.Substring(2, 4) + " (" + expireDate.Subtract(System.DateTime.Today).Days.ToString() + "天）";
                            }
                        }
                        // Each distinct label is listed once, and the same label groups options in
                        // the per-expiry dictionaries below.
                        if (!expireDayList.Contains(expireday))
                        {
                            expireDayList.Add(expireday);
                        }
                        if (dic[QuoteFields.option_callput_flag].ToString().Equals("C"))
                        {
                            if(etfCallDic.ContainsKey(expireday))
                            {
                                etfCallDic[expireday].Add(security);
                            }
                            else
                            {
                                etfCallDic.Add(expireday, new List<Security>{security});
                            }
                            // Strikes are kept per label for calls only; FillGridData builds the
                            // strike column from them.
                            if (etfCallExePriceDic.ContainsKey(expireday))
                            {
                                if (!etfCallExePriceDic[expireday].ContainsKey(security))
                                {
                                    etfCallExePriceDic[expireday].Add(security, exercisePrice);
                                }
                            }
                            else
                            {
                                etfCallExePriceDic.Add(expireday, new Dictionary<Security, double>{{security, exercisePrice}});
                            }
                        }
                        else
                        {
                            if (etfPutDic.ContainsKey(expireday))
                            {
                                etfPutDic[expireday].Add(security);
                            }
                            else
                            {
                                etfPutDic.Add(expireday, new List<Security>{security});
                            }
                        }
                    }
                }
                else
                {
                    continue;
                }
            }

            // Labels sort as strings, so the order follows their text (prefix, then yyMM), not the
            // day count.
            if (expireDayList.Count > 0)
            {
                expireDayList = expireDayList.OrderBy(x => x).ToList();
                _etfExpireDayDic[selectSecurity] = expireDayList;
            }
            // Each cache is written only when non-empty, so an underlying with no puts fails the
            // cache check in DataGridSelectionChanged and is requested again next time.
            if (etfPutDic.Count > 0)
                _etfPutSecurityDic[selectSecurity] = etfPutDic;
            if (etfCallExePriceDic.Count > 0)
            {
                _etfCallExercisePriceDic[selectSecurity] = etfCallExePriceDic;
                _etfCallSecurityDic[selectSecurity] = etfCallDic;
            }
            if (callExePriceDic.Count > 0)
            {
                _callExercisePriceDic[selectSecurity] = callExePriceDic;
                _callSecurityDic[selectSecurity] = callList;
            }
             
            if (putExePriceDic.Count > 0)
            {
                _putExercisePriceDic[selectSecurity] = putExePriceDic;
                _putSecurityDic[selectSecurity] = putList;
            }
            // The all-expiry call and put strike maps are also handed to OptionKindClass together
            // with the underlying.
            OptionKindClass.Getinstance()?.SaveOptionLinkInfo(selectSecurity, callExePriceDic, putExePriceDic);
        }
        /// <summary>
        /// 填充card数据
        /// </summary>
        private async void FillGridData(Security selectSecurity)
        {
            // exeDic stays empty unless strikes are found; in that case _currentCodeExeList keeps
            // whatever it held before.
            Dictionary<Security, double> exeDic = new Dictionary<Security, double>();
            if (_selectOption == null)
                return;
            if (_selectOption.IsFutures != "1")
            {
                // For non-futures kinds everything is looked up by the selected expiry label; with
                // no label selected nothing is filled.
                if (!expireList.TryEnumerable(expireSelInd, out string? selItem))
                {
                    return;
                }
                if (!string.IsNullOrWhiteSpace(selItem))
                {
                    if (_etfCallSecurityDic.ContainsKey(selectSecurity) && _etfCallSecurityDic[selectSecurity].ContainsKey(selItem))
                    {
                        // 交易价格
                        if (_etfCallExercisePriceDic.ContainsKey(selectSecurity) && _etfCallExercisePriceDic[selectSecurity].ContainsKey(selItem))
                        {
                            var exerciseList = _etfCallExercisePriceDic[selectSecurity][selItem];
                            var data = InitExerciseData(exerciseList);
                            
                            // Strike text goes into LocalData, and the strike grid's rows are the
                            // call options of that label.
                            if (ExercisePriceGridViewMode.FetchSecurityList is BlocksFetchSecurityList.FetchSecurityListByLocal exerciseLocalSecurityList)
                            {
                                exerciseLocalSecurityList.is_optionexeprice = true;
                                exerciseLocalSecurityList.LocalData = data;
                            }
                            exeDic = _etfCallExercisePriceDic[selectSecurity][selItem];
                        }
                        if (ExercisePriceGridViewMode.FetchSecurityList is ILocalSecurityList exerciseLocalSecurityList1)
                        {
                            exerciseLocalSecurityList1.LocalSecurities = _etfCallSecurityDic[selectSecurity][selItem];
                        }
                        if (CallOptionsGridViewMode.FetchSecurityList is ILocalSecurityList callLocalSecurityList)
                        {
                            callLocalSecurityList.LocalSecurities = _etfCallSecurityDic[selectSecurity][selItem];
                        }
                    }
                    // Puts are filled separately from calls, so a label with puts but no calls
                    // shows only the put grid.
                    if (_etfPutSecurityDic.ContainsKey(selectSecurity) && _etfPutSecurityDic[selectSecurity].ContainsKey(selItem))
                    {
                        if (PutOptionsGridViewMode.FetchSecurityList is ILocalSecurityList putLocalSecurityList)
                        {
                            putLocalSecurityList.LocalSecurities = _etfPutSecurityDic[selectSecurity][selItem]; 
                        }
                    }
                }
            }
            else
            {
                // Futures kinds fill the grids the same way from the per-underlying lists.
                if (_callSecurityDic.ContainsKey(selectSecurity))
                {
                    if (_callExercisePriceDic.ContainsKey(selectSecurity))
                    {
                        var exerciseList = _callExercisePriceDic[selectSecurity];
                        var data = InitExerciseData(exerciseList);
                        if (ExercisePriceGridViewMode.FetchSecurityList is BlocksFetchSecurityList.FetchSecurityListByLocal exerciseLocalSecurityList)
                        {
                            exerciseLocalSecurityList.is_optionexeprice = true;
                            exerciseLocalSecurityList.LocalData = data;
                        }
                        exeDic = _callExercisePriceDic[selectSecurity];
                    }
                    if (ExercisePriceGridViewMode.FetchSecurityList is ILocalSecurityList exerciseLocalSecurityList1)
                    {
                        exerciseLocalSecurityList1.LocalSecurities = _callSecurityDic[selectSecurity];
                    }
                    if (CallOptionsGridViewMode.FetchSecurityList is ILocalSecurityList callLocalSecurityList)
                    {
                        callLocalSecurityList.LocalSecurities = _callSecurityDic[selectSecurity];
                    }
                }
                if (_putSecurityDic.ContainsKey(selectSecurity))
                {
                    if (PutOptionsGridViewMode.FetchSecurityList is ILocalSecurityList putLocalSecurityList)
                    {
                        putLocalSecurityList.LocalSecurities = _putSecurityDic[selectSecurity];
                    }
                }
            }

            if (exeDic.Count > 0)
            {
                // Sorted strikes feed DoSubScribeReply; for example strikes 2.6 and 2.5 become
                // [2.5, 2.6].
                _currentCodeExeList = exeDic.Values.ToList().OrderBy(x => x).ToList();
            }
            // The grids are requested one after another, and colouring runs only after all three
            // have their rows.
            await ExercisePriceGridViewMode.RequestSecurityData(null, true);
            await CallOptionsGridViewMode.RequestSecurityData(null, true);
            await PutOptionsGridViewMode.RequestSecurityData(null, true);
            SetBackgroundColor(_lastPrice, false);
        }

        /// <summary>
        /// Builds the strike text for each call. Whole strikes show no decimals and others three,
        /// so 3.0 becomes "3" and 2.45 becomes "2.450".
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> InitExerciseData(Dictionary<Security, double> exerciseList)
        {
            Dictionary<Security, Dictionary<Field, object>> data = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var item in exerciseList)
            {
                Dictionary<Field, object> dataItem = new Dictionary<Field, object>();
                string desc = item.Value == Math.Truncate(item.Value) ? item.Value.ToString("F0") : item.Value.ToString("F3");
                dataItem.Add(QuoteFields.exerciseprice, desc);
                data.Add(item.Key, dataItem);
            }
            return data;
        }
        /// <summary>
        /// 行情订阅
        /// </summary>
        private void Subscribe()
        {
            // Subscribes only _selectSecurity, so callers set it first. The job is kept in
            // _pushJobs so that PushStop can detach and stop it.
            DataPushJob pushJob = DataCenter.Current.SubscribeRealtimeV2(_selectSecurity, _subScribeFields);
            pushJob.Pushed += DoSubScribeReply;
            _pushJobs.Add(pushJob);
        }

        /// <summary>
        /// 行情推送取消订阅
        /// </summary>
        private void PushStop()
        {
            // Handlers are detached first, then every job is stopped and the list emptied.
            foreach (var job in _pushJobs)
            {
                job.Pushed -= DoSubScribeReply;
            }
            PushJobExtension.Stop(_pushJobs);
            _pushJobs.Clear();
        }
        /// <summary>
        /// 回调
        /// </summary>
        /// <param name="push_job"></param>
        /// <param name="rsp_v2"></param>
        private void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Without strikes there is no colouring to update.
            if (_currentCodeExeList.Count == 0)
            {
                return;
            }
            DataResponseV2 dataResponseV2 = rsp_v2 as DataResponseV2;
            var changedMap = dataResponseV2.AsPushChanged();
            // A push may cover other securities; only one that changed _selectSecurity goes on.
            if (!changedMap.ContainsKey(_selectSecurity))
            {
                return;
            }
            var subScribePushData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, _subScribeFields);
            object data_item;
            var data = subScribePushData.find_data_by_security(_selectSecurity);
            if (data == null || !data.ContainsKey(QuoteFields.latest))
            {
                return;
            }
            // A missing latest value or one that does not parse as a double ends the handler.
            if (!data.TryGetValue(QuoteFields.latest, out data_item))
            {
                return;
            }
            if (!(double.TryParse(data_item.ToString(), out double latestValue)))
            {
                return;
            }
            // An unchanged price cannot move into another gap between strikes.
            if(_lastPrice == latestValue)
            {
                return;
            }
            string cachedStr = string.Empty;
            string changedStr = string.Empty;
            // For both the previous and the new price, finds as text the strike it equals or the
            // pair of neighbouring strikes it lies between. With strikes [2.5, 2.6, 2.7] and a
            // previous price of 2.55, a new price of 2.58 also gives "2.5,2.6" and no recolour,
            // while 2.65 gives "2.6,2.7" and recolours. A price outside all strikes gives an empty
            // string, and a list with one strike never enters the loop.
            for (int i = 0; i < _currentCodeExeList.Count - 1; i++)
            {
                if (_lastPrice == _currentCodeExeList[i])
                {
                    cachedStr = _currentCodeExeList[i].ToString();
                }
                else if(_lastPrice == _currentCodeExeList[i + 1])
                {
                    cachedStr = _currentCodeExeList[i + 1].ToString();
                }
                else if(_lastPrice > _currentCodeExeList[i] && _lastPrice < _currentCodeExeList[i + 1])
                {
                    cachedStr = _currentCodeExeList[i].ToString() +"," + _currentCodeExeList[i + 1].ToString();
                }

                if (latestValue == _currentCodeExeList[i])
                {
                    changedStr = _currentCodeExeList[i].ToString();
                }
                else if(latestValue == _currentCodeExeList[i + 1])
                {
                    changedStr = _currentCodeExeList[i + 1].ToString();
                }
                else if(latestValue > _currentCodeExeList[i] && latestValue < _currentCodeExeList[i + 1])
                {
                    changedStr = _currentCodeExeList[i].ToString() +"," + _currentCodeExeList[i + 1].ToString();
                }
            }
            // _lastPrice is updated even when the colours stay the same, so the next push is
            // compared with this price.
            _lastPrice = latestValue;
            // Recolours only when the price moved to another strike or gap; SetBackgroundColor
            // gets the new price.
            if (!changedStr.Equals(cachedStr))
            {
                SetBackgroundColor(latestValue, true);
            }
        }
        #endregion
    }
}
