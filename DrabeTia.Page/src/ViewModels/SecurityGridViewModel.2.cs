/*
 * Drives a virtually scrolled security grid. It fetches one window of a sorted security list:
 * RequestStepLength rows starting at RequestBeginValue, for RequestBlock or RequestLinkSecurity.
 * It then fetches the column values for those securities and writes them into the rows of
 * virtualTable on the UI thread. A realtime subscription then patches cells as pushes arrive. Each
 * new page request cancels the previous one through a shared CancellationTokenSource, and failed
 * or silent fetches arm a retry timer that re-requests the page. _isShow gates every fetch, so
 * StartRefreshDataCommand must run before data flows, and InitData must set sort, columns and
 * finally RequestBlock.
 */
using System;
using System.Reactive;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Timers;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Domain.Models;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using Avalonia.Media;
using Avalonia.Threading;
using ReactiveUI;
using Privotec.SelfStock.Common.Enum;
using Privotec.Sdk;
using DrabeTia.Util.Extensions;
using Avalonia;
using DrabeTia.Page.Interfaces;

namespace DrabeTia.Page.ViewModels
{
    public class SecurityGridViewModel : ViewModelBase
    {
        /// <summary>
        /// Static and shared by every grid instance. ShieldDataField drops matching columns from
        /// the display list in InitData: IwencaiField columns match by DisplayName, other columns
        /// by reference equality.
        /// </summary>
        public static List<Field> ShieldFields { get; private set; } = new List<Field>();

        /// <summary>
        /// Holds the realtime subscriptions created by SubscribeData, each wired to PushJob_Pushed.
        /// They are stopped and cleared before every quote fetch and on StopRefreshDataHandle, so
        /// pushes only arrive for the page currently shown.
        /// </summary>
        readonly ConcurrentBag<DataPushJob> _pushJobs = new ConcurrentBag<DataPushJob>();

        readonly FieldValueTextConver _textConvert = new FieldValueTextConver();

        readonly FieldValueColorConver _colorConvert = new FieldValueColorConver();

        /// <summary>
        /// Master switch for fetching. While false, RequestSecurityData(bool) and
        /// GetSortedCollectionReplyData return without fetching, and RequestAgain stops the retry
        /// timer instead of arming it.
        /// </summary>
        protected bool _isShow;

        /// <summary>
        /// 获取数据的接口，拆分
        /// </summary>
        protected IFetchSecurityList _fetchSecurityList;

        /// <summary>
        /// Retry timer, created lazily by RequestAgain and always touched under _requestAgainLock.
        /// Null means no retry is pending.
        /// </summary>
        private System.Timers.Timer _requestAgainTimer;

        private readonly object _requestAgainLock = new object();

        /// <summary>
        /// One source per page request. RequestSecurityData(bool) cancels and replaces it, and
        /// GetWatchListPanelData falls back to its token when none is passed, so a newer request
        /// stops the column fetches of an older one.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        #region Property

        /// <summary>
        /// Invoked after every page reply that is not null, once the totals and the selection have
        /// been updated.
        /// </summary>
        private Action _afterDataReplyNotify;
        /// <summary>
        /// 数据刷新后通知
        /// </summary>
        public Action AfterDataReplyNotify
        {
            get { return _afterDataReplyNotify; }
            set
            {
                this.RaiseAndSetIfChanged(ref _afterDataReplyNotify, value);
            }
        }
        /// <summary>
        /// The order of this list defines the cell index in every SecurityGridRow. DataReply,
        /// DataReplyColumn and RefreshSecurityTag locate cells with IndexOf into it. It is set only
        /// through LoadConfig.
        /// </summary>
        private List<DataField> _displayQuoteFields;
        /// <summary>
        /// 显示的数据列：Displayname VisibleIndex Width
        /// </summary>
        public List<DataField> DisplayQuoteFields
        {
            get => _displayQuoteFields;
            private set
            {
                this.RaiseAndSetIfChanged(ref _displayQuoteFields, value);
            }
        }

        /// <summary>
        /// GRID_TYPE.none turns off both the loading of saved column widths and saving them when
        /// the width changes.
        /// </summary>
        private GRID_TYPE _gridType;

        private int _selectionIndex;
        /// <summary>
        /// 选中的下标
        /// </summary>
        public int SelectionIndex
        {
            get { return _selectionIndex; }
            protected set { this.RaiseAndSetIfChanged(ref _selectionIndex, value); }
        }

        /// <summary>
        /// Starts as Security.BadSecurity, which SetSelectionIndexAndSecurity treats as "select the
        /// first row".
        /// </summary>
        protected Security _selectionSecurity = Security.BadSecurity;
        /// <summary>
        /// 选中的股票
        /// </summary>
        public Security SelectionSecurity
        {
            get { return _selectionSecurity; }
            protected set
            {
                // Also passes through when the value equals the current one but is a bad security.
                // Assigning BadSecurity again therefore still re-selects the first row after a
                // page change.
                if (value != _selectionSecurity
                    || (value != null && SecurityUtilExtension.IsBadSecurity(value)))
                {
                    SetSelectionIndexAndSecurity(value);
                }
            }
        }

        /// <summary>
        /// 单表显示所需数据
        /// </summary>
        public readonly ObservableCollection<SecurityGridRow> virtualTable = new ObservableCollection<SecurityGridRow>();

        /// <summary>
        /// Exposes the same collection as the public field. DataReply replaces rows by index, so
        /// the table must already hold RequestStepLength rows, as DrawEmpty creates them.
        /// </summary>
        public ObservableCollection<SecurityGridRow> VirtualTable
        {
            get { return virtualTable; }
        }

        /// <summary>
        /// 虚表纵坐标我初始索引,用于重置rainbow条的索引
        /// </summary>
        private double _requestBeginValue;
        /// <summary>
        /// 虚表纵坐标初始所以，从0开始
        /// </summary>
        public double RequestBeginValue
        {
            get { return _requestBeginValue; }
            set { this.RaiseAndSetIfChanged(ref _requestBeginValue, value); }
        }

        private double _requestMaximum;
        /// <summary>
        /// 虚表纵坐标最大值
        /// </summary>
        public double RequestMaximum
        {
            get { return _requestMaximum; }
            set {
                // Negative maxima are clamped to 0. For example, a total of 30 with a step of 50
                // gives 30 - 50 = -20, which is stored as 0, so the grid cannot scroll.
                double temp = Math.Max(value, 0);
                this.RaiseAndSetIfChanged(ref _requestMaximum, temp);
            }
        }

        private double _requestStepLength;
        /// <summary>
        /// 虚表纵坐标步长
        /// </summary>
        public double RequestStepLength
        {
            get { return _requestStepLength; }
            set
            {
                // Negative steps are ignored and the previous value is kept. A step of 0 is
                // accepted, but it makes RequestSecurityData and GetSortedCollectionReplyData
                // return early.
                if (value < 0)
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _requestStepLength, value);
            }
        }

        private SortOrder _requestSortOrder;
        /// <summary>
        /// 请求，排序方式
        /// </summary>
        public SortOrder RequestSortOrder
        {
            get { return _requestSortOrder; }
            set { this.RaiseAndSetIfChanged(ref _requestSortOrder, value); }
        }

        private Field _requestSortField;
        /// <summary>
        /// 请求，排序字段
        /// </summary>
        public Field RequestSortField
        {
            get { return _requestSortField; }
            set { this.RaiseAndSetIfChanged(ref _requestSortField, value); }
        }

        private ExcludeOption _requestExcludeOption;
        /// <summary>
        /// 请求，剔除选项
        /// </summary>
        public ExcludeOption RequestExcludeOption
        {
            get { return _requestExcludeOption; }
            set { this.RaiseAndSetIfChanged(ref _requestExcludeOption, value); }
        }

