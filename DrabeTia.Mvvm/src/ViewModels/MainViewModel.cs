/*
 * Drives the main window: it builds the child view models, passes window commands to the main
 * controller, and fills one shared SecurityList with rows for the selected tab. Tab 0 pages
 * through the controller's watch list. When the list is unsorted it slices it locally; when sorted
 * it asks the data center to sort it. Tabs 2, 3 and 4 each ask the data center for a sorted page
 * of one fixed block. A tab change, a page request through ChangePage, a market change, or coming
 * back online after Offlined all start a new load. Replies apply only if the same tab is still
 * selected, and exceptions are logged rather than thrown.
 */
using Avalonia.Controls;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Mvvm.Helpers;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace DrabeTia.Mvvm.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of Security. RefreshView reads it to switch the controller back to the
        /// shown security.
        /// </summary>
        private SecurityBase _security;
        
        /// <summary>
        /// All child view models are created before the events are wired, so a MarketChanged,
        /// Onlined or Offlined raised later finds them in place.
        /// </summary>
        public MainViewModel()
        {
            LoginViewModel = new LoginViewModel();
            DebugViewModel = new DebugViewModel();
            QuoteViewModel = new QuoteViewModel();
            WatchListViewModel = new WatchListViewModel();
            WatchListViewModelSHSZ = new WatchListViewBySHSZ();
            WatchListViewModelHK = new WatchListViewByHK();
            WatchListViewModelUSA = new WatchListViewByUSA();
            ElfKeyBoardViewModel = new ElfKeyBoardViewModel();
            CloseCommand = ReactiveCommand.Create(() => this.Close());
            MinimizeCommand = ReactiveCommand.Create(() => this.Minimize());
            MaximizeCommand = ReactiveCommand.Create(() => this.Maximize());
            RestoreCommand = ReactiveCommand.Create(() => this.Restore());

            // A market change refreshes at once, with no NeedRefreshView check. Only the reconnect
            // path through Onlined checks that flag.
            Privotec.Sdk.MarketInitialService.Instance.MarketChanged += _ => RefreshView();

            // These two work as a pair: Offlined marks the view stale, and Onlined refreshes only
            // if it was marked.
            Privotec.Core.DataCenter.Current.Onlined += Onlined;
            Privotec.Core.DataCenter.Current.Offlined += Offlined;
        }

        private void Minimize()
        {
            Controller.MainController.Instance.ChangeMainWindowState(WindowState.Minimized);
        }


        private void Maximize()
        {
            // Maximize asks for the FullScreen state, while Restore below asks for Maximized.
            Controller.MainController.Instance.ChangeMainWindowState(WindowState.FullScreen); 
        }

        private void Restore()
        {           
            Controller.MainController.Instance.ChangeMainWindowState(WindowState.Maximized);
        }

        private void Close()
        {
            Controller.MainController.Instance.CloseMainWindow();
        }

        public QuoteViewModel QuoteViewModel { get; private set; }

        public WatchListViewModel WatchListViewModel { get; private set; }

        public LoginViewModel LoginViewModel { get; private set; }

        public DebugViewModel DebugViewModel { get; private set; }

        public ElfKeyBoardViewModel ElfKeyBoardViewModel { get; private set; }

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        public ReactiveCommand<Unit, Unit> MinimizeCommand { get; }

        public ReactiveCommand<Unit, Unit> MaximizeCommand { get; }

        public ReactiveCommand<Unit, Unit> RestoreCommand { get; }

        public WatchListViewBySHSZ WatchListViewModelSHSZ { get; private set; }

        public WatchListViewByHK WatchListViewModelHK { get; private set; }

        public WatchListViewByUSA WatchListViewModelUSA { get; private set; }


        /// <summary>
        /// Several Offlined calls in a row still lead to one refresh on the next Onlined. An
        /// Onlined with no Offlined before it does nothing.
        /// </summary>
        private bool NeedRefreshView = false;

        private void Onlined()
        {
            if (!NeedRefreshView) return;

            RefreshView();
            // RefreshView returns as soon as SiwcthIndex reaches its first await, so the flag is
            // cleared before any reply arrives.
            NeedRefreshView = false;
        }

        
        /// <summary>
        /// Rebuilds what is shown. It stops the push job groups, reloads the first page of the
        /// current tab through SiwcthIndex, and then, if a security is set, has the controller
        /// switch to it again.
        /// </summary>
        private void RefreshView()
        {
            // Runs before the reload and the security switch, so the lists it clears are empty
            // when those two ask for data again.
            ClearPushJob();

            Logger.Info($"StartSessionMonitor SiwcthIndex：{_selectedTabIndex}");
            SiwcthIndex(_selectedTabIndex);
            
            if (Security != null)
            {
                Logger.Info("StartSessionMonitor SwitchSecurity：" + Security.Code);
                Controller.MainController.Instance.SwitchSecurity(Security);
            }
        }

        /// <summary>
        /// Each push job group held in FetchHelper goes through PushJobExtension.Stop. Every group
        /// followed by a Clear call is emptied after it is stopped.
        /// </summary>
        private void ClearPushJob()
        {
            PushJobExtension.Stop(FetchHelper.WatchListPushjobs);
            FetchHelper.WatchListPushjobs.Clear();

            PushJobExtension.Stop(FetchHelper.WatchSecurityPushjobs);
            PushJobExtension.Stop(FetchHelper.WatchSecurityPushjobs);

            PushJobExtension.Stop(FetchHelper.BriefBoardPushjobs);
            FetchHelper.BriefBoardPushjobs.Clear();

            PushJobExtension.Stop(FetchHelper.WatchListPanelPushjobs);
            FetchHelper.WatchListPanelPushjobs.Clear();

            PushJobExtension.Stop(FetchHelper.AskBidPushjobs);
            FetchHelper.AskBidPushjobs.Clear();

            PushJobExtension.Stop(FetchHelper.TradeHistoryPushjobs);
            FetchHelper.TradeHistoryPushjobs.Clear();

            PushJobExtension.Stop(FetchHelper.TradeTrendPushjobs);
            FetchHelper.TradeTrendPushjobs.Clear();
        }

        /// <summary>
        /// Only logs and sets the flag. SecurityList and the push jobs are left as they are until
        /// Onlined.
        /// </summary>
        public void Offlined()
        {
            Logger.Info("StartSessionMonitor Offlined");

            NeedRefreshView = true;
        }

        /// <summary>
        /// Entry point for page requests from a list panel. The tab is not passed in;
        /// SiwcthSecurityList reads the current _selectedTabIndex.
        /// </summary>
        public void ChangePage(RequestListEventArgs args)
        {
            SiwcthSecurityList(args);
        }

        private int _selectedTabIndex = 0;
        /// <summary>
        /// The Post sits outside RaiseAndSetIfChanged's change check, so setting the same index
        /// again still reloads that tab. The lambda captures value, not the field.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedTabIndex, value);

                // Run once the tab control has put the tab's panel (and its view model) in place,
                // so the panel takes the list it asks for.
                Avalonia.Threading.Dispatcher.UIThread.Post(() => SiwcthIndex(value));
            }

        }

        /// <summary>
        /// One list serves every tab. Each reply replaces it whole rather than adding rows, and it
        /// starts as an empty list.
        /// </summary>
        private List<Privotec.Core.Security> _securityList = new List<Privotec.Core.Security>();
        public List<Privotec.Core.Security> SecurityList
        {
            get => _securityList;
            set
            {
                this.RaiseAndSetIfChanged(ref _securityList, value);
            }
        }
       
        /// <summary>
        /// Setting this only raises the change. It does not call the controller's SwitchSecurity,
        /// which RefreshView does.
        /// </summary>
        public SecurityBase Security
        {
            get => _security;
            set
            {
                this.RaiseAndSetIfChanged(ref _security, value);
            }
        }


        //请求板块数据
        private async void SiwcthSecurityList(RequestListEventArgs requestEventArg)
        {
            // The request is ignored when the argument is null, Begin is negative or Count is zero
            // or less. For example, Begin 0 with Count 0 does nothing. A failed Convert.ToInt32
            // throws into the catch below. Tab 1, and any index not listed, matches no case and
            // does nothing.
            try
            {
                //先判断入参对象和可加参数是否合法
                if (requestEventArg != null)
                {
                    int Begin = Convert.ToInt32(requestEventArg.Begin);
                    int Count = Convert.ToInt32(requestEventArg.Count);
                    if (Begin >= 0 && Count > 0)
                    {
                        // The tab is read when the request is handled, so a page request raised by
                        // one panel fills whichever tab is selected at that moment.
                        switch (_selectedTabIndex)
                        {
                            case 0:
                                {
                                    if (requestEventArg.SortOrder == SortOrder.NONE)
                                    {
                                        if (Controller.MainController.Instance.WatchSecurityList != null
                                          && Controller.MainController.Instance.WatchSecurityList.Count > 0)
                                        {
                                            // Worked example: with 50 securities, Begin 40 and
                                            // Count 20 give Math.Min(20, 10) = 10, so GetRange(40,
                                            // 10) returns rows 40 to 49. A Begin past the end,
                                            // such as 60, gives a negative count; GetRange then
                                            // throws ArgumentException and the catch logs it. A
                                            // null or empty watch list skips this block and leaves
                                            // SecurityList as it was.
                                            SecurityList = Controller.MainController.Instance.WatchSecurityList?.GetRange(Begin, Math.Min(Count, Controller.MainController.Instance.WatchSecurityList.Count - Begin));
                                            // The scroll range spans the whole watch list, while
                                            // SecurityList holds only the current page.
                                            this.WatchListViewModel.ScrollMaximum = Controller.MainController.Instance.WatchSecurityList.Count;
                                        }
                                    }
                                    else
                                    {
                                        // The data center sorts the whole watch list and returns
                                        // the page at Begin and Count. Unlike SiwcthIndex, a page
                                        // request keeps the scroll position as it is.
                                        var args = new SortArgs(Begin, Count, requestEventArg.SortOrder, (Field)requestEventArg.SortQuoteField);
                                        var response = await Privotec.Core.DataCenter.Current.RequestSortedSecuritiesV2(Controller.MainController.Instance.WatchSecurityList, args);
                                        // First() throws on an empty reply, and the catch below
                                        // logs it. A reply that comes after the user has left the
                                        // tab is dropped, here and on the other tabs.
                                        if (response.First().IsBad)
                                            Logger.Error("板块成分股排名请求空包");
                                        else if (_selectedTabIndex == 0)
                                        {
                                            var data = new SortedCollectionReplyData(response, args);
                                            SecurityList = data.securities;
                                            this.WatchListViewModel.ScrollMaximum = data.total;
                                        }
                                    }
                                }
                                break;
                            //沪深
                            case 2:
                                {
                                    var args = new SortArgs(Begin, Count, requestEventArg.SortOrder, (Field)requestEventArg.SortQuoteField);
                                    // Same page request as tab 0's sorted path, but sent for the
                                    // sh_sz_a block id instead of the watch list.
                                    var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.sh_sz_a.id, args);
                                    if (response.IsBad)
                                        Logger.Error("板块成分股排名请求空包");
                                    else if (_selectedTabIndex == 2)
                                    {
                                        var data = new SortedCollectionReplyData(response);
                                        SecurityList = data.securities;
                                        // The scroll range comes from the reply's total, not from
                                        // the length of the page received.
                                        WatchListViewModelSHSZ.ScrollMaximum = data.total;
                                    }
                                }
                                break;
                            //港股
                            case 3:
                                {
                                    var args = new SortArgs(Begin, Count, requestEventArg.SortOrder, (Field)requestEventArg.SortQuoteField);
                                    // Same as tab 2, but for the hk_all block id.
                                    var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.hk_all.id, args);
                                    if (response.IsBad)
                                        Logger.Error("板块成分股排名请求空包");
                                    else if (_selectedTabIndex == 3)
                                    {
                                        var data = new SortedCollectionReplyData(response);
                                        SecurityList = data.securities;
                                        WatchListViewModelHK.ScrollMaximum = data.total;
                                    }
                                }
                                break;
                            //美股
                            case 4:
                                {
                                    var args = new SortArgs(Begin, Count, requestEventArg.SortOrder, (Field)requestEventArg.SortQuoteField);
                                    // Same as tab 2, but for the all_usa block id.
                                    var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.all_usa.id, args);
                                    if (response.IsBad)
                                        Logger.Error("板块成分股排名请求空包");
                                    else if (_selectedTabIndex == 4)
                                    {
                                        var data = new SortedCollectionReplyData(response);
                                        SecurityList = data.securities;
                                        WatchListViewModelUSA.ScrollMaximum = data.total;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Only the message is logged. An exception never leaves this async void method, so
                // it cannot reach the caller or the dispatcher.
                Logger.Error(exp.Message);
            }
        }

        // 请求板块数据
        private async void SiwcthIndex(int value)
        {
            // Loads the first page of the given tab, sized to that panel's viewport, and scrolls
            // it back to the top. A viewport of zero or less means the panel has no size yet. In
            // that case the method returns at once without touching SecurityList, and the return
            // also skips the closing log.
            try
            {
                // The switch uses the passed value, but the checks after each await compare
                // against the live _selectedTabIndex. A load for a tab the user has since left
                // therefore changes nothing.
                switch (value)
                {
                    case 0:
                        {
                            if (this.WatchListViewModel.ScrollViewportSize <= 0)
                                return;
                            if (this.WatchListViewModel.SortOrder == SortOrder.NONE)
                            {
                                // Worked example: with a viewport of 20, a watch list of 8 gives
                                // GetRange(0, 8), and a list of 100 gives GetRange(0, 20). An
                                // empty list gives an empty page. A null list throws
                                // NullReferenceException, which the catch logs.
                                SecurityList = Controller.MainController.Instance.WatchSecurityList.GetRange(0,
                                    Math.Min(Convert.ToInt32(WatchListViewModel.ScrollViewportSize), Controller.MainController.Instance.WatchSecurityList.Count));
                                this.WatchListViewModel.ScrollMaximum = Controller.MainController.Instance.WatchSecurityList.Count;
                                // This path has no await, so the scroll reset happens in the same
                                // call as the list change.
                                this.WatchListViewModel.ScrollValue = 0;
                            }
                            else
                            {
                                var args = new SortArgs(0,
                                    Convert.ToInt32(WatchListViewModel.ScrollViewportSize),
                                    this.WatchListViewModel.SortOrder, (Field)this.WatchListViewModel.SortQuoteField);
                                // The tab may change while this await is pending, which is why the
                                // reply is checked against _selectedTabIndex before use.
                                var response = await Privotec.Core.DataCenter.Current.RequestSortedSecuritiesV2(Controller.MainController.Instance.WatchSecurityList, args);
                                if (response.First().IsBad)
                                    Logger.Error("板块成分股排名请求空包");
                                else if (_selectedTabIndex == value)
                                {
                                    var data = new SortedCollectionReplyData(response, args);
                                    SecurityList = data.securities;
                                    this.WatchListViewModel.ScrollMaximum = data.total;
                                    // Scrolling is reset only after a good reply for the tab
                                    // still shown. A bad or late reply leaves the old scroll
                                    // position.
                                    this.WatchListViewModel.ScrollValue = 0;
                                }
                            }
                        }
                        break;
                    case 2:
                        {
                            if (WatchListViewModelSHSZ.ScrollViewportSize <= 0)
                                return;
                            var args = new SortArgs(0,
                                Convert.ToInt32(WatchListViewModelSHSZ.ScrollViewportSize),
                                WatchListViewModelSHSZ.SortOrder, (Field)this.WatchListViewModelSHSZ.SortQuoteField);
                            // Same request as the tab 2 page request above, but always starting at
                            // row 0 and sized to this panel's viewport.
                            var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.sh_sz_a.id, args);
                            if (response.IsBad)
                                Logger.Error("板块成分股排名请求空包");
                            else if (_selectedTabIndex == value)
                            {
                                var data = new SortedCollectionReplyData(response);
                                SecurityList = data.securities;
                                WatchListViewModelSHSZ.ScrollMaximum = data.total;
                                // Each block tab resets only its own panel's scroll position. The
                                // other panels keep theirs.
                                WatchListViewModelSHSZ.ScrollValue = 0;
                            }
                        }
                        break;
                    case 3:
                        {
                            if (WatchListViewModelHK.ScrollViewportSize <= 0)
                                return;
                            var args = new SortArgs(0,
                                Convert.ToInt32(WatchListViewModelHK.ScrollViewportSize),
                                WatchListViewModelHK.SortOrder, (Field)this.WatchListViewModelHK.SortQuoteField);
                            // Same as tab 2, but for the hk_all block id and the HK panel.
                            var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.hk_all.id, args);
                            if (response.IsBad)
                                Logger.Error("板块成分股排名请求空包");
                            else if (_selectedTabIndex == value)
                            {
                                var data = new SortedCollectionReplyData(response);
                                SecurityList = data.securities;
                                WatchListViewModelHK.ScrollMaximum = data.total;
                                WatchListViewModelHK.ScrollValue = 0;
                            }
                        }
                        break;
                    case 4:
                        {
                            if (WatchListViewModelUSA.ScrollViewportSize <= 0)
                                return;
                            var args = new SortArgs(0,
                                Convert.ToInt32(WatchListViewModelUSA.ScrollViewportSize),
                                WatchListViewModelUSA.SortOrder, (Field)this.WatchListViewModelUSA.SortQuoteField);
                            // Same as tab 2, but for the all_usa block id and the USA panel.
                            var response = await Privotec.Core.DataCenter.Current.RequestSortedCollectionV2(Privotec.Core.Blocks.all_usa.id, args);
                            if (response.IsBad)
                                Logger.Error("板块成分股排名请求空包");
                            else if (_selectedTabIndex == value)
                            {
                                var data = new SortedCollectionReplyData(response);
                                SecurityList = data.securities;
                                WatchListViewModelUSA.ScrollMaximum = data.total;
                                WatchListViewModelUSA.ScrollValue = 0;
                            }
                        }
                        break;
                }
                // Reached after any case that did not return early, including bad or late replies
                // and indices with no case.
                Logger.Error("板块成分股排名请求结束");
            }
            catch (Exception exp)
            {
                // Logs the message only. This covers GetRange failures, First on an empty reply,
                // and errors from the data center calls.
                Logger.Error(exp.Message);
            }
        }
    }
}
