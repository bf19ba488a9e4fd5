/*
 * Keeps one page of a sorted security list in a bound table and fills its cells from a snapshot,
 * from live pushes and from timed option requests. RequestSecurityData cancels any earlier
 * request, fetches the page on a worker thread and then its values. DataReply rewrites whole rows
 * by position. Pushes, tag changes and extra columns go through DataReplyColumn, which only
 * touches rows already showing that security. ReplySecurityList, ReplyQuoteWatchListDataList and
 * virtualTable are shared by every path, and _isShow gates all requests. InitData must run first
 * so DisplayQuoteFields exists, and DrawEmpty must build the rows before they are indexed.
 */
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Sdk;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
using Field = Privotec.Core.Field;
using Security = Privotec.Core.Security;

namespace DrabeTia.Page.ViewModels;
/// <summary>
/// 基于IFetchSecurityList
/// </summary>
public class SecurityGridViewModel : ViewModelBase
{
    #region 私有变量

    /// <summary>
    /// 最新价涨跌判断的容差
    /// </summary>
    private const double TOLERATE = 1e-05;

    /// <summary>
    /// Gate for every request path: RequestSecurityData, GetSortedCollectionReplyData and
    /// requestOptionArg return at once while it is false, and RequestAgain then stops the retry
    /// timer instead of arming it. StartRefreshDataHandle and ChangeShowStatus set it.
    /// </summary>
    protected bool _isShow = false;
    /// <summary>
    /// Subscription jobs created by SubscribeData. ClearPushJobs stops and empties them at the
    /// start of every snapshot request and when refreshing stops, so each page keeps a single set
    /// of subscriptions.
    /// </summary>
    private readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();
    /// <summary>
    /// Both converters are used by CreateSecurityGridCell and GetQuoteColumnData to turn a raw
    /// watch value into display text and into a brush.
    /// </summary>
    private readonly FieldValueTextConver _textConvert = new();
    private readonly FieldValueColorConver _colorConvert = new();

    /// <summary>
    /// 数据表字段
    /// </summary>
    protected IFetchSecurityList _fetchSecurityList = null;

    /// <summary>
    /// 再次请求定时器
    /// </summary>
    private System.Timers.Timer _requestAgainTimer = null;

    /// <summary>
    /// One source per RequestSecurityData call. Each new call cancels and disposes the previous
    /// one, so a page fetch still in flight is abandoned. GetWatchListPanelData falls back to this
    /// field's current token when it is given none.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource = null;

    /// <summary>
    /// 当前选中
    /// </summary>
    protected Security _selectionSecurity = Security.BadSecurity;

    private Action _afterDataReplyNotify = null;
    private int _selectionIndex = 0;
    /// <summary>
    /// Zero-based offset of the first displayed row within the whole sorted list. DrawIndex and
    /// DataReply number rows from this value plus one.
    /// </summary>
    private double _requestBeginValue = 0;
    private List<DataField> _displayQuoteFields;
    private string _currentTitle = string.Empty;
    /// <summary>
    /// UNDEFINED disables both saving column widths (SecurityGridColumnWidthChanged) and loading
    /// them (LoadConfig).
    /// </summary>
    private GRID_TYPE _gridType = GRID_TYPE.UNDEFINED;
    /// <summary>
    /// Maps a security to a brush key in PrivotecTheme.Brushes. RefreshOptionBkColor paints each
    /// matching row's custom background from it.
    /// </summary>
    private Dictionary<Security, string> _backgroundDic = new Dictionary<Security, string>();
    /// <summary>
    /// Either flag switches on option handling. The optionArgFields are stripped from the snapshot
    /// and the subscriptions, pre_settlement is added, and those fields are filled by the 2-second
    /// requestOptionArg timer instead.
    /// </summary>
    public bool is_calloption = false;
    public bool is_putoption = false;
    /// <summary>
    /// 每隔 2秒请求一次字段 定时器
    /// </summary>
    private System.Timers.Timer _requestOptionArgTimer = null;
    /// <summary>
    /// 每隔 2秒请求一次字段 定时器
    /// </summary>
    System.Timers.Timer requestOptionArgTimer
    {
        // Creates the timer lazily on first use with a 2000 ms interval and hooks the elapsed
        // handler, but does not start it. RequestAgain and SubscribeData call Start on it.
        get
        {
            if (_requestOptionArgTimer == null)
            {
                _requestOptionArgTimer = new System.Timers.Timer();

                _requestOptionArgTimer.Elapsed += _requestOptionArgTimer_Elapsed;
                _requestOptionArgTimer.Interval = 2000;
                _requestAgainTimer?.Start();
            }
            return _requestOptionArgTimer;
        }
    }
    /// <summary>
    /// Option figures that are never taken from the snapshot or the push stream for option grids.
    /// requestOptionArg fetches only those of them that are also in RequestSecurityField.
    /// </summary>
    private List<QuoteField> optionArgFields = new List<QuoteField>()
    {
        QuoteFields.implied_volatility,
        QuoteFields.history_volatility,
        QuoteFields.real_lever_ratio,
        QuoteFields.theory_price,
        QuoteFields.delta,
        QuoteFields.gamma,
        QuoteFields.rho,
        QuoteFields.theta,
        QuoteFields.vega,
    };


    #endregion

    #region 事件

    /// <summary>
    /// 当前选中证券发生变化事件
    /// </summary>
    public event Action<Security> SelectionSecurityChangedNotify;

    /// <summary>
    /// 请求数据后，总数据被刷新。
    /// </summary>
    public event Action<int> AfterRequestSecurityNotify;

    #endregion

    #region 属性

    /// <summary>
    /// 数据回复通知。可用来更新界面UI
    /// </summary>
    public Action AfterDataReplyNotify
    {
        get => _afterDataReplyNotify;
        set => this.RaiseAndSetIfChanged(ref _afterDataReplyNotify, value);
    }


    /// <summary>
    /// 当前选择证券的索引
    /// </summary>
    public int SelectionIndex
    {
        get => _selectionIndex;
        protected set => this.RaiseAndSetIfChanged(ref _selectionIndex, value);
    }

    /// <summary>
    /// 当前选择的证券
    /// </summary>
    public Security SelectionSecurity
    {
        get => _selectionSecurity;
        // The setter never assigns the field itself. It hands off to SetSelectionIndexAndSecurity
        // when the value differs, and also whenever the value is a bad security even if unchanged.
        // That way a bad selection is resolved to the first row again after every reload.
        protected set
        {
            if (value != _selectionSecurity || value != null && value.IsBadSecurity())
            {
                SetSelectionIndexAndSecurity(value);
            }
        }
    }

    /// <summary>
    /// 表格的Datacontext
    /// </summary>
    public PrivotecObservableCollection<SecurityGridRow<Security>> VirtualTable => virtualTable;

    /// <summary>
    /// 要显示的行情指标
    /// </summary>
    public List<DataField> DisplayQuoteFields
    {
        get => _displayQuoteFields;
        private set => this.RaiseAndSetIfChanged(ref _displayQuoteFields, value);
    }

    /// <summary>
    /// 当前表的标题
    /// </summary>
    public string CurrentTitle
    {
        get => _currentTitle;
        set => this.RaiseAndSetIfChanged(ref _currentTitle, value);
    }

    /// <summary>
    /// 每次请求数据开始的位置
    /// </summary>
    public double RequestBeginValue
    {
        get => _requestBeginValue;
        set => this.RaiseAndSetIfChanged(ref _requestBeginValue, value);
    }

    /// <summary>
    /// 请求数据的末尾位置
    /// </summary>
    public double RequestMaximum
    {
        get => _requestMaximum;
        set
        {
            // Negative results are clamped to zero. For example, a total of 15 with a step of 20
            // gives -5, which is stored as 0, meaning the whole list fits on one page.
            var newValue = Math.Max(value, 0);
            this.RaiseAndSetIfChanged(ref _requestMaximum, newValue);
        }
    }

    /// <summary>
    /// 每次请求数据的步长
    /// </summary>
    public double RequestStepLength
    {
        get => _requestStepLength;
        set
        {
            // A negative step is ignored and the previous value stays. Zero is accepted, but all
            // request paths then return early because they require a positive step.
            if (value < 0) return; //防止负数
            this.RaiseAndSetIfChanged(ref _requestStepLength, value);
        }
    }

    /// <summary>
    /// 请求时的排序顺序
    /// </summary>
    public SortOrder RequestSortOrder
    {
        get => _requestSortOrder;
        set => this.RaiseAndSetIfChanged(ref _requestSortOrder, value);
    }

    /// <summary>
    /// 请求时排序的行情
    /// </summary>
    public Field RequestSortField
    {
        get => _requestSortField;
        set => this.RaiseAndSetIfChanged(ref _requestSortField, value);
    }

    /// <summary>
    /// 请求证券用的接口实现。
    /// </summary>
    public IFetchSecurityList FetchSecurityList
    {
        get { return _fetchSecurityList; }
        set => this.RaiseAndSetIfChanged(ref _fetchSecurityList, value);
    }

    /// <summary>
    /// 请求时排除停牌证券
    /// </summary>
    public ExcludeOption RequestExcludeOption
    {
        get => _requestExcludeOption;
        set => this.RaiseAndSetIfChanged(ref _requestExcludeOption, value);
    }

    /// <summary>
    /// 请求时排除的代码
    /// </summary>
    public List<string> RequestExcludeCodes
    {
        get => _requestExcludeCodes;
        set => this.RaiseAndSetIfChanged(ref _requestExcludeCodes, value);
    }