        private List<string> _requestExcludeCodes;
        /// <summary>
        /// 请求，剔除代码
        /// </summary>
        public List<string> RequestExcludeCodes
        {
            get { return _requestExcludeCodes; }
            set { this.RaiseAndSetIfChanged(ref _requestExcludeCodes, value); }
        }

        private ExcludeBlockIds _requestExcludeBlockIds;
        /// <summary>
        /// 请求，剔除板块
        /// </summary>
        public ExcludeBlockIds RequestExcludeBlockIds
        {
            get { return _requestExcludeBlockIds; }
            set { this.RaiseAndSetIfChanged(ref _requestExcludeBlockIds, value); }
        }

        private Block _requestBlock;
        /// <summary>
        /// 请求，板块
        /// </summary>
        public Block RequestBlock
        {
            get { return _requestBlock; }
            set {
                //保证取断后最后下视图刷新不会出出现空白，GridView此时 Source="{Binding RequestBlock}"
                _fetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(value);
                // Only a real change scrolls back to the top and re-requests. BadSecurity as the
                // selection makes the first row selected, and the true flag draws blank rows when
                // the reply is empty.
                if (this.RaiseAndSetIfChanged(ref _requestBlock, value))
                {
                    RequestBeginValue = 0;
                    SetSelectionSecurityEventArgs args = new SetSelectionSecurityEventArgs();
                    args.Security = Security.BadSecurity;
                    RequestSecurityData(args, true);
                }
            }
        }

        private IEnumerable<DataField> _requestSecurityField;
        /// <summary>
        /// 请求，数据列
        /// </summary>
        public IEnumerable<DataField> RequestSecurityField
        {
            get { return _requestSecurityField; }
            set { this.RaiseAndSetIfChanged(ref _requestSecurityField, value); }
        }

        private Security _requestLinkSecurity;
        /// <summary>
        /// 请求，关联代码
        /// </summary>
        public Security RequestLinkSecurity
        {
            get
            {
                // Normalizes any bad value to Security.BadSecurity, so requests built from it
                // always carry the same sentinel.
                if (_requestLinkSecurity.IsBad()
                    || SecurityUtilExtension.IsBadSecurity(_requestLinkSecurity))
                {
                    return Security.BadSecurity;
                }
                return _requestLinkSecurity;
            }
            set
            {
                // A changed linked security resets the page exactly like a block change: scroll to
                // row 0, request, select the first row.
                if (this.RaiseAndSetIfChanged(ref _requestLinkSecurity, value))
                {
                    RequestBeginValue = 0;
                    SetSelectionSecurityEventArgs args = new SetSelectionSecurityEventArgs();
                    args.Security = Security.BadSecurity;
                    RequestSecurityData(args, true);
                }
            }
        }

        /// <summary>
        /// Written directly in RequestSecurityData without a change notification;
        /// AfterRequestSecurityNotify carries the new value instead.
        /// </summary>
        private double _replyTotalCount;
        /// <summary>
        /// 应答总个数
        /// </summary>
        public double ReplyTotalCount
        {
            get { return _replyTotalCount; }
        }

        private List<Security> _replySecurityList;
        /// <summary>
        /// 应答，所有的股
        /// </summary>
        public List<Security> ReplySecurityList
        {
            get { return _replySecurityList; }
            protected set { this.RaiseAndSetIfChanged(ref _replySecurityList, value); }
        }

        private List<WatchListData> _replyQuoteWatchListDataList;
        /// <summary>
        /// 行情请求 应答数据
        /// </summary>
        public List<WatchListData> ReplyQuoteWatchListDataList
        {
            get { return _replyQuoteWatchListDataList; }
            private set { this.RaiseAndSetIfChanged(ref _replyQuoteWatchListDataList, value); }
        }

        private bool _isFocesed = false;
        /// <summary>
        /// 鼠标进入标志
        /// </summary>
        public bool IsFocesed
        {
            get => _isFocesed;
            protected set
            {
                // On gaining focus with a main view model present, publishes the current selection
                // as the application's current security before storing the flag.
                if (MainController.Instance.MainViewModel != null & value)
                {
                    MainController.Instance.MainViewModel.CurrentSecrity = SelectionSecurity;
                }
                this.RaiseAndSetIfChanged(ref _isFocesed, value);
            }
        }

        /// <summary>
        /// When true, DataReply turns the first slot after the last data row into an add row bound
        /// to ExecuteAddSecurity.
        /// </summary>
        public bool CanAddSecurity { get; protected set; } = false;

        ISecurityTagService _securityTagService;
        #endregion

        #region Event


        /// <summary>
        /// Raised by SetSelectionIndexAndSecurity on every selection update, including ones that
        /// resolve to BadSecurity.
        /// </summary>
        public event Action<Security> SelectionSecurityChangedNotify;

        /// <summary>
        /// Receives the reply total truncated to int, raised before RequestMaximum is recomputed.
        /// </summary>
        public event Action<int> AfterRequestSecurityNotify;
        #endregion

        #region Command

        public ReactiveCommand<SetSelectionSecurityEventArgs, Unit> SelectionSecurityCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<Unit, Task> JumpToSelectionSecurityCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<string, Unit> MarketChangedCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<SetSelectionSecurityEventArgs, Task> RequestSecurityDataCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Task> GetWatchListPanelDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> StopRequestAgainTimerCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> ClearPushJobsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> DrawIndexCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> DrawEmptyCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> InsertSecurityCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> DeleteSecurityCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> FTenCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> KeyDownCommand { get; private set; }

        /// <summary>
        /// 股票列表键盘按下命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> KeyUpCommand { get; private set; }

        /// <summary>
        /// 股票列表列宽改变命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> SecurityGridColumnWidthChangedCommand { get; private set; }

        /// <summary>
        /// 股票列表打开股票标记界面
        /// </summary>
        public ReactiveCommand<Unit, Unit> OpenSecuirtyTagCommand { get; private set; }

        #endregion

        /// <summary>
        /// Every command wraps a method of this class. The tag-service handlers attached here are
        /// removed and re-added in StartRefreshDataHandle, so they end up attached once.
        /// </summary>
        public SecurityGridViewModel()
        {
            _securityTagService = SecurityTagService.Instance;

            RequestSecurityDataCommand = ReactiveCommand.Create<SetSelectionSecurityEventArgs, Task>(RequestSecurityData);
            MarketChangedCommand = ReactiveCommand.Create<string>(MarketChanged);
            SelectionSecurityCommand = ReactiveCommand.Create<SetSelectionSecurityEventArgs>(SetSelectionSecurity);
            JumpToSelectionSecurityCommand = ReactiveCommand.Create<Task>(JumpToSelectionSecurity);
            GetWatchListPanelDataCommand = ReactiveCommand.Create<Task>(GetWatchListPanelData);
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
        }

        /// <summary>
        /// Order matters. Sort settings and display columns must be in place before RequestBlock is
        /// assigned, because its setter starts the first request. ShieldDataField and LoadConfig
        /// modify the caller's list in place. The request only proceeds once _isShow is true,
        /// RequestStepLength is positive and RequestSecurityField is set.
        /// </summary>
        public void InitData(List<DataField> displayFields,
            Block block,
            Field sortField,
            GRID_TYPE gridTytpe = GRID_TYPE.none,
            SortOrder sortOrder = SortOrder.Desc)
        {
            RequestSortField = sortField;
            RequestSortOrder = sortOrder;
            _gridType = gridTytpe;
            ShieldDataField(displayFields);
            LoadConfig(displayFields);
             
            RequestBlock = block;
        }

        #region 命令触发方法
        public void SetSelectionSecurity(SetSelectionSecurityEventArgs args)
        {
            this.SelectionSecurity = args.Security;
        }

