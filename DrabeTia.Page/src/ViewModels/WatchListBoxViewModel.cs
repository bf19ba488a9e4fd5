/*
 * Shows one screenful of a longer security list and keeps it current. A list for a block is
 * fetched or passed in, optionally filtered by a static hook, and stored in SecurityList.
 * ScrollValue is the index of the first visible row, ScrollViewportSize the number of rows that
 * fit and ScrollMaximum their difference, so RequestSecurities cuts the visible slice, loads its
 * row data and subscribes live quotes for that slice alone. Wheel, scrollbar, resize and Up/Down
 * keys all move ScrollValue or the selection and then call RequestSecurities again. Nothing loads
 * until StartRefreshDataHandler sets the shown flag, and the chosen security is reported through
 * an event and the main view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using ReactiveUI;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Inherit;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using Privotec.Glue;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// Implements ISecurityChangedNotify through SecurityChangedNotifyEvent, which is raised when
    /// the selection changes and again when the panel is shown with an existing selection.
    /// </summary>
    public class WatchListBoxViewModel : ViewModelBase, ISecurityChangedNotify
    {
        #region 字段
        /// <summary>
        /// WatchYList列表是否显示
        /// </summary>
        private bool isShow = false;

        /// <summary>
        /// 旧配置升级回来前：isResetScrollValue传false，不需要滚动board来显示当前证券
        /// 升级后 旧配置升级回来前：isResetScrollValue传false，需要滚动board来显示当前证券，且会丢失scrollValue的改变值
        /// 设置一个字段，用来标记是否需要滚动board确保SelectedIndex在可见范围内
        /// </summary>
        private bool isResetScrollValueOnece = false;
        /// <summary>
        /// 订阅的行情字段
        /// </summary>
        private readonly List<QuoteField> quoteFields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.prev_close,
            QuoteFields.rise_percentage,
            QuoteFields.rise_amount
        };
        /// <summary>
        /// 推送任务缓存
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// Belongs to the latest RefreshWatchList run; a new run cancels and disposes it, so an
        /// older run stops at its next token check instead of overwriting newer rows.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Backing field for FetchSecurityList; it is created lazily from Block and then reused.
        /// </summary>
        private IFetchSecurityList _fetchSecurityList;
        /// <summary>
        /// The slice of SecurityList now on screen, starting at ScrollValue; row indexes from the
        /// view, SelectedIndex and push filtering all refer to it. It stays null until
        /// RequestSecurities first runs, and the key handlers use it without a null check, so they
        /// expect a load beforehand.
        /// </summary>
        private List<Security> displaySecurityList;//中部显示的证券列表
        /// <summary>
        /// Kept from the async InitWatchList so RefreshStockList can fetch the favourites again
        /// with the same request; the list-based overload leaves it unchanged.
        /// </summary>
        private FetchSecurityListBySecurityOrBlock requestArgs = null;//请求左侧序列的参数

        #endregion

        #region 属性
        /// <summary>
        /// 盘口证券列表
        /// </summary>
        private PrivotecObservableCollection<WatchSecurity> watchList = new PrivotecObservableCollection<WatchSecurity>();
        /// <summary>
        /// Replaced as a whole by RefreshWatchList on the UI thread; live pushes then change its
        /// items in place.
        /// </summary>
        public PrivotecObservableCollection<WatchSecurity> WatchList { get => watchList; set => this.RaiseAndSetIfChanged(ref watchList, value); }

        private Security selectedSecurity;
        /// <summary>
        /// 左侧列表选中的证券
        /// </summary>
        public Security SelectedSecurity
        {
            get => selectedSecurity; 
            set
            {
                // Assigning the same security again does nothing, so listeners are not notified
                // twice.
                if (value != selectedSecurity)
                {
                    selectedSecurity = value;
                    // The sender is this instance; SetSelectedSecurityAndSelectedIndex writes the
                    // field directly to pass a sender of its own. No property-changed notification
                    // is raised here.
                    SecurityChangedNotifyEvent?.Invoke(this, value);
                    // The main view model's current security follows every change of this
                    // selection.
                    MainController.Instance.MainViewModel.CurrentSecrity = value;
                }
            }
        }

        private List<Security> securityList = new List<Security>();
        /// <summary>
        /// 板块内证券 
        /// </summary>
        public List<Security> SecurityList
        {
            get
            {
              return securityList;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref securityList, value);
            }
        }

        /// <summary>
        /// fetchSecurityList
        /// </summary>
        public IFetchSecurityList FetchSecurityList
        {
            get
            {
                // Built on first read once Block is set; later reads return the cached instance
                // until the setter replaces it.
                if (_fetchSecurityList ==null && Block != null)
                {
                    _fetchSecurityList= FetchSecurityListFactory.Instance.GetIFetchSecurityList(Block);
                }
                return _fetchSecurityList;
            }
            set { _fetchSecurityList = value; }
        }

        private Privotec.Core.Block block;

        public Privotec.Core.Block Block
        {
            get => block;
            set
            {
                // Equals is called on the new value, so the value assigned must not be null.
                if (!value.Equals(block))
                {
                    block = value;
                } 
            }
        }

        /// <summary>
        /// 当前的滚动条可见范围
        /// </summary>
        private double scrollValue = 0;

        /// <summary>
        /// Index in SecurityList of the first visible row; negative input is stored as 0, and
        /// RequestSecurities pulls any value above ScrollMaximum back down.
        /// </summary>
        public double ScrollValue
        {
            get
            {
                return scrollValue;
            }
            set
            {
                if (value < 0)
                {
                    this.RaiseAndSetIfChanged(ref scrollValue, 0);
                }
                else
                { 
                    this.RaiseAndSetIfChanged(ref scrollValue, value);
                }
            }
        }


        /// <summary>
        ///  可见区域大小 滚动条的百分比条长度
        /// </summary>
        private double scrollViewportSize = 17;

        public double ScrollViewportSize
        {
            get
            {
                return scrollViewportSize;
            }
            set
            {
                if (value < 0)
                {
                    return;
                }
                // Keeps ScrollMaximum equal to list count minus visible rows: with 30 securities,
                // a change to 12 rows gives 30 − 12 = 18.
                ScrollMaximum = (SecurityList?.Count ?? 0) - value;
                scrollViewportSize = value;
                RaisePropertyChanged("ScrollViewportSize");
            }
        }

        /// <summary>
        /// 最大滚动范围
        /// </summary>
        private double scrollMaximum = 0;

        public double ScrollMaximum
        {
            get
            {
                return scrollMaximum;
            }
            set
            {
                // Convert.ToInt32 rounds to a whole row count and the result is floored at 0, so a
                // list shorter than the viewport (5 securities in 17 rows) gives 0, which the
                // wheel handler reads as having no scrollbar.
                scrollMaximum = Math.Max(Convert.ToInt32(value), 0);
                RaisePropertyChanged("ScrollMaximum");
            }
        }

        /// <summary>
        /// Index of the highlighted row within displaySecurityList, -1 when no visible row is
        /// selected.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// 选中条目的索引=-1 静默选中条目，否则带有动画
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {   //被选中的证券不在当前可见区域 显示第一个 并 最上选中
                if (displaySecurityList != null)
                {
                    int displayIndex = displaySecurityList.IndexOf(SelectedSecurity);
                    // A request for -1 while the selected security is on screen is turned into its
                    // real row index, so the highlight is kept rather than cleared; any other
                    // value is stored as given.
                    if (value == -1 && displayIndex != -1)
                    {
                        selectedIndex = displayIndex;
                        RaisePropertyChanged("SelectedIndex");
                        return;
                    }
                }
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }

        }

        /// <summary>
        /// Read-only view of the shown flag that gates loading in InitWatchList,
        /// SetSelectedSecurityAndSelectedIndex and RefreshStockList.
        /// </summary>
        public bool IsShow { get => isShow; }
        #endregion

        /// <summary>
        /// Row height and the count of leading rows made one pixel taller; both are recomputed by
        /// BoundsChangedHandler and applied when RefreshWatchList builds rows.
        /// </summary>
        private double rowHeight = 57;
        private int offset = 0;
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }

        public ReactiveCommand<String, Unit> MarketChangedCommand { get; private set; }

        public ReactiveCommand<PersonalEventArgs, Unit> WatchListBoxOperationCommand { get; private set; }

        public ReactiveCommand<ScrollEventArgs, Unit> ScrollReactiveCommand { get; private set; }

        public ReactiveCommand<PointerWheelEventArgs, Unit> PointerWheelChangedCommand { get; private set; }

        public ReactiveCommand<int, Unit> WatchListSelectionChangedCommand { get; private set; }

        public ReactiveCommand<Rect, Unit> BoundsChangedCommand { get; private set; }

        /// <summary>
        /// Wires each view event to its handler and subscribes to favourites changes so the list
        /// can be rebuilt when they change.
        /// </summary>
        public WatchListBoxViewModel()
        {

            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
            MarketChangedCommand = ReactiveCommand.Create<String>(MarketChangedHandler);
            WatchListBoxOperationCommand = ReactiveCommand.Create<PersonalEventArgs>(WatchListBoxOperationHandler);
            ScrollReactiveCommand = ReactiveCommand.Create<ScrollEventArgs>(ScrollEventHandler);
            PointerWheelChangedCommand = ReactiveCommand.Create<PointerWheelEventArgs>(PointerWheelChangedHandler);
            WatchListSelectionChangedCommand = ReactiveCommand.Create<int>(WatchListSelectionChangedHandle);
            BoundsChangedCommand = ReactiveCommand.Create<Rect>(BoundsChangedHandler);
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        /// <summary>
        /// 初始化盘口序列表
        /// </summary>
        /// <param name="args"></param>
        public async Task InitWatchList(FetchSecurityListBySecurityOrBlock args, Security selectedSecurity, bool isResetScrollValue = true)
        {
            // The request is stored first so RefreshStockList can repeat it later; the selection
            // is set before the fetch, so listeners hear of it even when the fetch fails.
            requestArgs = args; Block = args.Block; SelectedSecurity = selectedSecurity;
            SortedCollectionReplyData data = await FetchSecurityList?.FetchSecurityList(args);

            // On a failed or empty reply only the favourites view drops its rows, so favourites
            // that came back empty show nothing; other blocks keep their old rows while scrolling
            // is reset.
            if (data.IsBad())
            {
                if (args.Block.Equals(Privotec.Core.Blocks.my_favourite))
                {
                    WatchList = new PrivotecObservableCollection<WatchSecurity>();
                }
                ScrollValue = 0; ScrollMaximum = 0;
                Logger.Warning("InitWatchList:左侧列表请求空包",true);
                return;
            }

            // SecurityList is replaced by the filtered result, so an empty result leaves
            // RequestSecurities with nothing to show.
            SecurityList = await FilteriFinDSupportSecurities(data.securities);  //保留iFin支持的security
            // Puts the selected security on the top row. Example: 30 securities, 10 rows and the
            // selection at 25 give ScrollValue 25 and ScrollMaximum 20; RequestSecurities then
            // clamps to 20 and shows rows 20 to 29 with the selection on display row 5.
            if (SecurityList.Contains(selectedSecurity) & isResetScrollValue)
            {
               ScrollValue = SecurityList.IndexOf(selectedSecurity);
            }
            // Recomputed on every load; with fewer securities than rows it becomes 0 and the wheel
            // is ignored.
            ScrollMaximum = SecurityList.Count - ScrollViewportSize;
            // While hidden only the list and scroll state are kept; rows load when
            // StartRefreshDataHandler runs.
            if (isShow)
            {
                await RequestSecurities();
            }

        }

        /// <summary>
        /// Optional hook that narrows a list to the securities it supports; it is static, so it
        /// applies to every instance.
        /// </summary>
        public delegate Task<List<Security>> IsiFinDSupportSecurity(List<Security> fullSecurity);
        public static IsiFinDSupportSecurity m_fnIsiFinDSupportSecurity;
        private async Task<List<Security>> FilteriFinDSupportSecurities(List<Security> srcSecurities)
        {
            // With no hook the list passes through unchanged; a hook that returns null yields an
            // empty list.
            if (m_fnIsiFinDSupportSecurity == null)
            {
                return srcSecurities;
            }
            List<Security> destSecurities = await m_fnIsiFinDSupportSecurity?.Invoke(srcSecurities);
            return destSecurities == null ? new List<Security>() : destSecurities;
        }

        /// <summary>
        /// Same steps as the async overload for a list already in hand; requestArgs keeps its old
        /// value and RequestSecurities runs without being awaited.
        /// </summary>
        public void InitWatchList(List<Security> securities, Privotec.Core.Block block, Security selectedSecurity, bool isResetScrollValue = true)
        {
            Block = block;
            SecurityList = securities;
            SelectedSecurity = selectedSecurity;
            if (SecurityList.Contains(selectedSecurity) & isResetScrollValue)
            {
                ScrollValue = SecurityList.IndexOf(selectedSecurity);
            }
            ScrollMaximum = SecurityList.Count - ScrollViewportSize;
            if (isShow)
            {
                RequestSecurities();
            }
        
        }

        /// <summary>
        /// 刷新序列数据
        /// </summary>
        /// <returns></returns>
        public async Task RequestSecurities()
        {
            // With no room or nothing to show, the current rows and highlight are left as they
            // are.
            if (ScrollViewportSize <= 0 || SecurityList == null || SecurityList.Count == 0)
            {
                return;
            }

            // Clamping keeps the slice below inside the list: with 30 items and 10 rows the start
            // is at most 20.
            if (ScrollValue > ScrollMaximum)
            {
                ScrollValue = ScrollMaximum;
            }

            // When every security fits, the whole list is shown; otherwise the slice starts at the
            // truncated ScrollValue. With equal counts ScrollMaximum is 0, so GetRange takes
            // everything from 0.
            displaySecurityList = ScrollViewportSize > SecurityList.Count ? SecurityList : SecurityList.GetRange((int)ScrollValue, (int)ScrollViewportSize);
            // The highlight is recomputed only after the rows are replaced, so its index refers to
            // the new rows.
            await RefreshWatchList(displaySecurityList);
            RefreshSelectedIndex();
        }

        /// <summary>
        /// Wheel scroll: one notch moves a whole screen when the vertical scroll setting is
        /// rollByOne, otherwise the library's normal step. The step takes the opposite sign of the
        /// corrected wheel delta. Only when AddScrollValue reports a change is the new value stored
        /// and the rows reloaded.
        /// </summary>
        public void PointerWheelChangedHandler(PointerWheelEventArgs e)
        {
            // 无滚动条
            if (ScrollMaximum == 0 || e == null) { return; }
            // 滚动值
            double scrollValue = SystemConfig.Instance.VerticalScroll
                == EnumVerticalScroll.rollByOne
                    ? ScrollViewportSize
                    : Privotec.Sdk.ScrollHelper.NormalScrollValue;
            double ratioY = Privotec.Sdk.ScrollHelper.CorrectDeltaY(e.Delta.Y);
            scrollValue *= (-ratioY);
            double val = ScrollValue;
            if (Privotec.Sdk.ScrollHelper.AddScrollValue(ref val, ScrollMaximum, scrollValue))
            {
                ScrollValue = val;
                RequestSecurities();
            }
        }

        /// <summary>
        /// Up key. If the selection is not in the list, the first visible row is chosen; if it has
        /// scrolled off screen, the previous security (or the same one at index 0) is brought to
        /// the top row; if it is on the top row, the view scrolls up one row and the previous
        /// security is selected; otherwise the highlight just moves up one row. With no rows shown
        /// nothing moves.
        /// </summary>
        public void SelectPreviousSecurity()
        {
     
            if (displaySecurityList == null || displaySecurityList.Count == 0)
            {
                return;
            }
            int srcIndex = SecurityList.IndexOf(SelectedSecurity);
            int displayIndex = displaySecurityList.IndexOf(SelectedSecurity);
            if (srcIndex == -1)
            {
                SetSelectedSecurityAndSelectedIndex(displaySecurityList.FirstOrDefault());
            }
            else if (displayIndex == -1)  //在当前屏以外的
            {
                if (srcIndex == 0)
                {
                    SetSelectedSecurityAndSelectedIndex(SelectedSecurity,true);
                }
                else
                {
                    SetSelectedSecurityAndSelectedIndex(SecurityList[srcIndex-1],true);
                }
            }
            else if (displayIndex == 0)    //第一位
            {
                // Already at the top of the list, so nothing moves.
                if (ScrollValue == 0)
                {
                    return;
                }
                // SelectedSecurity is set before the reload so RefreshSelectedIndex puts the
                // highlight on display row 0 of the new slice; the reload is not awaited.
                ScrollValue--;
                SelectedSecurity = SecurityList[srcIndex - 1];
                RequestSecurities(); 
            }
            else
            {
                SetSelectedSecurityAndSelectedIndex(SecurityList[srcIndex - 1]);
            }
        }
        /// <summary>
        /// Down key, mirroring SelectPreviousSecurity: an off-screen selection moves to the next
        /// security on the top row, the last visible row scrolls the view down by one, and at
        /// ScrollMaximum on the last row nothing happens.
        /// </summary>
        public void SelectNextSecurity()
        {

            if (displaySecurityList == null || displaySecurityList.Count == 0)
            {
                return;
            }
            int srcIndex = SecurityList.IndexOf(SelectedSecurity);
            int displayIndex = displaySecurityList.IndexOf(SelectedSecurity);
            if (srcIndex == -1)
            {
                SetSelectedSecurityAndSelectedIndex(displaySecurityList.FirstOrDefault());
            }
            else if (displayIndex == -1) //在当前屏以外的
            {
                if (srcIndex == SecurityList.Count - 1)
                {
                    SetSelectedSecurityAndSelectedIndex(SelectedSecurity, true);
                }
                else
                {
                    SetSelectedSecurityAndSelectedIndex(SecurityList[srcIndex + 1], true);
                }
            }
            else if (displayIndex == displaySecurityList.Count - 1)     //最后一位
            {
                if (ScrollValue == ScrollMaximum)
                {
                    return;
                }
                // Example: ScrollValue 5 with 10 rows shows rows 5 to 14; after the step rows 6 to
                // 15 are shown with the new selection on display row 9.
                ScrollValue++;
                SelectedSecurity = SecurityList[srcIndex + 1];
                RequestSecurities(); 
            }
            else
            {
                SetSelectedSecurityAndSelectedIndex(SecurityList[srcIndex + 1]);
            }
        }
        /// <summary>
        /// Handles a row click: index counts rows of the visible slice, not of SecurityList, and a
        /// negative index means no row and is ignored, as is the view model's own index, which a
        /// list box shown again sends back although the selection may have moved while it was hidden.
        /// </summary>
        public void WatchListSelectionChangedHandle(int index)
        {
            if (index < 0 || index == SelectedIndex || displaySecurityList == null || displaySecurityList.Count == 0)
            {
                return;
            }
            SelectedSecurity = displaySecurityList.ElementAtOrDefault(index);
            SelectedIndex = index; //整行点击展现出来的选中行的信息
        }

        /// <summary>
        /// Only KeyDown with the Up or Down arrow does anything; other events and keys fall
        /// through.
        /// </summary>
        public void WatchListBoxOperationHandler(PersonalEventArgs args)
        {
            if (args == null) return;
            switch (args.TypeOption)
            {
                case EventTypeOption.KeyDown:
                    {
                        if (args.Args is KeyEventArgs e)
                        {
                            if (e.Key == Key.Up)
                            {
                                SelectPreviousSecurity();
                            }
                            else if (e.Key == Key.Down)
                            {
                                SelectNextSecurity();
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Every scrollbar step and the end of a drag reload the rows for the current ScrollValue;
        /// dragging itself loads nothing, so one load happens when the thumb is released.
        /// </summary>
        public void ScrollEventHandler(ScrollEventArgs args)
        {
            if (args == null) return;
            switch (args.ScrollEventType)
            {
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeIncrement:
                case ScrollEventType.LargeDecrement:
                case ScrollEventType.EndScroll:
                    RequestSecurities();
                    break;
                case ScrollEventType.ThumbTrack:    // Dragging.
                    break;
            }
        }

        /// <summary>
        /// The shown flag must be set first, since RefreshStockList returns at once while hidden.
        /// Afterwards an existing selection is announced again so listeners catch up, or the first
        /// security is selected when there was none. Exceptions are logged here because an async
        /// void method has no caller to receive them.
        /// </summary>
        public async void StartRefreshDataHandler()
        {
            try
            {
                isShow = true;
                await RefreshStockList();
                if (SelectedSecurity != null)
                {
                    SecurityChangedNotifyEvent?.Invoke(this, SelectedSecurity);
                }
                else if (SecurityList != null && SecurityList.Count > 0)
                {
                    SetSelectedSecurityAndSelectedIndex(SecurityList.FirstOrDefault());
                }
            }
            catch (Exception exp)
            {
                Logger.Warning(exp.Message + exp.StackTrace, true);

            }
        }
        /// <summary>
        /// Hides the panel and stops all live pushes; rows and scroll state are kept for the next
        /// start.
        /// </summary>
        public void StopRefreshDataHandler()
        {
            isShow = false;
            cancellationTokenSource?.Cancel();
            ClearDataCachae();
        }
        /// <summary>
        /// 动态调整行高
        /// </summary>
        public void BoundsChangedHandler(Rect bounds)
        {
            // Rows are counted at the default 57 pixels and rounded: a 600-pixel panel gives about
            // 10.5, so 11 rows. Setting ScrollViewportSize also shifts ScrollMaximum.
            // CalcRowOffset then writes the row height back through ref and returns the count of
            // leading rows RefreshWatchList makes one pixel taller; both are stored before
            // RequestSecurities builds rows with them.
            double rowDefaultHight = 57;// 默认行高
            int displayRow = (int)Math.Round(bounds.Height / rowDefaultHight);
            ScrollViewportSize = displayRow;  //触发滚动条重置
            offset = DrabeTia.Util.Formulas.CalcRowOffset(ref rowDefaultHight, bounds.Height, displayRow);  //计算行高和余数
            rowHeight = rowDefaultHight; //修改行高
            RequestSecurities();
        }

        /// <summary>
        /// Sets the selection with a chosen sender. With isSelectedMosttop the selection is
        /// scrolled to the top row and reloaded at once when shown; when hidden, a flag makes the
        /// next RefreshStockList pass true as isResetScrollValue so InitWatchList scrolls to it
        /// again. Without it only the highlight is recomputed, which suits moves inside the visible
        /// slice.
        /// </summary>
        public void SetSelectedSecurityAndSelectedIndex(Security security,bool isSelectedMosttop = false,object sender=null)
        {
            if (selectedSecurity != security)
            {
                selectedSecurity = security;
                SecurityChangedNotifyEvent?.Invoke(sender, security);
            }
            // also when the list held it already: a focused grid may have made another one current
            MainController.Instance.MainViewModel.CurrentSecrity = security;


            if (SecurityList == null)
            {
                return;
            }

            if (isSelectedMosttop)    //ScrollValue在 WatchYlist Request之后会发生变化
            {
                int _index = SecurityList.IndexOf(SelectedSecurity);
                if (_index >= 0)
                {
                    // Reloading clamps this to ScrollMaximum, so near the end of the list the
                    // selection lands below the top row.
                    ScrollValue = _index;
                }

                if (isShow)
                {
                    RequestSecurities();
                }
                else
                {
                    isResetScrollValueOnece = true;  // 保留标记        
                }          
            }
            else
            {
                RefreshSelectedIndex();
            }
        }

        #region private

        /// <summary>
        /// Favourites changed: RefreshStockList rebuilds them when they are shown, and does nothing
        /// while hidden. Exceptions are logged because this async void handler has no caller to
        /// receive them.
        /// </summary>
        private async void SelfStock_SelfStockChanged(object sender, Privotec.SelfStock.Common.Domain.Args.SelfStockChangedEventArgs args)
        {
            try
            {
                await RefreshStockList();
            }
            catch (Exception exp)
            {
                Logger.Warning(exp.Message + exp.StackTrace, true);
            }
        }

        /// <summary>
        /// 清除盘口序列数据
        /// </summary>
        private void ClearDataCachae()
        {
            // Jobs are stopped, then the bag is emptied; this runs before every new subscription
            // and when the panel is hidden.
            lock (pushJobs)
            {
                pushJobs.Stop();
                pushJobs.Clear();
            }
        }

        /// <summary>
        /// 刷新 WatchList
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private async Task RefreshWatchList(List<Security> list)
        {

            // An empty slice leaves the current rows and subscriptions untouched.
            if (list == null || list.Count == 0)
            {
                return;
            }

            // Cancelling the previous run first means only the most recent slice ends up in
            // WatchList; an older run stops at its next token check.
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = cancellationTokenSource.Token;

            try
            {
                // Fetching and subscribing run off the UI thread and only the row update is
                // marshalled back. Passing the token also lets Task.Run skip the work when
                // cancelled before it starts, which surfaces as TaskCanceledException below.
                await Task.Run(async () =>
                {
                    Logger.Info("WatchListBoxViewModel:Start RefreshWatchList",true);
                    try
                    {
                        if (list == null || list.Count == 0)
                        {
                            if (Block?.Equals(Privotec.Core.Blocks.my_favourite) ?? false)
                            {
                                if (MainController.Instance.SelfStock.CurrentSecuities.Count == 0)
                                {
                                    this.WatchList.Clear();
                                }
                            }
                            return;
                        }
                        // Old subscriptions are dropped before new ones are made, so pushes arrive
                        // only for this slice.
                        this.ClearDataCachae();

                        token.ThrowIfCancellationRequested();
                        var _watchlist = await FetchHelper.FetchWatchListData(list);
                        var result = _watchlist;


                        token.ThrowIfCancellationRequested();
                        List<Security> securities = result.Select(it => it.Security).ToList();

                        if (securities == null) { return; }
                        // Subscribes the slice itself, with the five quote fields above; each
                        // job's pushes go to WatchListPushed.
                        lock (pushJobs)
                        {
                            token.ThrowIfCancellationRequested();
                            IEnumerable<DataPushJob> jobs = DataCenter.Current.SubscribeRealtimeV2(list, this.quoteFields);
                            foreach (DataPushJob job in jobs)
                            {
                                job.Pushed += WatchListPushed;
                                pushJobs.Add(job);
                            }
                        }
                        // Row heights are set and the collection replaced on the UI thread.
                        // Example: offset 3 and rowHeight 54 give rows 0 to 2 a height of 55 and
                        // the rest 54.
                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                            foreach (var item in result)
                            {
                                int index = result.IndexOf(item);
                                if (index < offset)
                                {
                                    item.RowHeight = rowHeight+1;
                                    continue;
                                }
                                item.RowHeight = rowHeight;
                            }
                            this.WatchList = result;
                        });
                    }
                    catch (OperationCanceledException)
                    {
                        Logger.Info( "RefreshWatchList is Canceled",true);
                    }
                    catch (ObjectDisposedException)
                    {
                        Logger.Info("RefreshWatchList is Canceled", true);
                    }
                    catch (Exception exp)
                    {
                        Logger.Error(exp.GetMessageAndStackTrace(), true);
                    }
                    Logger.Info("End RefreshWatchList",true);
                }, token);
            }
            catch (TaskCanceledException)
            {
                Logger.Info( "RefreshWatchList is canceled" ,true);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                Logger.Error(exp.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// Applies a live quote push to the visible rows. Pushes carrying no security of the
        /// current slice are dropped early, which also drops late pushes for rows no longer on
        /// screen. Rows are matched on the UI thread by comparing each row security's text form
        /// with the pushed full code; only latest, rise amount and rise percentage are copied, with
        /// prices rounded to the security's decimal count.
        /// </summary>
        private void WatchListPushed(DataPushJob pushJob, DataResponse rsp_v2)
        {
            try
            {
                DataResponseV2 rsp = rsp_v2 as DataResponseV2;
                var changedData = rsp.AsPushChanged();
                if (!changedData.Keys.Any(item => displaySecurityList.Contains(item)))
                {
                    return;
                }

                GenericSubscribePushData resp = new GenericSubscribePushData(rsp, quoteFields);

                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    foreach (var item in resp.data.Values)
                    {
                        if (item.ContainsKey(QuoteFields.full_code))
                        {
                            string fullCode = item[QuoteFields.full_code].ValueAsString();
                            WatchSecurity security = WatchList.FirstOrDefault(item => item.Security.ToString() == fullCode);
                            if (security != null)
                            {
                                uint decimalCount = security.Security.GetCodeDecimal();
                                if (item.TryGetValue(QuoteFields.latest, out object latest))
                                {
                                    security.Latest = new Price(latest.ValueAsDouble(), decimalCount);
                                }
                                if (item.TryGetValue(QuoteFields.rise_amount, out object rise))
                                {
                                    security.Rise = new Price(rise.ValueAsDouble(), decimalCount);
                                }
                                if (item.TryGetValue(QuoteFields.rise_percentage, out object risePercentage))
                                {
                                    security.RisePercentage = risePercentage.ValueAsDouble();
                                }
                            }
                           
                        }
                    }
                });

            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                Logger.Error(exp.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// Reloads the visible rows when at least one visible security's market text contains the
        /// given text. Nothing happens for an empty name or an
        /// empty slice, and the reload is not awaited.
        /// </summary>
        private void MarketChangedHandler(String market)
        {
            if (displaySecurityList == null || displaySecurityList.Count == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(market))
            { return; }

            Security _first = displaySecurityList.FirstOrDefault(it => it.Market.ToString().IndexOf(market) >= 0);
            if (!_first.IsBad() && !_first.IsBadSecurity())
            {
                RefreshWatchList(displaySecurityList);
            }

        }

        /// <summary>
        /// 刷新选中下标
        /// </summary>
        private void RefreshSelectedIndex()
        {
            // Sets the highlight to the selection's row in the slice; when the selection is off
            // screen the result is -1 and nothing is highlighted.
            if (displaySecurityList != null)
            {
                SelectedIndex = displaySecurityList.IndexOf(SelectedSecurity);
            }
        }

        /// <summary>
        /// 刷新股票列表
        /// </summary>
        private async Task RefreshStockList()
        {
            // Nothing reloads while hidden; StartRefreshDataHandler calls this again after setting
            // the shown flag.
            if (!isShow)
            {
                return;
            }
            // Favourites are rebuilt in full, by repeating the stored request when one exists or
            // from the current favourites list, and the one-shot scroll flag decides whether the
            // view scrolls to the selection. An empty favourites list also clears the rows,
            // because RequestSecurities returns early on an empty list and would leave the old
            // ones.
            if ((Block?.Equals(Privotec.Core.Blocks.my_favourite))==true)
            {
                if (requestArgs != null)
                {
                    await InitWatchList(requestArgs, SelectedSecurity,isResetScrollValueOnece);
                }
                else
                {
                    var selfStockList = MainController.Instance.SelfStock.CurrentSecuities;
                    InitWatchList(selfStockList, Privotec.Core.Blocks.my_favourite, SelectedSecurity,isResetScrollValueOnece);
                    if (selfStockList.Count == 0)
                    {
                        this.WatchList.Clear();
                    }
                }
            }
            else
            {
               // Other blocks keep their list; only the visible rows are reloaded.
               await RequestSecurities();
            }
            //用完就重置
            isResetScrollValueOnece = false;
        }
        #endregion private

        /// <summary>
        /// Raised with the new security when the selection changes, and again when the panel is
        /// shown with an existing selection.
        /// </summary>
        public event SecurityChangedNotifyDelegate SecurityChangedNotifyEvent;
    }
}