    /// <summary>
    /// 请求时排除ST*ST
    /// </summary>
    public ExcludeBlockIds RequestExcludeBlockIds
    {
        get => _requestExcludeBlockIds;
        set => this.RaiseAndSetIfChanged(ref _requestExcludeBlockIds, value);
    }

    /// <summary>
    /// 请求的板块，最外层入参。设置之后，将执行一次数据请求。
    /// </summary>
    public Block RequestBlock
    {
        get => _requestBlock;
        set
        {
            // The fetch implementation is re-picked from the factory on every assignment, even
            // when the block is unchanged. Only an actual change resets the page to the top and
            // requests with a bad security. That request selects the first row and draws an empty
            // table if the reply has no rows.
            _fetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(value);
            if (RaiseAndSetIfChanged(ref _requestBlock, value))
            {
                RequestBeginValue = 0;
                var args = new SetSelectionSecurityEventArgs();
                args.Security = Security.BadSecurity;
                RequestSecurityData(args, true);
            }
        }
    }

    /// <summary>
    /// 请求的数据字段列 要不显示名称，要不  BindDisplayName
    /// </summary>
    public IEnumerable<DataField> RequestSecurityField
    {
        get => _requestSecurityField;
        set => this.RaiseAndSetIfChanged(ref _requestSecurityField, value);
    }

    /// <summary>
    /// 请求的板块数据，倒数第二层入参。由BlocksPart从账户净值跳转而来时使用
    /// </summary>
    public Security RequestLinkSecurity
    {
        // Null and bad link securities both read back as Security.BadSecurity, so request
        // arguments never carry null here.
        get => _requestLinkSecurity.IsBad() || _requestLinkSecurity.IsBadSecurity() ? Security.BadSecurity : _requestLinkSecurity;
        set
        {
            // Same reset as RequestBlock: back to the first page, first row selected, and an empty
            // table drawn when nothing comes back.
            if (RaiseAndSetIfChanged(ref _requestLinkSecurity, value))
            {
                RequestBeginValue = 0;
                var args = new SetSelectionSecurityEventArgs();
                args.Security = Security.BadSecurity;
                RequestSecurityData(args, true);
            }
        }
    }

    /// <summary>
    /// 回复总数量时有几个证券
    /// </summary>
    public double ReplyTotalCount => _replyTotalCount;

    /// <summary>
    /// 回复数据中的证券列表
    /// </summary>
    public List<Security> ReplySecurityList
    {
        get => _replySecurityList;
        protected set => this.RaiseAndSetIfChanged(ref _replySecurityList, value);
    }

    /// <summary>
    /// 回复数据中的行情数据字典
    /// </summary>
    public List<WatchListData> ReplyQuoteWatchListDataList
    {
        get => _replyQuoteWatchListDataList;
        private set => this.RaiseAndSetIfChanged(ref _replyQuoteWatchListDataList, value);
    }

    /// <summary>
    /// 是否处于焦点。
    /// 只有处于焦点时，才能对其下面的当前证券进行操作。
    /// </summary>
    public bool IsFocesed
    {
        get => _isFocesed;
        protected set
        {
            // Only when the view gains focus, and only when the main view model exists, is the
            // current selection pushed to it as its current security.
            if (MainController.Instance.MainViewModel != null & value)
            {
                MainController.Instance.MainViewModel.CurrentSecrity = SelectionSecurity;
            }
            RaiseAndSetIfChanged(ref _isFocesed, value);
        }
    }

    #endregion

    #region 命令
    /// <summary>
    /// 选中的证券改变时执行
    /// </summary>
    public ReactiveCommand<SetSelectionSecurityEventArgs, Unit> SelectionSecurityCommand { get; private set; }

    /// <summary>
    /// 跳到当前证券。点击键盘F8
    /// </summary>
    public ReactiveCommand<Unit, Task> JumpToSelectionSecurityCommand { get; private set; }

    /// <summary>
    /// 板块变动
    /// </summary>
    public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
    /// <summary>
    /// 请求证券列表
    /// 1.板块等改变之后重新请求
    /// </summary>
    public ReactiveCommand<SetSelectionSecurityEventArgs, Task> RequestSecurityDataCommand { get; private set; }
    /// <summary>
    /// 开始刷新数据
    /// </summary>
    public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
    /// <summary>
    /// 停止刷新数据
    /// </summary>
    public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
    /// <summary>
    /// 获取盯盘面板行情数据
    /// </summary>
    public ReactiveCommand<Unit, Task> GetWatchListPanelDataCommand { get; private set; }

    /// <summary>
    /// 取消再次请求定时器
    /// </summary>
    public ReactiveCommand<Unit, Unit> StopRequestAgainTimerCommand { get; private set; }
    /// <summary>
    /// 清除push推送的Job仓库中的任务
    /// </summary>
    public ReactiveCommand<Unit, Unit> ClearPushJobsCommand { get; private set; }
    /// <summary>
    /// 绘制序号
    /// </summary>
    public ReactiveCommand<Unit, Unit> DrawIndexCommand { get; private set; }
    /// <summary>
    /// 绘制空白
    /// </summary>
    public ReactiveCommand<Unit, Unit> DrawEmptyCommand { get; private set; }
    /// <summary>
    /// 插入证券
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> InsertSecurityCommand { get; private set; }
    /// <summary>
    /// 删除证券
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DeleteSecurityCommand { get; private set; }
    /// <summary>
    /// 执行命令FT
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> FTenCommand { get; private set; }
    /// <summary>
    /// 处理按键按下的事件
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> KeyDownCommand { get; private set; }
    /// <summary>
    /// 处理按键弹起的事件
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> KeyUpCommand { get; private set; }

    /// <summary>
    /// 处理列宽度改变的事件,保存列表格的配置
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SecurityGridColumnWidthChangedCommand { get; private set; }

    /// <summary>
    /// 证券标记新开一个窗口编辑
    /// </summary>
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OpenSecuirtyTagCommand { get; private set; }

    /// <summary>
    /// 判断该证券是否是自选股
    /// </summary>
    public ReactiveCommand<Security, bool> IsSelfSecuirtyCommand { get; private set; }
    #endregion
    /// <summary>
    /// Rows bound to the grid. DrawEmpty creates RequestStepLength rows, and DataReply and
    /// DrawIndex then write into them by index i &lt; RequestStepLength, so the table must have
    /// that many rows before those run.
    /// </summary>
    public readonly PrivotecObservableCollection<SecurityGridRow<Security>> virtualTable = new PrivotecObservableCollection<SecurityGridRow<Security>>();

    private double _replyTotalCount = 0;
    private List<Security> _replySecurityList = null;
    private List<WatchListData> _replyQuoteWatchListDataList = null;
    private bool _isFocesed = false;
    private double _requestMaximum;//请求数据的末尾位置
    private double _requestStepLength;//删格子
    private SortOrder _requestSortOrder;
    private Field _requestSortField;
    private ExcludeOption _requestExcludeOption;
    private List<string> _requestExcludeCodes;
    private ExcludeBlockIds _requestExcludeBlockIds;
    private Block _requestBlock;
    private Security _requestLinkSecurity;
    private IEnumerable<DataField> _requestSecurityField;

    /// <summary>
    /// 默认要屏蔽的字段，不允许用户修改
    /// </summary>
    public static List<Field> ShieldFields
    {
        // Static, so it is shared by every grid instance. InitData removes these fields from the
        // display columns through ShieldDataField.
        get;
        private set;
    } = new List<Field>();

    /// <summary>
    /// When true, DataReply turns the first row after the last data row into a row that calls
    /// ExecuteAddSecurity.
    /// </summary>
    public bool CanAddSecurity { get; set; } = false;