        /// <summary>
        /// The argument is treated as a substring of each page security's Market.ToString(). A full
        /// refresh runs only when at least one security on the page matches, and nothing happens
        /// for an empty argument or an empty page.
        /// </summary>
        public void MarketChanged(string args)
        {
            if (string.IsNullOrEmpty(args)
                || ReplySecurityList == null
                || !ReplySecurityList.Any())
                return;
            if ((!ReplySecurityList.FirstOrDefault(item => item.Market.ToString().IndexOf(args) >= 0).IsBad()))
            {
                RequestSecurityData(true);
            }
        }

        /// <summary>
        /// Adds to the plain request a final step that draws RequestStepLength blank rows when the
        /// reply list came back empty.
        /// </summary>
        public async Task RequestSecurityData(SetSelectionSecurityEventArgs args, bool isShowEmptyTable)
        {
            await RequestSecurityData(args);
            if (isShowEmptyTable && ReplySecurityList != null && ReplySecurityList.Count == 0)
                DrawEmpty();
        }

        /// <summary>
        /// Three paths. If args is bad, refetch and re-sync the selection inside the request. If
        /// args holds BadSecurity, reset the index to 0, fetch, then let the setter select the
        /// first row. Otherwise fetch and then select the given security, which gets index -1 when
        /// it is not on the new page.
        /// </summary>
        public async Task RequestSecurityData(SetSelectionSecurityEventArgs args = null)
        {
            if (!args.IsBad())
            {
                if (args.Security == Security.BadSecurity)
                {
                    SelectionIndex = 0;
                    await RequestSecurityData(false);
                    this.SelectionSecurity = args.Security;
                }
                else
                {
                    await RequestSecurityData(false);
                    this.SelectionSecurity = args.Security;
                }
            }
            else
            {
                await RequestSecurityData(true);
            }
        }
        /// <summary>
        /// The main page request. It checks the request parameters, replaces the cancellation
        /// source, and runs the fetch on the thread pool. It then stores the total and derives the
        /// scroll maximum: a total of 120 with a step of 20 gives RequestMaximum 100. Cancellation
        /// is logged as info and any other exception as an error, so callers never see a failure.
        /// </summary>
        public async Task RequestSecurityData(bool isRefershSelection)
        {
            if (!_isShow
            || RequestBeginValue < 0
            || RequestStepLength <= 0
            || RequestSortField == null
            || RequestSecurityField == null
            || !RequestSecurityField.Any())
            {
                return;
            }

            SortedCollectionReplyData replyData = null;
            // The previous source is cancelled before it is disposed. A still-running older
            // request then throws on its next token check, and its catch blocks only log.
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = new CancellationTokenSource();

            try
            {
                replyData =
                await Task.Run(async () =>
                {
                    return await RequestSecurityData(cancellationTokenSource.Token);
                },
                cancellationTokenSource.Token);

                if (replyData != null)
                {
                    _replyTotalCount = replyData.total;
                    AfterRequestSecurityNotify?.Invoke((int)_replyTotalCount);
                    RequestMaximum = replyData.total - RequestStepLength;
                    // With the flag set, the current selection is looked up again in the refreshed
                    // table, so its row index follows the security after re-sorting.
                    if (isRefershSelection)
                    {
                        SetSelectionIndexAndSecurity(SelectionSecurity);
                    }
                    AfterDataReplyNotify?.Invoke();
                }
                else
                {
                    // A null reply empties the current page list in place, which makes
                    // CanOperateOnSelectionSecurity and the fetch methods treat the page as empty.
                    ReplySecurityList?.Clear();
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Logger.Info("Request Securities Task was canceled", true);
            }
            catch (Exception ex)
            {
                Logger.Error($"Message:{ex.Message}, StackTrace:{ex.StackTrace}", true);
            }
        }

        /// <summary>
        /// Fetches the sorted list for the current window. A bad result arms the retry timer and
        /// returns null. When the window runs past the end of the list and is not at the top, the
        /// window slides back and the method calls itself once more. For example, begin 90, step
        /// 20, total 100: 110 &gt; 100, so begin becomes 80 and the refetch passes. Begin 5, step
        /// 20, total 10 becomes begin 0, which stops the recursion.
        /// </summary>
        public virtual async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            if (!_isShow
            || RequestBlock.IsBad()
            || RequestBlock.IsBad
            || RequestBeginValue < 0
            || RequestStepLength <= 0
            || RequestSortField == null){
                return null;
            }

            // Convert.ToInt32 rounds a fractional double to the nearest integer (ties to even)
            // rather than truncating.
            int beginIndex = Convert.ToInt32(RequestBeginValue);
            int count = Convert.ToInt32(RequestStepLength);
            SortArgs sortArgs = new SortArgs(beginIndex, count, RequestSortOrder, RequestSortField, RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);
            FetchSecurityListBySecurityOrBlock fetchSecurityListByBlock = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);
            SortedCollectionReplyData dataResult = await _fetchSecurityList?.FetchSecurityList(fetchSecurityListByBlock);
            if (dataResult.IsBad())
            {
                RequestAgain();
                return null;
            }
            if ((int)(RequestBeginValue + RequestStepLength) > dataResult.total && RequestBeginValue > 0)
            {
                double temValue = dataResult.total - RequestStepLength;
                RequestBeginValue = temValue > 0 ? temValue : 0;
                return await GetSortedCollectionReplyData();
            }
            // Stored only for a usable reply. This list is the row order that DataReply, the
            // column fetches and the push subscription all follow.
            this.ReplySecurityList = dataResult.securities;
            return dataResult;
        }

        public async Task GetWatchListPanelData()
        { 
            await GetWatchListPanelData(null);
        }

        /// <summary>
        /// Fetches column data in a fixed order: quote fields, then IwencaiField columns, then the
        /// two rise-limit columns if they are displayed. The token is checked after each await, so
        /// a superseded request stops between stages. Cancellation and a disposed token source are
        /// logged as info; any other exception is logged as an error.
        /// </summary>
        public virtual async Task GetWatchListPanelData(CancellationToken? token)
        {
            try
            {
                // Without an explicit token, this uses the token of the request source current at
                // this moment.
                token = token ?? cancellationTokenSource?.Token;
                var quoteFields = this.RequestSecurityField.Where(item => item.Field is QuoteField).Select(item => item.Field as QuoteField);
                await GetQuoteFieldWatchListPanelData(quoteFields);
                token?.ThrowIfCancellationRequested();
                var iwencaiFields = this.RequestSecurityField.Where(item => item.Field is IwencaiField).Select(item => item.Field as IwencaiField);
                await GetIwencaiFieldsData(iwencaiFields);
                token?.ThrowIfCancellationRequested();
                if (this.RequestSecurityField.Any(item => item.Field.Equals(QuoteFields.RiseLimitState)))
                {
                    await GetQuoteColumnData(QuoteFields.RiseLimitState, FieldValueFormat.F8);
                    token?.ThrowIfCancellationRequested();
                }
                if (this.RequestSecurityField.Any(item => item.Field.Equals(QuoteFields.RiseLimitType)))
                {
                    await GetQuoteColumnData(QuoteFields.RiseLimitType, FieldValueFormat.F9);
                    token?.ThrowIfCancellationRequested();
                }
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Securities Request is Canceled", true);
            }
            catch (ObjectDisposedException)
            {
                Logger.Info("Securities Request is Canceled", true);
            }
            catch (Exception se)
            {
                Logger.Error(se.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// The lock is the same one RequestAgain holds when it calls this. Monitor locks are
        /// reentrant, so that nested call does not block. Setting the field to null lets the next
        /// RequestAgain create a fresh timer.
        /// </summary>
        public void StopRequestAgainTimer()
        {
            lock (_requestAgainLock)
            {
                _requestAgainTimer?.Stop();
                _requestAgainTimer = null;
            }
        }

        /// <summary>
        /// Empties the subscription bag after stopping the jobs, so PushJob_Pushed is no longer fed
        /// by earlier pages.
        /// </summary>
        public void ClearPushJobs()
        {
            _pushJobs.Stop();
            _pushJobs.Clear();
        }

        /// <summary>
        /// Renumbers the row-number column. For step 20 and begin 40, rows get 41 to 60 in cell 0,
        /// keeping that cell's brush and field info. Every other cell that has a value is replaced
        /// with a fresh empty cell. The method indexes virtualTable up to RequestStepLength, so the
        /// table must hold that many rows; any exception is only logged.
        /// </summary>
        public void DrawIndex()
        {
            if (DisplayQuoteFields != null && DisplayQuoteFields.Any())
            {
                try
                {
                    int rowIndex = (int)RequestBeginValue + 1;
                    for (int queryIndex = 0; queryIndex < RequestStepLength; queryIndex++)
                    {
                        foreach (DataField column in DisplayQuoteFields)
                        {
                            SecurityGridCell cell = new SecurityGridCell();
                            if (column.Field.Equals(QuoteFields.zero))
                            {
                                cell.FieldValue = rowIndex++;
                                cell.Foreground = virtualTable[queryIndex].SecurityDataGridColumns[0].Foreground;
                                cell.FieldInfo = virtualTable[queryIndex].SecurityDataGridColumns[0].FieldInfo;
                                virtualTable[queryIndex].SecurityDataGridColumns[0] = cell;
                            }
                            else
                            {
                                int columnIndex = DisplayQuoteFields.IndexOf(column);
                                if (virtualTable[queryIndex].SecurityDataGridColumns[columnIndex].FieldValue != null)
                                {
                                    virtualTable[queryIndex].SecurityDataGridColumns[columnIndex] = cell;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("SecurityGridViewModel DrawIndex 异常 " + e.Message, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the table as RequestStepLength blank rows, each with one cell per display
        /// column. Nothing changes when no display columns are configured.
        /// </summary>
        public void DrawEmpty()
        {
            if (DisplayQuoteFields != null && DisplayQuoteFields.Any())
            {
                virtualTable.Clear();
                for (int index = 0; index < RequestStepLength; index++)
                {
                    SecurityGridRow row = new SecurityGridRow(DisplayQuoteFields.Count);
                    virtualTable.Add(row);
                }
            }
        }

        /// <summary>
        /// Opens the full security list at the selection. The request starts at 0 with count 0, but
        /// when sorting by an IwencaiField or by industry, the count becomes the current reply
        /// total. The watch list is loaded before navigating, and failures are logged as warnings.
        /// </summary>
        public virtual async Task JumpToSelectionSecurity()
        {
            try
            {
                if (!CanOperateOnSelectionSecurity())
                {
                    return;
                }
                SortArgs sortArgs = new SortArgs(0, 0, RequestSortOrder, RequestSortField, RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);
                if (sortArgs.sort_by is IwencaiField || sortArgs.sort_by.Equals(QuoteFields.industry))
                {
                    sortArgs.count = Convert.ToInt32(this.ReplyTotalCount);
                }
                FetchSecurityListBySecurityOrBlock fetchSecurityListByBlock = new FetchSecurityListBySecurityOrBlock(RequestBlock, RequestLinkSecurity, sortArgs);
                await MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(fetchSecurityListByBlock, SelectionSecurity);
                MainController.Instance.NavigateTo(ViewPage.SECURITYLIST);
            }
            catch (Exception e)
            {
                Logger.Warning($"{e.Message}{e.StackTrace}", true);
            }
        }

        /// <summary>
        /// Adds the selection to the self-stock list only when it is on the current page and not
        /// already in that list.
        /// </summary>
        public void InsertSecurityToFavourite()
        {
            if (CanOperateOnSelectionSecurity())
            {
                if (!MainController.Instance.SelfStock.CurrentSecuities.Contains(SelectionSecurity))
                {
                    MainController.Instance.AddStock(SelectionSecurity);
                }
            }
        }

        /// <summary>
        /// Mirror of the insert: removes the selection from the self-stock list only when it is on
        /// the current page and present in that list.
        /// </summary>
        public virtual void DeleteSecurityToFavourite()
        {
            if (CanOperateOnSelectionSecurity())
            {
                if (MainController.Instance.SelfStock.CurrentSecuities.Contains(SelectionSecurity))
                {
                    MainController.Instance.SelfStock.Remove(SelectionSecurity);
                }
            }
        }

        /// <summary>
        /// F10跳转,暂时写跳转到指定行情界面，并选中F10标签
        /// 此部分在 策略 对股票列表上做右键F10时可以设置可减少耦合
        /// </summary>
        public async void FTen()
        {
            // Exceptions from the jump are caught inside JumpToSelectionSecurity, so the F10 tab
            // flag is set even when the jump failed.
            if (CanOperateOnSelectionSecurity())
            {
                await JumpToSelectionSecurity();
                MainController.Instance.MainViewModel.QuoteViewModel.IsF10TagChecked = true;
            }
        }

        /// <summary>
        /// Acts only when the last visible row is selected. Below the maximum, the window scrolls
        /// down one row and the new last row is selected. At the maximum, with cyclic paging on,
        /// the window returns to the top and the first row is selected. For example, with step 20
        /// and maximum 100, pressing down at begin 100 cycles to begin 0.
        /// </summary>
        public async void KeyDown()
        {
            try
            {
                if (this.SelectionIndex >= RequestStepLength - 1)
                {
                    if (this.RequestBeginValue < this.RequestMaximum)
                    {
                        RequestBeginValue++;
                        SelectionIndex = (int)(RequestStepLength - 1);
                        await RequestSecurityData(false);
                        if (virtualTable.Count > 0)
                        {
                            SelectionSecurity = virtualTable[virtualTable.Count - 1].Security;
                        }
                    }
                    else
                    {
                        if (SystemConfig.Instance.IsCyclePageTurning)
                        {
                            SelectionIndex = 0;
                            if (RequestMaximum > 0)
                            {
                                RequestBeginValue = 0;
                                await RequestSecurityData(false);
                            }
                            if (virtualTable.Count > 0)
                            {
                                SelectionSecurity = virtualTable[0].Security;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"{e.Message}{e.StackTrace}", true);
            }                                                                                                                           
        }

        /// <summary>
        /// Mirror of KeyDown for the first visible row. Above the top, the window scrolls up one
        /// row and the first row is selected. At begin 0 with cyclic paging, the window jumps to
        /// RequestMaximum and selects the last security of the reply list.
        /// </summary>
        public async void KeyUp()
        {
            try
            {
                if (this.SelectionIndex <= 0)
                {
                    if (this.RequestBeginValue > 0)
                    {
                        RequestBeginValue--;
                        SelectionIndex = 0;
                        await RequestSecurityData(false);
                        if (virtualTable.Count > 0)
                        {
                            SelectionSecurity = virtualTable[0].Security;
                        }
                    }
                    else
                    {
                        if (SystemConfig.Instance.IsCyclePageTurning)
                        {
                            SelectionIndex = 0;
                            if (RequestMaximum > 0)
                            {
                                RequestBeginValue = RequestMaximum;
                                await RequestSecurityData(false);
                            }
                            if (ReplySecurityList != null && ReplySecurityList.Count > 0)
                            {
                                SelectionSecurity = ReplySecurityList[ReplySecurityList.Count - 1];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"{e.Message}{e.StackTrace}", true);
            }
        }

        /// <summary>
        /// 开始刷新
        /// </summary>
        private void StartRefreshDataHandle()
        {
            // Flag first, so the request at the end passes its check. Removing each tag handler
            // before adding it keeps one subscription even if refresh is started twice. The final
            // request is started but not awaited.
            _isShow = true;
            _securityTagService.MarkChangedEvent -= SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent -= SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent -= SecurityTagService_TagChangedEvent;
            _securityTagService.MarkChangedEvent += SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent += SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent += SecurityTagService_TagChangedEvent;
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            RequestSecurityData(true);
        }

        private void StopRefreshDataHandle()
        {
            // Clearing the flag first makes a retry timer that fires late find _isShow false; the
            // push jobs and timer are then torn down and the handlers detached.
            _isShow = false;
            ClearPushJobs();
            StopRequestAgainTimer();
            MainController.Instance.SelfStock.SelfStockChanged -= SelfStock_SelfStockChanged;
            _securityTagService.MarkChangedEvent -= SecurityTagService_MarkChangedEvent;
            _securityTagService.MarkColorChangedEvent -= SecurityTagService_MarkColorChangedEvent;
            _securityTagService.TagChangedEvent -= SecurityTagService_TagChangedEvent;
        }

        /// <summary>
        /// 股票列表打开股票标记界面
        /// </summary>
        private void OpenSecurityTagHandle()
        {
            MainController.Instance.OpenSecurityTagWindow();
        }

        /// <summary>
        /// 列宽改变命令
        /// </summary>
        public void SecurityGridColumnWidthChanged()
        {
            // Writes the current column widths and names for this grid type; grids with
            // GRID_TYPE.none keep no saved layout.
            if (_gridType == GRID_TYPE.none)
                return;
            SecurityGridHeaderService.Instance.Save(_gridType, DisplayQuoteFieldsToConfig());
        }

        #endregion 命令触发方法

        /// <summary>
        /// 是否开启刷新位置，支持界面选项卡关闭主线程的取数
        /// </summary>
        /// <param name="isShow"></param>
        public void ChangeShowStatus(bool isShow)
        {
            // Only flips the fetch gate. Unlike the start and stop commands, it neither changes
            // subscriptions nor issues a request.
            this._isShow = isShow;
        }

        #region 事件通知方法

        /// <summary>
        /// 行情请求应答数据
        /// </summary>
        /// <param name="requestQuoteFields"></param>
        /// <returns></returns>
        private async Task GetQuoteFieldWatchListPanelData(IEnumerable<QuoteField> requestQuoteFields)
        {
            // Drops the old subscriptions, fetches panel data for the page, and treats an empty
            // reply as a failure that arms the retry. A reply whose first security differs from
            // ReplySecurityList[0] is also a failure, since it belongs to another page. On success
            // it stores the reply, subscribes to pushes for the same securities and fields, and
            // renders on the UI thread.
            if (ReplySecurityList == null
                || !ReplySecurityList.Any()
                || requestQuoteFields == null
                || !requestQuoteFields.Any())
            {
                return;
            }
            try
            {
                ClearPushJobs();
                var result = await FetchHelper.FetchWatchListPanelData(ReplySecurityList, requestQuoteFields);
                if (result.IsNull()
                    || result.Count == 0
                    || !result[0].Security.Equals(ReplySecurityList[0])
                    )
                {
                    RequestAgain();
                    return;
                }
                ReplyQuoteWatchListDataList = result;
                SubscribeData(ReplySecurityList, requestQuoteFields);
                // Awaited at Render priority, so the rows are filled before GetWatchListPanelData
                // moves on to the column fetches that merge into them.
                await Dispatcher.UIThread.InvokeAsync(() => DataReply(result), DispatcherPriority.Render);                
            }
            catch (Exception ne)
            {
                Logger.Error(ne.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 问财数据 列数据 请求
        /// </summary>
        /// <param name="iwencaiFields"></param>
        private async Task GetIwencaiFieldsData(IEnumerable<IwencaiField> iwencaiFields)
        {
            // Requests the IwencaiField values for the page through one of two DataCenter calls
            // chosen by IsWencaiTest; the second passes each index as a string. The reply is
            // reshaped into one WatchListData per security and merged by security through
            // DataReplyColumn.
            if (ReplySecurityList == null
                || !ReplySecurityList.Any()
                || iwencaiFields == null
                || !iwencaiFields.Any())
            {
                return;
            }
            try
            {
                WencaiRealtimeReplyData replyData;
                if (DataCenter.Current.IsWencaiTest)
                {
                    replyData = new WencaiRealtimeReplyData(
                    await DataCenter.Current.RequestWencaiRealtimeV3(
                            ReplySecurityList,
                            iwencaiFields.Select(item => item.ui_text),
                            iwencaiFields.Select(item => item.index),
                            iwencaiFields.Select(item => item.timestamp),
                            "",
                            null
                            )
                            );
                }
                else
                {
                    replyData = new WencaiRealtimeReplyData(
                    await DataCenter.Current.RequestWencaiRealtime(
                        ReplySecurityList,
                        iwencaiFields.Select(item => item.ui_text),
                        iwencaiFields.Select(item => item.index.ToString()),
                        iwencaiFields.Select(item => item.timestamp),
                        "",
                        null
                    ), null);
                }
                //结果中不含有的数据，补bad 用于成序
                foreach (var item in ReplySecurityList)
                {
                    if (!replyData.data.ContainsKey(item))
                    {
                        Dictionary<Field, FieldValue> temp = new Dictionary<Field, FieldValue>();
                        foreach (var i in iwencaiFields)
                        {
                            temp[i] = FieldValue.bad_value;
                        }
                        replyData.data[item] = temp;
                    }
                }
                var result = new List<WatchListData>();
                foreach (var queryResult in replyData.data)
                {
                    WatchListData column_rowData = new WatchListData();
                    column_rowData.Security = queryResult.Key;
                    column_rowData.WatchDataList = new ObservableCollection<SecurityWatchData>();
                    foreach (var column in queryResult.Value)
                    {
                        SecurityWatchData column_ = new SecurityWatchData();
                        column_.FieldInfo = column.Key;
                        column_.FieldValue = column.Value.ToString();
                        column_rowData.WatchDataList.Add(column_);
                    }
                    result.Add(column_rowData);
                }
                await Dispatcher.UIThread.InvokeAsync(() => DataReplyColumn(result), DispatcherPriority.Render);
            }
            catch (Exception ne)
            {
                Logger.Error(ne.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 行情 列数据 请求
        /// </summary>
        /// <param name="quoteField"></param>
        /// <param name="fieldValueFormat"></param>
        private async Task GetQuoteColumnData(QuoteField quoteField, FieldValueFormat fieldValueFormat)
        {
            // Fetches one realtime column for every page security. Securities missing from the
            // reply get 0, and each value is parsed as an int and formatted with the given format.
            // A value that does not parse leaves that row without a cell, so its current display
            // is kept.
            if (ReplySecurityList == null
                || !ReplySecurityList.Any())
            {
                return;
            }
            List<QuoteField> QuoteFields = new List<QuoteField> { quoteField, };
            try
            {
                var data_versions = await DataCenter.Current.RequestStatscalcRealtimeV3
                    (
                    ReplySecurityList,
                    QuoteFields,
                    "",
                    null
                    );
                //结果中不含有的数据，补bad 用于成序
                var result = new List<WatchListData>();
                var replyData = new RealtimeReplyDataV3(data_versions);
                foreach (var item in ReplySecurityList)
                {
                    if (!replyData.data.ContainsKey(item))
                    {
                        var temp = new Dictionary<Field, object>();
                        replyData.data[item] = temp;
                        temp[quoteField] = 0;
                    }
                }
                foreach (var queryResult in replyData.data)
                {
                    WatchListData column_rowData = new WatchListData();
                    column_rowData.WatchDataList = new ObservableCollection<SecurityWatchData>();
                    column_rowData.Security = queryResult.Key;
                    if (Int32.TryParse(queryResult.Value[(Field)quoteField].ToString(), out int value))
                    {
                        SecurityWatchData column = new SecurityWatchData();
                        column.FieldInfo = quoteField;
                        column.FieldValue = _textConvert.Convert(value, null, fieldValueFormat, null).ToString();
                        column_rowData.WatchDataList.Add(column);
                    }
                    result.Add(column_rowData);
                }
                await Dispatcher.UIThread.InvokeAsync(() => DataReplyColumn(result), DispatcherPriority.Render);
            }
            catch (Exception ne)
            {
                Logger.Error(ne.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 自选股发生更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void SelfStock_SelfStockChanged(object sender, Privotec.SelfStock.Common.Domain.Args.SelfStockChangedEventArgs args)
        {
            // Reacts only once quote data exists. The handler copies each row's code and name
            // cells and merges them back, because DataReplyColumn recomputes IsSelfStock for every
            // row it touches. Exceptions while copying are logged, and whatever rows were
            // collected are still sent.
            if (ReplyQuoteWatchListDataList == null)
            {
                return;
            }
            Logger.Info("SelfStock自选股同步通知", true);
            List<WatchListData> codeName = new List<WatchListData>();
            try
            {
                foreach (var row in ReplyQuoteWatchListDataList)
                {
                    if (!row.IsBad() && !row.WatchDataList.IsBad())
                    {
                        WatchListData rowCopy = new WatchListData();
                        rowCopy.Security = row.Security;
                        rowCopy.WatchDataList = new ObservableCollection<SecurityWatchData>();
                        foreach (var column in row.WatchDataList)
                        {
                            if (!column.IsBad() && !column.FieldInfo.IsBad())
                            {
                                if (column.FieldInfo.Equals(QuoteFields.full_code)
                                    || column.FieldInfo.Equals(QuoteFields.security_name))
                                {
                                    rowCopy.WatchDataList.Add(column);
                                }
                            }
                        }
                        codeName.Add(rowCopy);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("SecurityGridViewModel SelfStock_SelfStockChanged 异常" + e.Message, true);
            }
            Dispatcher.UIThread.InvokeAsync(() => DataReplyColumn(codeName), DispatcherPriority.Render);
        }

        private void SecurityTagService_MarkColorChangedEvent(Security security, string color)
        {
            // Tag-service events may arrive off the UI thread, so the name cell refresh is
            // marshalled to the dispatcher.
            Dispatcher.UIThread.InvokeAsync(() => RefreshSecurityTag(security), DispatcherPriority.Normal);
        }

        private void SecurityTagService_MarkChangedEvent(Security security, string mark)
        {
            Dispatcher.UIThread.InvokeAsync(() => RefreshSecurityTag(security), DispatcherPriority.Normal);
        }

        private void SecurityTagService_TagChangedEvent(Security security)
        {
            Dispatcher.UIThread.InvokeAsync(() => RefreshSecurityTag(security), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Writes the backing field directly so the SelectionSecurity setter does not call back
        /// into this method. BadSecurity selects index 0 and the first row's security, or stays bad
        /// on an empty table. Any other security takes its row index, -1 when not in the table.
        /// Only that second path publishes the selection to the main view model, and only while
        /// focused.
        /// </summary>
        private void SetSelectionIndexAndSecurity(Security security)
        {
            if (security == Security.BadSecurity)
            {
                this.SelectionIndex = 0;
                if (virtualTable.Count > 0)
                {
                    _selectionSecurity = virtualTable.FirstOrDefault().Security;
                }
                else
                {
                    _selectionSecurity = Security.BadSecurity;
                }
            }
            else
            {
                SecurityGridRow item = virtualTable.FirstOrDefault(item => item.Security.Equals(security));
                SelectionIndex = virtualTable.IndexOf(item);
                _selectionSecurity = security;
                if (MainController.Instance.MainViewModel != null && IsFocesed)
                {
                    MainController.Instance.MainViewModel.CurrentSecrity = security;
                }
            }
            SelectionSecurityChangedNotify?.Invoke(_selectionSecurity);
        }

        #endregion

        #region Helper

        /// <summary>
        ///  请求失败数据，重试
        /// </summary>
        protected void RequestAgain(bool isStartNew = true)
        {
            // A hidden grid never retries; the pending timer is stopped instead.
            if (!_isShow)
            {
                StopRequestAgainTimer();
                return;
            }
                
            lock (_requestAgainLock)
            {
                // A fresh start (failure paths) discards any pending timer. A push (false) keeps
                // it, and the else branch below restarts its countdown. Each push therefore
                // postpones the retry, and 8000 ms without a push triggers a full re-request.
                if (isStartNew)
                {
                    StopRequestAgainTimer();
                }
                if (_requestAgainTimer == null)
                {
                    _requestAgainTimer = new System.Timers.Timer();
                    // The timer is stopped at the first elapse, so the retry fires once. The
                    // handler runs on a thread-pool thread, hence the dispatch to the UI thread
                    // for the request.
                    _requestAgainTimer.Elapsed += new System.Timers.ElapsedEventHandler((object sender, ElapsedEventArgs e) =>
                    {
                        StopRequestAgainTimer();
                        Dispatcher.UIThread.InvokeAsync(() => RequestSecurityData(null), DispatcherPriority.Normal);
                    });
                    // System.Timers.Timer.Interval is in milliseconds, so this is eight seconds.
                    _requestAgainTimer.Interval = 8000;
                    _requestAgainTimer?.Start();
                }
                else
                {
                    _requestAgainTimer.Stop();
                    _requestAgainTimer.Start();
                }
            }
        }

        /// <summary>
        /// 请求行情面板信息应答
        /// </summary>
        /// <param name="rows"></param>
        protected void DataReply(List<WatchListData> rows)
        {
            // Rebuilds each slot of the window from the panel reply, matching rows by
            // ReplySecurityList[i] rather than by reply position. A slot with no match becomes a
            // blank row, or an add row when its index equals the reply count and CanAddSecurity is
            // true. Cells go to the index of their field in DisplayQuoteFields; fields not
            // displayed are skipped.
            if (DisplayQuoteFields == null || !DisplayQuoteFields.Any())
            {
                return;
            }
            if (rows == null || rows.Count == 0)
            {
                DrawEmpty();
                return;
            }
            // The row-number column counts from begin + 1, so begin 40 gives 41 for the first data
            // row.
            int rainbowIndex = (int)RequestBeginValue + 1;
            for (int i = 0; i < RequestStepLength; i++)
            {
                WatchListData queryResult = null;
                if (ReplySecurityList.Count > i)
                {
                    queryResult = rows.FirstOrDefault(item => item.Security.Equals(ReplySecurityList[i]));
                }
                if (queryResult == null)
                {
                    // For example, 7 reply rows with step 20 put the add row in slot 7 and blank
                    // rows in slots 8 to 19.
                    if (i == rows.Count && CanAddSecurity)
                    {
                        virtualTable[i] = new SecurityGridRow(DisplayQuoteFields.Count, ExecuteAddSecurity);
                        virtualTable[i].SecurityDataGridColumns.First().Foreground = (Brush)Theme.Brushes[BrushKeys.C2];
                    }
                    else
                    {
                        virtualTable[i] = new SecurityGridRow(DisplayQuoteFields.Count);
                    }
                    continue;
                }
                //行情面板信息绑定
                virtualTable[i].Security = queryResult.Security;
                virtualTable[i].IsSelfStock = MainController.Instance.SelfStock.CurrentSecuities.Contains(queryResult.Security);
                for (int j = 0; j < queryResult.WatchDataList.Count; j++)
                {
                    SecurityWatchData column_ = queryResult.WatchDataList[j];
                    if (!column_.FieldInfo.IsBad())
                    {
                        DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(column_.FieldInfo));
                        int displyIndex = DisplayQuoteFields.IndexOf(field);
                        if (displyIndex != -1)
                        {
                            if (column_.FieldInfo.Equals(QuoteFields.zero))
                            {
                                column_.FieldValue = rainbowIndex++;
                            }
                            SecurityGridCell cell = CreateSecurityGridCell(column_, false);
                            cell = CreateSecurityNameGridCell(cell, column_.Security);
                            virtualTable[i].SecurityDataGridColumns[displyIndex] = cell;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 请求行情面板数据应答以及请求问财数据应答
        /// </summary>
        /// <param name="rows"></param>
        protected void DataReplyColumn(List<WatchListData> rows)
        {
            // Merges partial column updates into rows found by security, so the incoming order
            // does not matter. A cell is replaced when the new value is not bad, or when both the
            // old and the new value are bad outside the row-number column. A bad push therefore
            // never hides a good value. Exceptions are logged and the remaining rows are skipped.
            try
            {
                if (rows.IsNull())
                {
                    return;
                }
                foreach (var row in rows)
                {
                    SecurityGridRow gridRow = virtualTable.FirstOrDefault(item => item.Security.Equals(row.Security));
                    if (!gridRow.IsNull())
                    {
                        gridRow.IsSelfStock = MainController.Instance.SelfStock.CurrentSecuities.Contains(row.Security);
                        foreach (var column in row.WatchDataList)
                        {
                            DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(column.FieldInfo));
                            int columnIndex = DisplayQuoteFields.IndexOf(field);
                            if (columnIndex < 0 || columnIndex > gridRow.SecurityDataGridColumns.Count)
                            {
                                continue;
                            }
                            SecurityGridCell currentValue = gridRow.SecurityDataGridColumns[columnIndex];
                            if (currentValue.IsNull())
                            {
                                continue;
                            }
                            int cellIndex = gridRow.SecurityDataGridColumns.IndexOf(currentValue);
                            if (!column.FieldValue.IsBad()
                                || (gridRow.SecurityDataGridColumns[cellIndex].FieldValue.IsBad()
                                && !column.FieldInfo.Equals(QuoteFields.zero)))
                            {
                                SecurityGridCell cell = CreateSecurityGridCell(column, true);
                                cell = CreateSecurityNameGridCell(cell, column.Security);
                                gridRow.SecurityDataGridColumns[cellIndex] = cell;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("SecurityGridViewModel DataReplyColumn 异常" + e.Message, true);
            }
        }

        private void RefreshSecurityTag(Security security)
        {
            // Rebuilds only the name cell of the tagged security's row, when that row and a name
            // column exist, so the latest mark and color are shown.
            SecurityGridRow row = virtualTable.FirstOrDefault(item => item.Security.Equals(security));
            if (row is null)
            {
                return;
            }
            DataField field = DisplayQuoteFields.FirstOrDefault(item => item.Field.Equals(QuoteFields.security_name));
            int columnIndex = DisplayQuoteFields.IndexOf(field);
            if (columnIndex < 0 || columnIndex > row.SecurityDataGridColumns.Count)
            {
                return;
            }
            SecurityGridCell currentValue = row.SecurityDataGridColumns[columnIndex];
            if (currentValue.IsNull())
            {
                return;
            }
            int cellIndex = row.SecurityDataGridColumns.IndexOf(currentValue);
            row.SecurityDataGridColumns[cellIndex] = CreateSecurityNameGridCell(currentValue, security);
        }

        /// <summary>
        /// Builds a display cell by field kind. The row-number column shows the raw value with a
        /// fixed brush. Code and name use the text converter with the security's color.
        /// IwencaiField and rise-limit columns show the value or "--" in the neutral color. All
        /// other quote fields go through the text and color converters. isPushed is true for cells
        /// merged by DataReplyColumn and false for DataReply.
        /// </summary>
        private SecurityGridCell CreateSecurityGridCell(SecurityWatchData column, bool isPushed)
        {
            SecurityGridCell cell = new SecurityGridCell();
            if (column.IsBad() || column.FieldInfo.IsBad())
            {
                return cell;
            }
            var defaultValue = "--";
            if (column.FieldInfo.Equals(QuoteFields.zero))
            {
                cell.FieldValue = column.FieldValue ?? string.Empty;
                cell.Foreground = (Brush)Theme.Brushes[BrushKeys.C2];
                cell.FieldInfo = column.FieldInfo;
            }
            else if (column.FieldInfo.Equals(QuoteFields.full_code)
                || column.FieldInfo.Equals(QuoteFields.security_name))
            {
                cell.FieldValue = _textConvert.Convert(column, typeof(string), null, null).ToString();
                cell.FieldInfo = column.FieldInfo;
                cell.Foreground = column.Security.SecurityForeground();
            }
            else if (column.FieldInfo is IwencaiField
                || column.FieldInfo.Equals(QuoteFields.RiseLimitState)
                || column.FieldInfo.Equals(QuoteFields.RiseLimitType))
            {
                cell.FieldValue = column.FieldValue ?? defaultValue;
                cell.Foreground = (Brush)Theme.Brushes[QuoteFieldConvers.GetBrushKey(FieldValueColor.none_color)];
            }
            else//行情返回数据
            {
                cell.FieldValue = _textConvert.Convert(column, typeof(string), null, null).ToString();
                cell.Foreground = _colorConvert.Convert(column, typeof(Brush), null, null) as Brush;
                cell.FieldInfo = column.FieldInfo;
            }
            cell.FieldInfo = column.FieldInfo;
            cell.IsPushed = isPushed;
            return cell;
        }

        private SecurityGridCell CreateSecurityNameGridCell(SecurityGridCell securityGridCell, Security security)
        {
            // Non-name cells are returned unchanged. A name cell is always copied into a new
            // instance, so replacing it in the row raises a collection change even when the tag is
            // unchanged.
            if (securityGridCell.FieldInfo.Equals(QuoteFields.security_name))
            {
                SecurityGridCell cell = new SecurityGridCell();
                cell.FieldValue = securityGridCell.FieldValue;
                cell.FieldInfo = securityGridCell.FieldInfo;
                cell.Foreground = securityGridCell.Foreground;
                cell.IsPushed = securityGridCell.IsPushed;
                TagMode tagMode = _securityTagService.GetLastestTag(security);
                string color = _securityTagService.GetColor(security);
                string mark = _securityTagService.GetMark(security);
                // A tag or a non-empty mark promotes the cell to SecurityNameGridCell carrying the
                // mark and its color; otherwise the plain copy is used.
                if (!(tagMode is null) || !string.IsNullOrEmpty(mark))
                {
                    cell = new SecurityNameGridCell()
                    {
                        Security = security,
                        Mark = mark,
                        MarkColor = color
                    };
                    cell.FieldValue = securityGridCell.FieldValue;
                    cell.FieldInfo = securityGridCell.FieldInfo;
                    cell.Foreground = securityGridCell.Foreground;
                    cell.IsPushed = securityGridCell.IsPushed;
                }
                return cell;
            }
            return securityGridCell;
        }

        /// <summary>
        /// 请求行情列数据应答
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="dataResponse"></param>
        private void PushJob_Pushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            // Each push postpones the retry watchdog first. Pushes for securities not on the
            // current page are ignored. Changed values are written into the stored quote rows, and
            // the changed rows are merged on the UI thread. Rows are looked up only in
            // ReplyQuoteWatchListDataList, so IwencaiField columns are not updated by pushes.
            try
            {
                RequestAgain(false);
                DataResponseV2 dataResponseV2 = dataResponse as DataResponseV2;
                if (!dataResponseV2.AsPushChanged().Keys.Any(item => ReplySecurityList.Contains(item)))
                {
                    return;
                }
                bool isRefresh = false;
                List<WatchListData> replyDatas = new List<WatchListData>();
                var subscribeQuoteFields = this.RequestSecurityField.Select(f => f.Field).ToList();
                var quoteFields = new List<QuoteField>();
                foreach (var subscribeField in subscribeQuoteFields)
                {
                    if (subscribeField is QuoteField field)
                    {
                        quoteFields.Add(field);
                    }
                }
                var pushData = new GenericSubscribePushData(dataResponseV2, quoteFields);
                foreach (var item in pushData.data)
                {
                    Security repliedSecurity = (Security)item[QuoteFields.full_code];
                    var result = ReplyQuoteWatchListDataList.FirstOrDefault(r => r.Security.Equals(repliedSecurity));
                    //问财数据不响应
                    if (result != null)
                    {
                        foreach (var pushedData in item)
                        {
                            Field fieldKey = pushedData.Key;
                            object value = null;
                            if (fieldKey.Equals(QuoteFields.bid_count_1) || fieldKey.Equals(QuoteFields.ask_count_1))
                            {
                                // First-level bid and ask counts are divided by the market's
                                // shares per unit; for example, 500 with 100 per unit shows as 5.
                                value = pushedData.Value.ValueAsDouble() / repliedSecurity.Market.Info.ShareCountPerUnit;
                            }
                            else
                            {
                                value = pushedData.Value;
                            }

                            if (IsUpdate(fieldKey, value))
                            {
                                SecurityWatchData column = result.WatchDataList.FirstOrDefault(item => item.FieldInfo.Equals(fieldKey));
                                if (column != null)
                                {
                                    // Only a real change flags a refresh. The stored
                                    // SecurityWatchData is modified in place, so later pushes
                                    // compare against the latest value.
                                    if (column.FieldValue.IsNull() || !column.FieldValue.Equals(value))
                                    {
                                        column.FieldValue = value;
                                        isRefresh = true;
                                    }
                                }
                            }
                        }
                        // The whole row is queued even if only some of its values changed;
                        // DataReplyColumn rewrites each good cell of the row.
                        replyDatas.Add(result);
                    }
                }
                if (isRefresh)
                {
                    Dispatcher.UIThread.InvokeAsync(() => DataReplyColumn(replyDatas), DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace(), true);
            }

            // 是否需要更新股票列表
            bool IsUpdate(Field field, object value)
            {
                // Values flagged by the IsPushNoUpdate extensions are not applied; any other type
                // always counts as an update.
                if (value is double v)
                {
                    if (v.IsPushNoUpdate(field))
                    {
                        return false;
                    }
                }
                if (value is string s)
                {
                    if (s.IsPushNoUpdate())
                    {
                        return false;
                    }
                }
                return true;
            }

        }

        private List<SecurityGridConfig> DisplayQuoteFieldsToConfig()
        {
            // Saves each displayed column by field id, with its display name (or the bound name
            // when empty) and its width truncated to int.
            List<SecurityGridConfig> data = new List<SecurityGridConfig>();
            foreach (var item in this.DisplayQuoteFields)
            {
                var config = new SecurityGridConfig();
                config.fieldId = item.Field.FieldID;
                config.name = string.IsNullOrEmpty(item.DisplayName) ? item.BindDisplayName : item.DisplayName;
                config.width = (int)item.Width;
                data.Add(config);
            }
            return data;
        }

        private void LoadConfig(List<DataField> displayFields)
        {
            // Saved widths are matched to columns by display name for IwencaiField columns and by
            // FieldID otherwise. A saved width of 0 or less keeps the column's current width.
            if (_gridType != GRID_TYPE.none)
            {
                // 查询字段的列宽记录
                var headerConfigs = SecurityGridHeaderService.Instance.Get(_gridType);
                if (headerConfigs != null)
                {
                    foreach (var data in headerConfigs)
                    {
                        var qField = displayFields.FirstOrDefault(item =>
                        {
                            if (item.Field is IwencaiField wenField)
                            {
                                return wenField.DisplayName.Equals(data.name);
                            }
                            else
                            {
                                return item.Field.FieldID == data.fieldId;
                            }
                        });
                        if (qField != null)
                        {
                            qField.Width = data.width > 0 ? data.width : qField.Width;
                        }
                    }
                }
            }
            DisplayQuoteFields = displayFields;
        }

        private bool CanOperateOnSelectionSecurity()
        {
            // True only when the selection is a valid security that is on the current reply page;
            // the favourite, F10 and jump commands all require this.
            if (!SelectionSecurity.IsBad()
                && !SecurityUtilExtension.IsBadSecurity(SelectionSecurity)
                && !ReplySecurityList.IsBad()
                && ReplySecurityList.Contains(SelectionSecurity))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hook for subclasses; called from the add row that DataReply creates when CanAddSecurity
        /// is true.
        /// </summary>
        protected virtual void ExecuteAddSecurity()
        {

        }

        #endregion 虚拟滚动条用到的方法

        private void ShieldDataField(List<DataField> displayFields)
        {
            // Removes shielded columns from the caller's list in place, before LoadConfig applies
            // widths and assigns it.
            foreach (var shieldField in ShieldFields)
            {
                displayFields.RemoveAll(item =>
                {
                    if (item.Field is IwencaiField wenfield)
                    {
                        return wenfield.DisplayName == shieldField.DisplayName;
                    }
                    else
                    {
                        return item.Field == shieldField;
                    }
                }
                   );
            }
        }

        private void SubscribeData(IEnumerable<Security> subscribeSecurities, IEnumerable<QuoteField> subscribeQuoteFields)
        {
            // Bad securities are left out of the subscription. The latest price is always
            // subscribed even when not displayed; Append yields a new sequence and leaves the
            // caller's fields unchanged.
            var trueSecurities = subscribeSecurities.Where(item => !item.IsBad() && !item.IsBadSecurity());

            if (!subscribeQuoteFields.Contains(QuoteFields.latest))
            {
                subscribeQuoteFields = subscribeQuoteFields.Append(QuoteFields.latest);
            }
            var pushes = DataCenter.Current.SubscribeRealtimeV2(trueSecurities, subscribeQuoteFields);
            foreach (var item in pushes)
            {
                item.Pushed += PushJob_Pushed;
                _pushJobs.Add(item);
            }
        }

        /// <summary>
        /// task 数据请求 
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<SortedCollectionReplyData> RequestSecurityData(CancellationToken token)
        {
            // Runs on the thread pool. It fetches the sorted page, then the column data, checking
            // the token before each stage. Whatever page result was obtained is returned even on
            // cancellation or error, so the caller can still update totals; the column fetch uses
            // the token of the currently active source.
            SortedCollectionReplyData dataResult = null;
            try
            {
                token.ThrowIfCancellationRequested();
                dataResult = await GetSortedCollectionReplyData();
                if (dataResult.IsBad())
                {
                    return dataResult;
                }
                token.ThrowIfCancellationRequested();
                await GetWatchListPanelData();
                return dataResult;
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Securities Request is Canceled", true);
                return dataResult;
            }
            catch (ObjectDisposedException)
            {
                Logger.Info("Securities Request is Canceled", true);
                return dataResult;
            }
            catch (Exception e)
            {
                Logger.Error($"Message:{e.Message}" + $", StackTrace:{e.StackTrace}", true);
                return dataResult;
            }
        }
    }
}