    //自选股
    private ISecurityTagService _securityTagService;
    /// <summary>
    /// Wires every command to its handler and subscribes to the tag service for the lifetime of the
    /// instance. Self-stock change events are hooked only while refreshing, in
    /// StartRefreshDataHandle and StopRefreshDataHandle.
    /// </summary>
    public SecurityGridViewModel()
    {
        _securityTagService = SecurityTagService.Instance;
        RequestSecurityDataCommand = ReactiveCommand.Create<SetSelectionSecurityEventArgs, Task>(RequestSecurityData);
        MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
        SelectionSecurityCommand = ReactiveCommand.Create<SetSelectionSecurityEventArgs>(SetSelectionSecurity);
        JumpToSelectionSecurityCommand = ReactiveCommand.Create(JumpToSelectionSecurity);
        GetWatchListPanelDataCommand = ReactiveCommand.Create(GetWatchListPanelData);
        StopRequestAgainTimerCommand = ReactiveCommand.Create(StopRequestAgainTimer);
        ClearPushJobsCommand = ReactiveCommand.Create(ClearPushJobs);
        DrawIndexCommand = ReactiveCommand.Create(DrawIndex);
        DrawEmptyCommand = ReactiveCommand.Create(DrawEmpty);
        InsertSecurityCommand = ReactiveCommand.Create(InsertSecurityToFavourite);
        DeleteSecurityCommand = ReactiveCommand.Create(DeleteSecurityToFavourite);
        FTenCommand = ReactiveCommand.Create(FTen);
        KeyDownCommand = ReactiveCommand.Create(KeyDown);
        KeyUpCommand = ReactiveCommand.Create(KeyUp);
        SecurityGridColumnWidthChangedCommand = ReactiveCommand.Create(SecurityGridColumnWidthChanged);
        StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandle);
        StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandle);
        OpenSecuirtyTagCommand = ReactiveCommand.Create(OpenSecurityTagHandle);
        _securityTagService.MarkChangedEvent += SecurityTagService_MarkChangedEvent;
        _securityTagService.MarkColorChangedEvent += SecurityTagService_MarkColorChangedEvent;
        _securityTagService.TagChangedEvent += SecurityTagService_TagChangedEvent;
        IsSelfSecuirtyCommand = ReactiveCommand.Create<Security, bool>(IsSelfSecurityHandle);
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="displayFields">显示行情</param>
    /// <param name="block">板块</param>
    /// <param name="sortField">排序字段</param>
    /// <param name="sortOrder">排序方向</param>
    public void InitData(List<DataField> displayFields, Block block, Field sortField, GRID_TYPE gridTytpe = GRID_TYPE.UNDEFINED, SortOrder sortOrder = SortOrder.DESENDING)
    {
        // Sort settings, shielding and widths are applied before RequestBlock because that setter
        // triggers the request. The request itself only runs if RequestSecurityField is already
        // set and refreshing has started; otherwise it returns at its guard.
        RequestSortField = sortField;
        RequestSortOrder = sortOrder;
        _gridType = gridTytpe;
        ShieldDataField(displayFields);
        // LoadConfig also publishes the list as DisplayQuoteFields, which DrawEmpty and DataReply
        // need.
        LoadConfig(displayFields);
        RequestBlock = block;
    }

    /// <summary>
    /// 设置当前选中证券
    /// </summary>
    public void SetSelectionSecurity(SetSelectionSecurityEventArgs args)
    {
        // Null args give a null selection, which goes through the SelectionSecurity setter's
        // comparison and SetSelectionIndexAndSecurity.
        SelectionSecurity = args?.Security;
    }

    /// <summary>
    /// 根据板块来请求数据
    /// </summary>
    /// <param name="args">板块参数，格式“3~”</param>
    public void MarketChanged(string args)
    {
        // Needs a non-empty current page. The argument must occur in some listed security's market
        // string. If one matches, the page is reloaded and the selection refreshed; if none
        // matches, nothing changes.
        if (string.IsNullOrEmpty(args) || ReplySecurityList == null || !ReplySecurityList.Any()) return;
        //判断是否是存在的板块，如果不存在则不修改任何请求数据，正常来说外部应该保证不提交不存在的板块。
        Security security = ReplySecurityList.FirstOrDefault(item => item.Market.ToString().IndexOf(args) >= 0);
        if (!security.IsBad())
        {
            RequestSecurityData(true);
        }
    }


    /// <summary>
    /// 显示空表格
    /// </summary>
    public async Task RequestSecurityData(SetSelectionSecurityEventArgs args, bool isShowEmptyTable)
    {
        // The empty table is drawn only after the request completes, and only when a reply list
        // exists and is empty.
        await RequestSecurityData(args);

        if (isShowEmptyTable && ReplySecurityList != null && ReplySecurityList.Count == 0)
        {
            DrawEmpty();
        }
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    public async Task RequestSecurityData(SetSelectionSecurityEventArgs args = null)
    {
        // Null args reload and re-resolve the current selection. A bad security first resets the
        // index to 0. A valid security is applied only after the reload, so its row can be found
        // on the new page instead of the selection jumping to a stale position.
        if (!args.IsBad())
        {
            //如果选中证券是无效的，那么继续计算，可能会影响到选中的证券
            if (args.Security == Security.BadSecurity)
            {
                SelectionIndex = 0;
                await RequestSecurityData(false);
                SelectionSecurity = args.Security;
            }
            else
            {
                //如果是有效的，则先请求数据，根据当前选中的证券确定选中行。避免出现跳动
                await RequestSecurityData(false);
                SelectionSecurity = args.Security;
            }

        }
        else
        {
            await RequestSecurityData(true);
        }

    }

    /// <summary>
    /// 请求数据
    /// </summary>
    /// <param name="isRefershSelection">true，同时刷新选中；false 不刷新选中</param>
    public async Task RequestSecurityData(bool isRefershSelection)
    {
        // Returns without requesting while hidden, with a negative offset, a non-positive step, no
        // sort field or no requested columns.
        if (!_isShow || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null || RequestSecurityField == null || !RequestSecurityField.Any()) return;

        //块之前的请求，立即终止
        cancellationTokenSource?.Cancel();
        cancellationTokenSource?.Dispose();
        cancellationTokenSource = new CancellationTokenSource();
        var token = cancellationTokenSource.Token;

        SortedCollectionReplyData sortedReplyData;
        try
        {
            // Runs the page fetch plus the snapshot on the thread pool. Rendering inside is
            // marshalled back to the UI thread by Dispatcher calls.
            sortedReplyData = await Task.Run(() => RequestSortedDataAsync(cancellationTokenSource.Token), cancellationTokenSource.Token);

            if (sortedReplyData != null)
            {
                // The total count is stored even when the page itself came back empty, so
                // listeners and RequestMaximum see the size of the whole list.
                _replyTotalCount = sortedReplyData.total;
                AfterRequestSecurityNotify?.Invoke((int)_replyTotalCount);
                // Highest offset that still fills a page. For example, a total of 120 with a step
                // of 30 gives 90, which KeyDown compares RequestBeginValue against.
                RequestMaximum = sortedReplyData.total - RequestStepLength;
                if (isRefershSelection)
                {
                    SetSelectionIndexAndSecurity(SelectionSecurity);
                }
                AfterDataReplyNotify?.Invoke();
            }
            else if (!token.IsCancellationRequested)
            {
                // A null reply happens when a guard failed or the fetch was bad (a retry is then
                // scheduled); the list is emptied in place, not replaced. A cancelled request
                // leaves it to the newer one, whose reply it would otherwise empty.
                ReplySecurityList?.Clear();
            }
        }
        catch (TaskCanceledException)
        {
            Logger.Info("Request Securities Task was canceled", true);
        }
        catch (Exception ex)
        {
            Logger.Error("Message:" + ex.Message + ", StackTrace:" + ex.StackTrace, true);
        }
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    /// <returns>证券和对应的行情</returns>
    public virtual async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
    {
        // Besides the RequestSecurityData guards, a bad or null block stops the fetch.
        if (!_isShow || RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 ||
            RequestStepLength <= 0 || RequestSortField == null) return null;
        // Convert.ToInt32 rounds the double offsets to the nearest integer, with halves going to
        // the even integer, before they are sent as begin and count.
        int begin = Convert.ToInt32(RequestBeginValue);
        int count = Convert.ToInt32(RequestStepLength);
        var sortArgs = new SortArgs(begin, count,
                                    RequestSortOrder, RequestSortField,//必须的参数RequestSortOrder
                                    RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);//可选参数

        var args = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);

        var sortedCollectionReplyData = await _fetchSecurityList?.FetchSecurityList(args);
        // A bad reply schedules an 8-second retry through RequestAgain and returns null, which
        // makes RequestSecurityData clear the list.
        if (sortedCollectionReplyData.IsBad())
        {
            RequestAgain();
            return null;
        }



        // If the page would run past the end and is not the first page, the offset is pulled back
        // and the fetch repeated. For example, begin 100, step 20 and total 110 give 120 > 110, so
        // begin becomes 90 and the second call fits exactly. With begin 0 a short list is simply
        // kept.
        int displayScope = (int)(RequestBeginValue + RequestStepLength);
        if (displayScope > sortedCollectionReplyData.total)
        {
            if (RequestBeginValue > 0)
            {
                double resetBeginValue = sortedCollectionReplyData.total - RequestStepLength;
                RequestBeginValue = resetBeginValue > 0 ? resetBeginValue : 0;
                return await GetSortedCollectionReplyData();
            }
        }

        // Published only after the final, in-range page, so every later step works on the
        // securities actually shown.
        ReplySecurityList = sortedCollectionReplyData.securities;
        return sortedCollectionReplyData;
    }

    /// <summary>
    /// 获取盯盘面板行情数据
    /// </summary>
    public async Task GetWatchListPanelData() => await GetWatchListPanelData(null);

    /// <summary>
    /// 获取盯盘面板行情数据
    /// </summary>
    /// <param name="token">取消Token</param>
    public virtual async Task GetWatchListPanelData(CancellationToken? token)
    {
        try
        {
            // Columns are filled in a fixed order: quote snapshot first (which also subscribes and
            // renders rows), then the IwencaiField columns, then the two limit columns.
            // Cancellation is checked between the steps.
            var requestFields = RequestSecurityField;
            //期权默认不请求
            if (is_calloption || is_putoption)
            {
                // For option grids the option figures are left out here because the 2-second
                // requestOptionArg timer supplies them.
                requestFields = requestFields.Where(x => !optionArgFields.Contains<Field>(x?.Field)).ToList();
            }
            // Without an explicit token this reads the field at this moment, so a newer
            // RequestSecurityData call can cancel this work.
            token = token ?? cancellationTokenSource?.Token;
            //普通行情字段
            var requestQuoteFields = requestFields.Where(item => item.Field is QuoteField).Select(item => item.Field as QuoteField);

            await GetQuoteFieldWatchListPanelData(requestQuoteFields);

            token?.ThrowIfCancellationRequested();

            //综合查询字段
            var requestIwencaiFields = requestFields.Where(item => item.Field is IwencaiField).Select(item => item.Field as IwencaiField);
            GetIwencaiFieldsData(requestIwencaiFields);

            token?.ThrowIfCancellationRequested();

            // The rise-limit columns are fetched one field at a time through GetQuoteColumnData so
            // each can be formatted with its own FieldValueFormat.
            bool hasLimitStateField = requestFields.Any(item => item.Field.Equals(QuoteFields.RiseLimitState));
            //涨停状态
            if (hasLimitStateField)
            {
                GetQuoteColumnData(QuoteFields.RiseLimitState, FieldValueFormat.RiseLimitState);
                token?.ThrowIfCancellationRequested();
            }

            bool hasLimitTypeField = requestFields.Any(item => item.Field.Equals(QuoteFields.RiseLimitType));
            //涨停类型
            if (hasLimitTypeField)
            {
                GetQuoteColumnData(QuoteFields.RiseLimitType, FieldValueFormat.RiseLimitType);
                token?.ThrowIfCancellationRequested();
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation and disposal of the token source are logged as info only. Nothing is
            // rethrown, so the caller still returns the page data.
            Logger.Info("Securities Request is Canceled", true);
        }
        catch (ObjectDisposedException)
        {
            Logger.Info("Securities Request is Canceled", true);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.GetMessageAndStackTrace(), true);
        }
    }

    public void StopRequestAgainTimer()
    {
        // Nulling the field makes RequestAgain build a fresh timer the next time it is needed.
        _requestAgainTimer?.Stop();
        _requestAgainTimer = null;
    }

    public void ClearPushJobs()
    {
        _pushJobs.Stop();
        _pushJobs.Clear();
    }

    /// <summary>
    /// 表格中绘制页面序号
    /// </summary>
    public void DrawIndex()
    {
        // Renumbers the index column from RequestBeginValue + 1. For example, offset 40 shows 41,
        // 42 and so on. The new number is written into column 0 with that cell's brush and field
        // info, so the zero field is expected to be the first display column.
        if (DisplayQuoteFields == null || !DisplayQuoteFields.Any()) return;
        try
        {
            int rowNumber = (int)RequestBeginValue + 1;

            for (int i = 0; i < RequestStepLength; i++)
            {
                foreach (DataField key in DisplayQuoteFields)
                {
                    var securityGrid = new SecurityGridCell();

                    if (key.Field.Equals(QuoteFields.zero))
                    {
                        securityGrid.FieldValue = rowNumber++;
                        securityGrid.Foreground = virtualTable[i].SecurityDataGridColumns[0].Foreground;
                        securityGrid.FieldInfo = virtualTable[i].SecurityDataGridColumns[0].FieldInfo;
                        virtualTable[i].SecurityDataGridColumns[0] = securityGrid;
                    }
                    else
                    {
                        int columnIndex = DisplayQuoteFields.IndexOf(key);
                        // For every other column, a cell that holds a value is replaced by a new
                        // blank cell, while a cell whose value is null is left in place.
                        if (virtualTable[i].SecurityDataGridColumns[columnIndex].FieldValue == null)
                        {
                            // 如果没有数据(null)就不覆盖，让之前的数据继续存在
                            continue;
                        }
                        virtualTable[i].SecurityDataGridColumns[columnIndex] = securityGrid;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("SecurityGridViewModel DrawIndex 异常 " + ex.Message, true);
        }
    }

    /// <summary>
    /// 画空表格
    /// </summary>
    public void DrawEmpty()
    {
        // Replaces every row with blank rows of one cell per display column. For example, a step
        // of 20 and 8 fields give 20 rows of 8 cells.
        if (DisplayQuoteFields == null || !DisplayQuoteFields.Any()) return;
        virtualTable.Clear();
        for (int i = 0; i < RequestStepLength; i++)
        {
            var securitygrid = new SecurityGridRow<Security>(DisplayQuoteFields.Count);
            this.virtualTable.Add(securitygrid);
        }
    }
    /// <summary>
    /// 跳到当前证券 点击键盘F8
    /// </summary>
    public virtual async Task JumpToSelectionSecurity()
    {
        try
        {
            // Only acts when the selection is on the current page. The list view model gets the
            // same block, fetch implementation and sort, starting at 0.
            if (CanOperateOnSelectionSecurity() == false) return;
            var sortArgs = new SortArgs(0, 0, RequestSortOrder, RequestSortField,//必须的参数RequestSortOrder
                                        RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);//可选参数
            // A count of 0 is sent for ordinary sorts. For IwencaiField or industry sorts the
            // count is the whole total reported by the last reply.
            if (sortArgs.sort_by is IwencaiField || sortArgs.sort_by.Equals(QuoteFields.industry))
            {
                sortArgs.count = Convert.ToInt32(ReplyTotalCount);
            }
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetFetchSecurityList(RequestBlock, _fetchSecurityList);
            var args = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);

            await MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(args, SelectionSecurity, CurrentTitle);
            MainController.Instance.NavigateTo(1);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex.Message + ex.StackTrace, true);
        }
    }

    /// <summary>
    /// 新加证券
    /// </summary>
    public void InsertSecurityToFavourite()
    {
        // Only a security on the current page can be added, and only if it is not already in the
        // self-stock list, so repeated presses add it once.
        if (CanOperateOnSelectionSecurity())
        {
            if (!MainController.Instance.SelfStock.CurrentSecuities.Contains(SelectionSecurity))
                MainController.Instance.AddStock(SelectionSecurity);
        }
    }

    /// <summary>
    /// 删除某证券 删除按键删除证券
    /// </summary>
    public virtual void DeleteSecurityToFavourite()
    {
        if (CanOperateOnSelectionSecurity())
        {
            // Removal is skipped when the selection is not in the self-stock list.
            if (MainController.Instance.SelfStock.CurrentSecuities.Contains(SelectionSecurity))
                MainController.Instance.SelfStock.Remove(SelectionSecurity);
        }
    }

    //执行命令FT
    public async void FTen()
    {
        if (CanOperateOnSelectionSecurity())
        {
            // The F10 tag is checked only after the jump has finished loading the list view.
            await JumpToSelectionSecurity();
            MainController.Instance.MainViewModel.QuoteViewModel.IsF10TagChecked = true;
        }
    }
    /// <summary>
    /// 处理按键按下的事件  Down ↓
    /// </summary>
    public async void KeyDown()
    {
        try
        {
            // Paging happens only when the selection is on the last row. Any higher row returns,
            // leaving ordinary row movement to the grid.
            if (SelectionIndex < RequestStepLength - 1) return;

            if (RequestBeginValue < RequestMaximum)
            {
                // Scrolls by a single row, not a page. For example, with a step of 20, offset 10
                // and maximum 90, the offset becomes 11 and row 19 stays selected, now holding the
                // next security.
                RequestBeginValue++;
                SelectionIndex = (int)(RequestStepLength - 1);
                // This reload does not re-resolve the selection, so the selection is set
                // explicitly after it from the table's last row.
                await RequestSecurityData(false);

                if (virtualTable.Count > 0)
                {
                    SelectionSecurity = virtualTable[virtualTable.Count - 1].Identity;
                }
            }
            else if (DrabeTia.Glue.SystemConfig.Instance.IsCyclePageTurning)
            {
                // At the end with cyclic paging on, the view wraps to offset 0 and the first row.
                // When RequestMaximum is 0 the whole list is already shown, so no request is made.
                SelectionIndex = 0;
                if (RequestMaximum > 0)
                {
                    RequestBeginValue = 0;
                    await RequestSecurityData(false);
                }
                if (virtualTable.Count > 0)
                {
                    SelectionSecurity = virtualTable[0].Identity;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warning(ex.Message + ex.StackTrace, true);
        }
    }

    /// <summary>
    /// 处理按键弹起的事件 UpArrow ↑
    /// </summary>
    public async void KeyUp()
    {
        try
        {
            // Mirrors KeyDown: only the top row pages, moving the offset back by one row and
            // keeping row 0 selected.
            if (SelectionIndex > 0) return;
            if (RequestBeginValue > 0)
            {
                RequestBeginValue--;
                SelectionIndex = 0;
                await RequestSecurityData(false);

                if (virtualTable.Count > 0)
                {
                    SelectionSecurity = virtualTable[0].Identity;
                }
            }
            else if (DrabeTia.Glue.SystemConfig.Instance.IsCyclePageTurning)
            {
                SelectionIndex = 0;
                if (RequestMaximum > 0)
                {
                    // Wrapping upward jumps to the last full page and selects the last security of
                    // the reply list rather than of the table.
                    RequestBeginValue = RequestMaximum;
                    await RequestSecurityData(false);
                }
                if (ReplySecurityList != null && ReplySecurityList.Count > 0)
                {
                    SelectionSecurity = ReplySecurityList[ReplySecurityList.Count - 1];
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warning(ex.Message + ex.StackTrace, true);
        }
    }

    #region 方法

    private void StartRefreshDataHandle()
    {
        // _isShow must be set before the request because RequestSecurityData returns at once while
        // it is false. The request is started without being awaited.
        _isShow = true;
        MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        RequestSecurityData(true);
    }
    private void StopRefreshDataHandle()
    {
        // Stops pushes and the retry timer so no further data arrives while hidden.
        _isShow = false;
        ClearPushJobs();
        StopRequestAgainTimer();
        _requestOptionArgTimer?.Stop();
        MainController.Instance.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
    }

    private void OpenSecurityTagHandle()
    {
        MainController.Instance.OpenSecurityTagWindow();
    }
    /// <summary>
    /// 改变行情列宽度
    /// </summary>
    public void SecurityGridColumnWidthChanged()
    {
        // 当gridtype为undefined时,不实现改变列宽的功能
        if (_gridType == GRID_TYPE.UNDEFINED) return;
        // Widths are saved per grid type, in display column order, through
        // SecurityGridHeaderService.
        var arr = DisplayQuoteFieldsToConfig();
        Privotec.Sdk.SecurityGridHeaderService.Instance.Save(_gridType, arr);
    }

    public bool IsSelfSecurityHandle(Security security)
    {
        if (security == null)
        {
            return false;
        }
        // A null security reports false; otherwise membership in the current self-stock list
        // decides.
        return MainController.Instance.SelfStock.CurrentSecuities.Contains(security);
    }

    /// <summary>
    /// 改变刷新状态
    /// </summary>
    public void ChangeShowStatus(bool isShow) => _isShow = isShow;

    /// <summary>
    /// 请求指标快照（快照推送）
    /// </summary>
    private async Task GetQuoteFieldWatchListPanelData(IEnumerable<QuoteField> requestQuoteFields)
    {
        // Needs a non-empty page and at least one quote field.
        if (ReplySecurityList == null || !ReplySecurityList.Any() || requestQuoteFields == null || !requestQuoteFields.Any()) return;

        try
        {
            // Old subscriptions are dropped before the new snapshot, so pushes for the previous
            // page stop updating this one.
            ClearPushJobs();

            List<WatchListData> result = null;
            bool bRequestAgain = false;
            // Local option data with exercise prices takes this branch. The reply counts as valid
            // only when its first security belongs to the current page.
            if (FetchSecurityList is FetchSecurityListByLocal fSecurityListByLocal && fSecurityListByLocal.is_optionexeprice)
            {
                result = await FetchHelper.FetchWatchListPanelData(ReplySecurityList, requestQuoteFields, fSecurityListByLocal.LocalData);
                if (result == null || result.IsNull() || result.Count == 0 || !ReplySecurityList.Contains(result[0].Security))
                {
                    bRequestAgain = true;
                }
            }
            else
            {
                //期权快照中不存在行权价 科创创业需要昨合约乘数  直接去获取了最新的全字段
                if (is_calloption || is_putoption)
                {
                    // Append returns a new sequence. The extended sequence is used both for the
                    // snapshot and for SubscribeData below.
                    if (!requestQuoteFields.Contains(QuoteFields.pre_settlement))
                        requestQuoteFields = requestQuoteFields.Append(QuoteFields.pre_settlement);
                }
                result = await FetchHelper.FetchWatchListPanelData(ReplySecurityList, requestQuoteFields, null);
                // A reply that is empty or whose first security is not the page's first security
                // is treated as stale and triggers the 8-second retry instead of rendering.
                if (result == null || result.IsNull() || result.Count == 0 || !result[0].Security.Equals(ReplySecurityList[0]))
                {
                    bRequestAgain = true;
                }
            }

            //请求不到重新请求
            if (bRequestAgain)
            {
                RequestAgain();
                return;
            }

            // PushJob_Pushed later edits these same objects in place, and
            // SelfStock_SelfStockChanged reads codes and names from them.
            ReplyQuoteWatchListDataList = result;

            //准备订阅数据
            SubscribeData(ReplySecurityList, requestQuoteFields);

            //调用委托执行渲染
            await Dispatcher.UIThread.InvokeAsync(() => { DataReply(result); }, DispatcherPriority.Render);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.GetMessageAndStackTrace(), true);
        }
    }

    /// <summary>
    /// 请求综合查询字段（推送和快照）
    /// </summary>
    private async Task GetIwencaiFieldsData(IEnumerable<IwencaiField> iwencaiFields)
    {
        if (ReplySecurityList == null || !ReplySecurityList.Any() || iwencaiFields == null || !iwencaiFields.Any()) return;
        try
        {
            WencaiRealtimeReplyData reply;
            // Two request variants: the V3 one passes each field's index as is, the other passes
            // it as a string. Both take the same securities, names and timestamps.
            if (DataCenter.Current.IsWencaiTest)
            {
                var resp = await DataCenter.Current.RequestWencaiRealtimeV3(ReplySecurityList, iwencaiFields.Select(item => item.ui_text), iwencaiFields.Select(item => item.index), iwencaiFields.Select(item => item.timestamp), "");
                reply = new WencaiRealtimeReplyData(resp);
            }
            else
            {
                var resp = await DataCenter.Current.RequestWencaiRealtime(ReplySecurityList, iwencaiFields.Select(item => item.ui_text), iwencaiFields.Select(item => item.index.ToString()), iwencaiFields.Select(item => item.timestamp), "");
                reply = new WencaiRealtimeReplyData(resp);
            }

            List<WatchListData> result = new List<WatchListData>();

            //确保所有证券能获得对应的data即使不允许空数据也初始化一个null
            foreach (var security in ReplySecurityList)
            {
                // Every security on the page gets an entry with FieldValue.bad_value for each
                // field, so each row is still written.
                if (!reply.data.ContainsKey(security))
                {
                    Dictionary<Field, FieldValue> dic = new Dictionary<Field, FieldValue>();
                    foreach (IwencaiField iwencaiF in iwencaiFields)
                    {
                        dic[iwencaiF] = FieldValue.bad_value;
                    }
                    reply.data[security] = dic;
                }
            }

            // Each value is stored as its ToString text and rendered by DataReplyColumn, which
            // only updates rows already in the table.
            foreach (var securityData in reply.data)
            {
                WatchListData watchListData = new WatchListData();
                watchListData.Security = securityData.Key;
                watchListData.WatchDataList = new PrivotecObservableCollection<SecurityWatchData>();

                foreach (var keyValue in securityData.Value)
                {
                    SecurityWatchData securityWatchData = new SecurityWatchData();
                    securityWatchData.FieldInfo = keyValue.Key;
                    securityWatchData.FieldValue = keyValue.Value.ToString();
                    watchListData.WatchDataList.Add(securityWatchData);
                }
                result.Add(watchListData);
            }

            //调用委托执行渲染
            await Dispatcher.UIThread.InvokeAsync(() => { DataReplyColumn(result); }, DispatcherPriority.Render);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.GetMessageAndStackTrace(), true);
        }
    }

    /// <summary>
    /// 获取涨跌幅和涨跌停数据
    /// </summary>
    /// <param name="quoteField">请求的行情字段</param>
    /// <param name="fieldValueFormat">字段格式化枚举，传参只支持 RiseLimitState 和 RiseLimitType</param>
    private async Task GetQuoteColumnData(QuoteField quoteField, FieldValueFormat fieldValueFormat)
    {
        if (ReplySecurityList == null || !ReplySecurityList.Any()) return;

        // One field per request, so each limit column can be formatted on its own.
        List<QuoteField> requestFields = new List<QuoteField>() { { quoteField } };
        List<WatchListData> result = new List<WatchListData>();

        try
        {
            var resp = await DataCenter.Current.RequestStatscalcRealtimeV3(ReplySecurityList, requestFields, "");
            RealtimeReplyDataV3 replyData = new RealtimeReplyDataV3(resp);

            //确保所有证券能获得对应的data即使不允许空数据也初始化一个null
            foreach (var security in ReplySecurityList)
            {
                if (!replyData.data.ContainsKey(security))
                {
                    Dictionary<Field, object> dic = new Dictionary<Field, object>();
                    replyData.data[security] = dic;
                    // A security missing from the reply gets 0, which parses and is formatted like
                    // a real zero state.
                    dic[quoteField] = 0;
                }
            }

            foreach (var securityData in replyData.data)
            {
                WatchListData row = new WatchListData();
                row.WatchDataList = new PrivotecObservableCollection<SecurityWatchData>();
                row.Security = securityData.Key;

                // A value that does not parse as an integer leaves the row without cells, so
                // DataReplyColumn keeps the cell's previous content.
                if (int.TryParse(securityData.Value[quoteField].ToString(), out int columnResult))
                {
                    SecurityWatchData column = new SecurityWatchData();
                    column.FieldInfo = quoteField;
                    // The integer is formatted with the given FieldValueFormat, either
                    // RiseLimitState or RiseLimitType.
                    column.FieldValue = _textConvert.Convert(columnResult, null, fieldValueFormat, null).ToString();
                    row.WatchDataList.Add(column);
                }
                result.Add(row);
            }

            await Dispatcher.UIThread.InvokeAsync(() => { DataReplyColumn(result); }, DispatcherPriority.Render);

        }
        catch (Exception ex)
        {
            Logger.Error(ex.GetMessageAndStackTrace(), true);
        }
    }

    protected virtual void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
    {
        // Does nothing before the first snapshot. Otherwise only the code and name entries of each
        // row are re-rendered; the same objects are passed on, not copies.
        if (ReplyQuoteWatchListDataList == null) return;
        Logger.Info("SelfStock自选股同步通知", true);
        //在此处标志证券,发生变化后，只要name有对应的变化即可，其他行情指标的表格由广播机制去分发给订阅者
        List<WatchListData> codeName = new List<WatchListData>();
        try
        {
            foreach (var item in ReplyQuoteWatchListDataList)
            {
                if (item.IsBad() || item.WatchDataList.IsBad())
                {
                    continue;
                }
                WatchListData data = new WatchListData();
                data.Security = item.Security;
                data.WatchDataList = new PrivotecObservableCollection<SecurityWatchData>();
                foreach (var securitywatchdata in item.WatchDataList)
                {
                    if (securitywatchdata.IsBad() || securitywatchdata.FieldInfo.IsBad())
                    {
                        continue;
                    }
                    if (securitywatchdata.FieldInfo.Equals(QuoteFields.full_code) || securitywatchdata.FieldInfo.Equals(QuoteFields.security_name))
                    {
                        data.WatchDataList.Add(securitywatchdata);
                    }
                }
                codeName.Add(data);
            }
        }
        catch (Exception ex)
        {
            Logger.Error("SecurityGridViewModel SelfStock_SelfStockChanged 异常" + ex.Message, true);
        }
        // DataReplyColumn then rebuilds those cells, and the name cell picks up its tag through
        // CreateSecurityNameGridCell.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            DataReplyColumn(codeName);
        }, DispatcherPriority.Render);
    }

    private void SecurityTagService_MarkColorChangedEvent(Security security, string color)
    {
        // Tag service events may arrive off the UI thread, so the name cell is refreshed through
        // the dispatcher.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            RefreshSecurityTag(security);
        });
    }

    private void SecurityTagService_MarkChangedEvent(Security security, string mark)
    {
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            RefreshSecurityTag(security);
        });
    }

    private void SecurityTagService_TagChangedEvent(Security security)
    {
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            RefreshSecurityTag(security);
        });
    }

    /// <summary>
    /// 如果当前选择的证券就在currSecurities中，则选中该项。如果不在，则选中第一个。如果security为null，则清空索引和证券。
    /// </summary>
    /// <param name="security">选择的证券</param>
    private void SetSelectionIndexAndSecurity(Security security)
    {
        //无效，则选第一个
        if (security == Security.BadSecurity)
        {
            // A bad security selects the first row, or stays bad when the table is empty.
            SelectionIndex = 0;
            if (virtualTable.Count > 0)
            {
                _selectionSecurity = virtualTable.FirstOrDefault().Identity;
            }
            else
            {
                _selectionSecurity = Security.BadSecurity;
            }
        }
        else//有效，则刷新选中索引。如果没有该证券所在行，则选中第一行
        {
            //检查请求中是否有该证券
            SecurityGridRow<Security> securityGridRow = virtualTable.FirstOrDefault(item => item.Identity != null && item.Identity.Equals(security));

            // FirstOrDefault yields null when the security is not shown, and Contains(null) is
            // then false. The first row is selected instead. With an empty table neither branch
            // runs and the previous selection is kept.
            if (virtualTable.Contains(securityGridRow))
            {
                SelectionIndex = virtualTable.IndexOf(securityGridRow);
                _selectionSecurity = security;
            }
            else if (virtualTable.Count > 0)
            {
                SelectionIndex = 0;
                security = virtualTable[0].Identity;
                _selectionSecurity = security;
            }
            // Only a focused grid forwards its selection to the main view model.
            if (MainController.Instance.MainViewModel != null && IsFocesed)
            {
                MainController.Instance.MainViewModel.CurrentSecrity = security;
            }
        }
        //发出事件通知，由于SelectionSecurity和SelectionIndex是ReactiveCommand属性，
        //而且SelectionSecurity属性并没有真正的赋值给_selectionSecurity。所以如果使用
        //ReactiveCommand机制来更新其他界面属性，由于事件循环导致不会被执行。
        SelectionSecurityChangedNotify?.Invoke(_selectionSecurity);
    }
    /// <summary>
    /// 再次请求数据
    /// </summary>
    protected void RequestAgain(bool isStartNew = true)
    {
        // Hidden grids never retry. A true isStartNew restarts the 8-second countdown. A false one
        // leaves a running countdown untouched and only creates one when none exists.
        if (!_isShow)
        {
            StopRequestAgainTimer();
        }
        else
        {
            if (isStartNew)
            {
                StopRequestAgainTimer();
            }

            if (_requestAgainTimer == null)
            {
                _requestAgainTimer = new System.Timers.Timer();
                // One-shot behaviour: the handler stops and discards the timer before reloading
                // with null args, which re-resolves the selection.
                _requestAgainTimer.Elapsed += (object? sender, System.Timers.ElapsedEventArgs e) =>
                {
                    StopRequestAgainTimer();
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        RequestSecurityData((SetSelectionSecurityEventArgs)null);
                    });
                };
                _requestAgainTimer.Interval = 8000;
                _requestAgainTimer?.Start();
            }
            //新增期权定时器
            if (is_calloption || is_putoption)
            {
                // Option grids also start the 2-second option timer whenever a retry is armed.
                requestOptionArgTimer?.Start();
            }
        }
    }

    /// <summary>
    /// 数据回复。把数据填充进去
    /// </summary>
    protected void DataReply(List<WatchListData> rows)
    {
        // Rows are placed by their position in ReplySecurityList, not by their order in rows. For
        // example, with page [A, B, C] and a step of 5, table rows 0 to 2 get A to C and rows 3
        // and 4 become blank.
        object optionValue = null;
        if (DisplayQuoteFields == null || !DisplayQuoteFields.Any()) return;
        //没有数据，绘制空表格
        if (rows == null || rows.Count == 0)
        {
            DrawEmpty();
            return;
        }
        int rowNumber = (int)RequestBeginValue + 1;
        for (int i = 0; i < RequestStepLength; i++)
        {
            WatchListData row = null;
            if (ReplySecurityList.Count > i)
            {
                row = rows.FirstOrDefault(item => item.Security.Equals(ReplySecurityList[i]));
            }
            if (row == null)//该行不存在请求数据
            {
                // The add row goes right after the data only when the reply has exactly as many
                // rows as this index. For example, 3 rows put it at index 3.
                if (i == rows.Count && this.CanAddSecurity)
                {
                    this.virtualTable[i] = new SecurityGridRow<Security>(DisplayQuoteFields.Count, this.ExecuteAddSecurity);
                    this.virtualTable[i].SecurityDataGridColumns.First().Foreground = PrivotecTheme.Brushes[BrushKeys.C2] as Brush;
                }
                else
                {
                    this.virtualTable[i] = new SecurityGridRow<Security>(DisplayQuoteFields.Count);
                }
            }
            else
            {
                // Only the cells named in the reply are replaced. Fields not among the display
                // columns are skipped, and other cells keep their content.
                this.virtualTable[i].Identity = row.Security;
                for (int j = 0; j < row.WatchDataList.Count; j++)
                {
                    SecurityWatchData column_ = row.WatchDataList[j];
                    if (column_.FieldInfo.IsBad())
                    {
                        continue;
                    }
                    DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(column_.FieldInfo));//找到对应字段
                    int columnIndex = DisplayQuoteFields.IndexOf(field);
                    //判断该字段是否需要请求显示
                    if (columnIndex == -1)
                        continue;
                    if (column_.FieldInfo.Equals(QuoteFields.zero))
                    {
                        // The index column gets a running number starting at RequestBeginValue +
                        // 1.
                        column_.FieldValue = rowNumber++;
                    }

                    //期权，若从Securitywatchdata取到值，就赋值到新值，取不到就用老值（没有覆盖）
                    if (is_calloption || is_putoption)
                    {
                        // For options, a special value from OptionKindClass replaces the snapshot
                        // value when one is available.
                        if (OptionKindClass.Getinstance().GetOptionSpecialFieldValue(row.Security, column_.FieldInfo as QuoteField, ref optionValue))
                        {
                            column_.FieldValue = optionValue;
                        }
                    }

                    // Passed as not pushed, so snapshot cells never animate up or down.
                    SecurityGridCell securityGridCell = CreateSecurityGridCell(column_, virtualTable[i].SecurityDataGridColumns[columnIndex], false);
                    securityGridCell = CreateSecurityNameGridCell(securityGridCell, column_.Security);
                    this.virtualTable[i].SecurityDataGridColumns[columnIndex] = securityGridCell;
                }
            }
        }
        // Rows may have been replaced above, so the option background colours are applied again.
        RefreshOptionBkColor();
    }


    /// <summary>
    /// 推送后的值操作
    /// </summary>
    protected void DataReplyColumn(List<WatchListData> rows)
    {
        try
        {
            // Matches rows by security, so a push for a security not currently shown is ignored.
            if (rows.IsNull())
                return;
            foreach (WatchListData row in rows)
            {
                SecurityGridRow<Security> securityRow = virtualTable.FirstOrDefault(item => item.Identity != null && item.Identity.Equals(row.Security));
                if (securityRow.IsNull())
                {
                    continue;
                }
                foreach (SecurityWatchData column in row.WatchDataList)
                {
                    DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(column.FieldInfo));//找到对应字段
                    int columnIndex = DisplayQuoteFields.IndexOf(field);
                    if (columnIndex < 0 || columnIndex > securityRow.SecurityDataGridColumns.Count) continue;
                    SecurityGridCell securityGridCell = securityRow.SecurityDataGridColumns[columnIndex];
                    if (securityGridCell.IsNull())
                        continue;

                    int dataRowInedx = securityRow.SecurityDataGridColumns.IndexOf(securityGridCell);

                    //如果值取不到并且之前行情不是"-"，则不要修改
                    if (column.FieldValue.IsBad() && (!securityRow.SecurityDataGridColumns[dataRowInedx].FieldValue.IsBad()
                        || column.FieldInfo.Equals(QuoteFields.zero)))
                        continue;
                    // Passed as pushed, so a change in the latest price can animate.
                    SecurityGridCell securityGridCellResult = CreateSecurityGridCell(column, securityRow.SecurityDataGridColumns[dataRowInedx], true);
                    securityGridCellResult = CreateSecurityNameGridCell(securityGridCellResult, column.Security);
                    securityRow.SecurityDataGridColumns[dataRowInedx] = securityGridCellResult;
                }
            }
        }
        catch (Exception es)
        {
            Logger.Error("SecurityGridViewModel DataReplyColumn 异常" + es.Message, true);
        }

    }

    /// <summary>
    /// 刷新指定证券的临时行情
    /// </summary>
    /// <param name="security">设定的证券对象</param>
    private void RefreshSecurityTag(Security security)
    {
        // Only the security name cell is rebuilt, so its tag, mark and colour follow the tag
        // service.
        SecurityGridRow<Security> securityRow = virtualTable.FirstOrDefault(item => item.Identity != null && item.Identity.Equals(security));
        if (securityRow == null)
        {
            return;
        }
        DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(QuoteFields.security_name));//找到对应字段
        int columnIndex = DisplayQuoteFields.IndexOf(field);
        if (columnIndex < 0 || columnIndex > securityRow.SecurityDataGridColumns.Count)
        {
            return;
        }
        SecurityGridCell securityGridCell = securityRow.SecurityDataGridColumns[columnIndex];
        if (securityGridCell.IsNull())
            return;

        int dataRowInedx = securityRow.SecurityDataGridColumns.IndexOf(securityGridCell);

        securityRow.SecurityDataGridColumns[dataRowInedx] = CreateSecurityNameGridCell(securityGridCell, security);
    }

    /// <summary>
    /// 创建取色网格 行情有特殊处理！！！
    /// </summary>
    private SecurityGridCell CreateSecurityGridCell(SecurityWatchData column, SecurityGridCell oldSecurityGridCell, bool isPushed = true)
    {
        // A bad column or field returns a blank cell.
        var securityGridCell = new SecurityGridCell();
        if (column.IsBad() || column.FieldInfo.IsBad())
        {
            return securityGridCell;
        }
        //所有列
        if (isPushed && column.FieldInfo.Equals(QuoteFields.latest) && column.FieldValue != null && oldSecurityGridCell != null && oldSecurityGridCell.FieldValue != null)
        {
            double newValue = 0;
            double lastValue = 0;
            if (double.TryParse(column.FieldValue.ToString(), out newValue) && double.TryParse(oldSecurityGridCell.FieldValue.ToString(), out lastValue))
            {
                if (newValue > lastValue + TOLERATE)
                {
                    securityGridCell.AnimationType = AnimationType.LEFTUP;
                }
                else if (newValue < lastValue - TOLERATE)
                {
                    securityGridCell.AnimationType = AnimationType.LEFTDOWN;
                }
            }
        }
        // The "--" placeholder is used only for IwencaiField and rise-limit columns when their
        // value is null.
        string nullTakePlace = "--";
        if (column.FieldInfo.Equals(QuoteFields.zero))
        {
            securityGridCell.FieldValue = column.FieldValue ?? string.Empty;
            securityGridCell.Foreground = PrivotecTheme.Brushes[BrushKeys.C2];
            securityGridCell.FieldInfo = column.FieldInfo;
        }
        else if (column.FieldInfo.Equals(QuoteFields.full_code) || column.FieldInfo.Equals(QuoteFields.security_name))
        {
            // Code and name take the security's own foreground rather than a value-based colour.
            securityGridCell.FieldValue = _textConvert.Convert(column, typeof(string), null, null).ToString();
            securityGridCell.FieldInfo = column.FieldInfo;
            securityGridCell.Foreground = column.Security.SecurityForeground();
        }
        else if (column.FieldInfo is IwencaiField || column.FieldInfo.Equals(QuoteFields.RiseLimitState) || column.FieldInfo.Equals(QuoteFields.RiseLimitType))
        {
            securityGridCell.FieldValue = column.FieldValue ?? nullTakePlace;
            // IwencaiField and rise-limit columns are always drawn in the theme's white brush.
            securityGridCell.Foreground = PrivotecTheme.Brushes[QuoteFieldConvers.GetBrushKey(FieldValueColor.White)];
        }
        else
        {
            securityGridCell.FieldValue = _textConvert.Convert(column, typeof(string), null, null).ToString();
            securityGridCell.Foreground = _colorConvert.Convert(column, typeof(IBrush), null, null) as IBrush;
            securityGridCell.FieldInfo = column.FieldInfo;
        }
        // Set after every branch, so the IwencaiField and limit branch, which does not set it,
        // still gets its field info.
        securityGridCell.FieldInfo = column.FieldInfo;
        securityGridCell.IsPushed = isPushed;
        return securityGridCell;
    }

    /// <summary>
    /// 创建含有Tag标记的证券名称列
    /// </summary>
    /// <param name="securityGridCell">指定的StringGridCell内容</param>
    /// <param name="security">带有TagMode标记信息的证券对象</param>
    private SecurityGridCell CreateSecurityNameGridCell(SecurityGridCell securityGridCell, Security security)
    {
        // Only the name column changes. A new cell is always returned, and it becomes a
        // SecurityNameGridCell carrying mark and colour when the security has a tag or a non-empty
        // mark.
        if (securityGridCell.FieldInfo.IsBad()) return securityGridCell;
        if (securityGridCell.FieldInfo.Equals(QuoteFields.security_name))
        {
            var securityNameGridCell = new SecurityGridCell
            {
                FieldValue = securityGridCell.FieldValue,
                FieldInfo = securityGridCell.FieldInfo,
                Foreground = securityGridCell.Foreground,
                IsPushed = securityGridCell.IsPushed
            };

            // Tag, colour and mark are read fresh from the tag service each time the cell is
            // built.
            TagMode tagMode = _securityTagService.GetLastestTag(security);
            var markColor = _securityTagService.GetColor(security);
            var mark = _securityTagService.GetMark(security);

            //这里深拷贝了消息字段的临时对象，因为跳转证券的话设置自选会有很多其他地方会发跳转自选的消息
            //所以临时对象需要深拷一份给自选用
            if (tagMode != null || !string.IsNullOrEmpty(mark))
            {
                securityNameGridCell = new SecurityNameGridCell
                {
                    Security = security,
                    Mark = mark,
                    MarkColor = markColor,
                    FieldValue = securityGridCell.FieldValue,
                    FieldInfo = securityGridCell.FieldInfo,
                    Foreground = securityGridCell.Foreground,
                    IsPushed = securityGridCell.IsPushed
                };
            }

            return securityNameGridCell;
        }
        else
        {
            return securityGridCell;
        }
    }

    /// <summary>
    /// 处理订阅推送下来的数据
    /// </summary>
    private void PushJob_Pushed(DataPushJob pushJob, DataResponse dataResponse)
    {
        try
        {
            //有推送就不在定时再次请求
            RequestAgain(false);

            DataResponseV2 pushResp = dataResponse as DataResponseV2;
            var dchangedFieldMap = pushResp.AsPushChanged();

            //是否请求的证券和推送证券有交集
            if (!dchangedFieldMap.Keys.Any(item =>
            {
                return ReplySecurityList.Contains(item);
            }))
            {
                return;
            }

            var needToNotice = false;
            List<WatchListData> replyDatas = new List<WatchListData>();

            // The push fields follow the same option filtering as the snapshot, so option grids
            // get pre_settlement but never the optionArgFields from pushes.
            var pushFields = RequestSecurityField.Select(f => f.Field).ToList();
            if (is_calloption || is_putoption)
            {
                pushFields = pushFields.Where(x => !optionArgFields.Contains<Field>(x)).ToList();
                pushFields.TryAddWithoutDuplicates(QuoteFields.pre_settlement);
            }
            List<QuoteField> quoteFields = new List<QuoteField>();
            foreach (Field key in pushFields)
            {
                if (key is QuoteField quoteField)
                {
                    quoteFields.Add(quoteField);
                }
            }
            var pushData = new GenericSubscribePushData(pushResp, quoteFields); //推送数据只有一笔

            foreach (var item in pushData.data.Values)
            {
                var security = (Security)item[QuoteFields.full_code];
                // Only securities that have snapshot data are updated, and the snapshot objects
                // are edited in place.
                var watchListData = ReplyQuoteWatchListDataList.FirstOrDefault(item => item.Security.Equals(security));
                if (watchListData == null)
                {
                    continue;
                }
                foreach (var kv in item)
                {

                    Field fieldKey = kv.Key;
                    object fieldValue = null;
                    //把委比的值正常显示
                    if (fieldKey.Equals(QuoteFields.bid_count_1) || kv.Key.Equals(QuoteFields.ask_count_1))
                    {
                        // Bid and ask counts are converted from shares to units. For example, 5000
                        // with 100 shares per unit shows 50.
                        fieldValue = kv.Value.ValueAsDouble() / security.Market.Info.ShareCountPerUnit;
                    }
                    else
                    {
                        fieldValue = kv.Value;
                    }



                    // Values that ShouldUpdatePushValue rejects leave the stored value unchanged.
                    if (!ShouldUpdatePushValue(fieldKey, fieldValue))
                        continue;
                    var watchData = watchListData.WatchDataList.FirstOrDefault(item => item.FieldInfo.Equals(fieldKey));
                    // A field is updated only when the snapshot already has an entry for it and
                    // the value differs or was null, which also decides whether a redraw is
                    // needed.
                    if (watchData != null && (watchData.FieldValue.IsNull() || !watchData.FieldValue.Equals(fieldValue)))
                    {
                        watchData.FieldValue = fieldValue;
                        needToNotice = true;
                    }
                }
                // The whole row data is queued, so DataReplyColumn rewrites all of that row's
                // cells, not just the changed ones.
                replyDatas.Add(watchListData);
            }
            if (needToNotice)
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    DataReplyColumn(replyDatas);
                });
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.GetMessageAndStackTrace(), true);
        }

    }

    /// <summary>
    /// 把要显示的行情转化成配置对应的
    /// </summary>
    private List<SecurityGridConfig> DisplayQuoteFieldsToConfig()
    {
        var arr = new List<SecurityGridConfig>();
        foreach (var item in DisplayQuoteFields)
        {
            var data = new SecurityGridConfig();
            data.fieldId = item.Field.FieldID;
            // The name falls back to BindDisplayName when DisplayName is empty, and the width is
            // truncated to an integer.
            data.name = string.IsNullOrEmpty(item.DisplayName) ? item.BindDisplayName : item.DisplayName;
            data.width = (int)item.Width;
            arr.Add(data);
        }
        return arr;
    }
    /// <summary>
    /// 加载列配置
    /// </summary>
    private void LoadConfig(List<DataField> displayFields)
    {
        if (_gridType != GRID_TYPE.UNDEFINED)
        {
            var arr = Privotec.Sdk.SecurityGridHeaderService.Instance.Get(_gridType);
            if (arr != null)
            {
                foreach (var data in arr)
                {
                    // IwencaiField columns are matched to saved entries by display name, all
                    // others by FieldID.
                    var find = displayFields.FirstOrDefault(item =>
                    {
                        if (item.Field is IwencaiField iwencaiField)
                        {
                            return iwencaiField.DisplayName.Equals(data.name);
                        }
                        return item.Field.FieldID == data.fieldId;
                    });
                    if (find != null)
                    {
                        // A saved width of zero or less keeps the column's default width.
                        find.Width = data.width > 0 ? data.width : find.Width;
                    }
                }
            }
        }
        // Assigned even when nothing was loaded, so DisplayQuoteFields always reflects the display
        // list passed in.
        DisplayQuoteFields = displayFields;
    }
    /// <summary>
    /// 判断能否对当前证券进行操作
    /// </summary>
    private bool CanOperateOnSelectionSecurity()
    {
        // Needs a valid selection that is also on the current page.
        if (!SelectionSecurity.IsBad() && !SelectionSecurity.IsBadSecurity() && !ReplySecurityList.IsBad() && ReplySecurityList.Contains(SelectionSecurity))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called by the add row that DataReply creates when CanAddSecurity is true.
    /// </summary>
    protected virtual void ExecuteAddSecurity()
    {

    }

    /// <summary>
    /// 屏蔽指标
    /// </summary>
    private void ShieldDataField(List<DataField> displayFields)
    {
        foreach (var shieldField in ShieldFields)
        {
            // Edits the caller's list in place. IwencaiField columns are removed by display name,
            // all others by reference equality with the shielded field.
            displayFields.RemoveAll(item =>
            {
                if (item.Field is IwencaiField iwencaiField)
                {
                    return iwencaiField.DisplayName == shieldField.DisplayName;
                }
                return item.Field == shieldField;
            });
        }
    }

    #endregion

    /// <summary>
    /// 开始推送数据
    /// </summary>
    private void SubscribeData(IEnumerable<Security> subscribeSecurities, IEnumerable<QuoteField> subscribeQuoteFields)
    {
        // Does nothing without securities or fields.
        if (subscribeSecurities == null || subscribeQuoteFields == null) return;
        //期权字段的推送单独请求 单独解析推送下来的数据并改变Ui
        if (is_calloption || is_putoption)
        {
            subscribeQuoteFields = subscribeQuoteFields.Where(x => !optionArgFields.Contains(x)).ToList();
        }
        // Bad securities are left out of the subscription.
        IEnumerable<Security> securities = subscribeSecurities.Where(item => !item.IsBad() && !item.IsBadSecurity());
        // The latest price is always subscribed so pushed price changes can drive the up/down
        // animation even when it is not displayed.
        if (!subscribeQuoteFields.Contains(QuoteFields.latest))
        {
            subscribeQuoteFields = subscribeQuoteFields.Append(QuoteFields.latest);
        }

        var jobs = DataCenter.Current.SubscribeRealtimeV2(securities, subscribeQuoteFields);

        foreach (var job in jobs)
        {

            // Every job feeds PushJob_Pushed and is kept so ClearPushJobs can stop it.
            job.Pushed += PushJob_Pushed;
            _pushJobs.Add(job);
        }
        // Starts the 2-second option timer for any grid. requestOptionArg returns at once when no
        // optionArgFields column is requested.
        requestOptionArgTimer?.Start();
    }

    /// <summary>
    /// 新加 期权T型
    /// </summary>
    public void SetCusBackgroundColor(Dictionary<Security, string> backgroundDic)
    {
        // Replaces the whole mapping; rows whose security is not in it keep their current
        // background.
        this._backgroundDic = backgroundDic;
        RefreshOptionBkColor();
    }
    // 期权T型
    public void RefreshOptionBkColor()
    {
        //刷新证券背景色
        if (_backgroundDic != null && _backgroundDic.Count > 0 && virtualTable != null)
        {
            foreach (var row in virtualTable)
            {
                Security security = row.Identity;
                if (security == null)
                    continue;
                if (_backgroundDic.TryGetValue(security, out string? result))
                {
                    row.CustomBackground = PrivotecTheme.Brushes[result];
                }
            }
        }
    }
    /// <summary>
    /// 每隔 2秒请求一次字段 执行事件
    /// </summary>
    private void _requestOptionArgTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // A hidden or closed grid (requestOptionArg returns at once) stops the timer here.
        if (!_isShow) { _requestOptionArgTimer.Stop(); return; }
        // Marshalled to the UI thread at Send priority, so it runs ahead of pending Render work.
        Dispatcher.UIThread.InvokeAsync(() => { requestOptionArg(); }, DispatcherPriority.Send);
    }

    /// <summary>
    /// 每隔 2秒请求一次字段
    /// </summary>
    private async Task requestOptionArg()
    {
        if (!_isShow || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null || RequestSecurityField == null || !RequestSecurityField.Any()) return;
        List<Field> showFields = RequestSecurityField.Select(f => f.Field).ToList();
        // Only option figures that are also requested columns are fetched; with none, the tick
        // does nothing.
        List<QuoteField> requestFields = optionArgFields.Where(item => showFields.Contains(item)).ToList();

        if (requestFields == null || requestFields.Count == 0)
        {
            return;
        }
        int begin = Convert.ToInt32(RequestBeginValue);
        int count = Convert.ToInt32(RequestStepLength);
        var sortArgs = new SortArgs(begin, count,
                                    RequestSortOrder, RequestSortField,//必须的参数RequestSortOrder
                                    RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);//可选参数

        var args = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);

        //通过指标实时请求实现
        try
        {

            var securityWatchDataList = new List<WatchListData>();
            // Fetched for the whole current page in one call.
            var resp = await DataCenter.Current.RequestOptionArg(ReplySecurityList, requestFields);
            SensitiveParameterReplyData sensitiveParameterReplyData = new SensitiveParameterReplyData(resp, ReplySecurityList, requestFields);
            foreach (var security_data in sensitiveParameterReplyData.data)
            {
                if (!ReplySecurityList.Contains(security_data.Key))
                {
                    continue;
                }
                Security security = security_data.Key;
                WatchListData watchListData = new WatchListData
                {
                    Security = security,
                    WatchDataList = new PrivotecObservableCollection<SecurityWatchData>()
                };
                foreach (QuoteField field in requestFields)
                {
                    var columnData = new SecurityWatchData()
                    {
                        FieldInfo = field,
                        Security = security
                    };
                    // A field missing from the reply leaves FieldValue null in the cell data.
                    if (sensitiveParameterReplyData.data[security].ContainsKey(field))
                    {
                        columnData.FieldValue = sensitiveParameterReplyData.data[security][field];
                    }
                    watchListData.WatchDataList.Add(columnData);
                }
                securityWatchDataList.Add(watchListData);
            }

            // The result is dropped unless its first security is the page's first security, so a
            // reply for an older page is not drawn.
            if (securityWatchDataList == null || securityWatchDataList.IsNull() || securityWatchDataList.Count == 0 || !securityWatchDataList[0].Security.Equals(ReplySecurityList[0]))
            {
                return;
            }
            //调用委托执行渲染
            await Dispatcher.UIThread.InvokeAsync(() => { DataReply(securityWatchDataList); }, DispatcherPriority.Render);
        }
        catch (Exception ex)
        {
            Logger.Error("requestOptionArg: Error[" + ex.GetMessageAndStackTrace() + "]", true);
        }
    }


    /// <summary>
    /// 前置的请求处理
    /// </summary>
    private async Task<SortedCollectionReplyData> RequestSortedDataAsync(CancellationToken token)
    {
        // The token is checked before the page fetch and before the snapshot. The reply is
        // returned even after cancellation or an error, so RequestSecurityData can still update
        // the total count.
        SortedCollectionReplyData replyData = null;
        try
        {
            token.ThrowIfCancellationRequested();
            replyData = await this.GetSortedCollectionReplyData();
            if (replyData == null || replyData.IsBad())
            {
                return replyData;
            }

            token.ThrowIfCancellationRequested();
            // No token is passed, so GetWatchListPanelData reads cancellationTokenSource when it
            // starts, which may already belong to a newer request.
            await this.GetWatchListPanelData();
            return replyData;
        }
        catch (OperationCanceledException)
        {
            Logger.Info("Securities Request is Canceled", true);
            return replyData;
        }
        catch (ObjectDisposedException)
        {
            Logger.Info("Securities Request is Canceled", true);
            return replyData;
        }
        catch (Exception ex)
        {
            Logger.Error("Message:" + ex.Message + ", StackTrace:" + ex.StackTrace, true);
            return replyData;
        }
    }

    /// <summary>
    /// Double and string values are checked by their own extension helpers; values of any other
    /// type always update.
    /// </summary>
    internal static bool ShouldUpdatePushValue(Field field, object value)
    {
        if (value is double d && DoubleExtension.IsPushNoUpdate(d, field))
            return false;

        if (value is string s && StringExtension.IsPushNoUpdate(s))
            return false;

        return true;
    }
}
