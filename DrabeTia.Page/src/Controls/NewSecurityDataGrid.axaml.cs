/*
 * Shows a sorted, paged list of securities in a DataGrid and keeps the visible rows live. Resizing
 * sets how many rows fit (ScrollViewportSize), and scrolling moves the first visible row
 * (ScrollValue). Every change goes through RequestSecurities, which cancels the previous request,
 * fetches only the visible window of securities, then fetches values for only the horizontally
 * visible columns. The results are turned into NotifyDataGridArgs and applied on the UI thread by
 * DataReply, and realtime push jobs then update the rows in place. An 8-second timer re-fetches
 * after a failed fetch or a pushed change, and a 100 ms timer debounces horizontal scrolling.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace DrabeTia.Page.Controls
{
    
    public partial class NewSecurityDataGrid : PrivotecControl, ISecurityChangedNotify, IRequestSecurityListEvent
    {

        /// <summary>
        /// Panel data from the last fetch. WatchListPanel_Pushed matches pushed values against it
        /// by full code and writes the new values into its entries.
        /// </summary>
        internal List<WatchListData> _watchListPanelData;
        /// <summary>
        /// Set by DataGridFocus and used up by the next full (non-push) DataReply, which focuses
        /// the grid once its rows are rebuilt.
        /// </summary>
        private bool isNeedFocus;
        /// <summary>
        /// The current page of securities. A column-only refresh (RequestSecurities(false)) reuses
        /// it without fetching the list again.
        /// </summary>
        internal List<Security> securities;

        /// <summary>
        /// Template part name used to find the DataGrid's horizontal scrollbar.
        /// </summary>
        private readonly string DataGridHorizontalScrollBar = "PART_HorizontalScrollbar";
        /// <summary>
        /// Turns one watch data item into display text (this converter) or a brush (the next one)
        /// while ConvertToNotifyDataGridArgs builds cells.
        /// </summary>
        private readonly FieldValueTextConver textConvert = new FieldValueTextConver();
        private readonly FieldValueColorConver colorConvert = new FieldValueColorConver();

        private Block _requestBlock;
        public event SecurityChangedNotifyDelegate SecurityChangedNotifyEvent;
        /// <summary>
        /// Realtime subscriptions for the current page. ClearPushJobs stops and empties them before
        /// every new subscription and in StopRefreshData.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();
        /// <summary>
        /// The pending retry timer. Null means no retry is scheduled. GetSecurityList and
        /// StopRefreshData set it back to null.
        /// </summary>
        private Timer _requestTimer;
        /// <summary>
        /// Keeps the one Timer that was created, so later retries reuse it and the Elapsed handler
        /// is attached only once.
        /// </summary>
        private Timer _bkTimer;
        /// <summary>
        /// Replaced on every RequestSecurities call. Cancelling it makes the running request stop
        /// at its next cancellation check.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Guards replacing and cancelling cancellationTokenSource, which happens from the UI
        /// thread, timer threads and the request task.
        /// </summary>
        private readonly object _requestLock = new object();
        /// <summary>
        /// Debounce for horizontal scrolling. Each scroll step restarts it, and only a tick 100 ms
        /// after the last step refreshes the columns.
        /// </summary>
        private readonly Timer _horizontalbarTimer = new Timer(100);
        private DataGrid _dataGrid;
        /// <summary>
        /// Maps each field to its index in SecurityDataGridRow.SecurityDataGridColumns. DataReply
        /// skips any cell whose field is not in it.
        /// </summary>
        private Dictionary<Field, int> _fieldIndexDic;
        private Button _horizontalScrollBarUpButton;
        private Button _horizontalScrollBarDownButton;
        private List<DataField> _displayQuoteFields;
        /// <summary>
        /// Vertical scroll state is counted in rows, not pixels. _scrollValue is the index of the
        /// first visible row, _scrollViewportSize is how many rows fit, and _scrollMaximum is the
        /// total minus the viewport.
        /// </summary>
        private double _scrollValue;
        private double _scrollMaximum;
        private double _scrollViewportSize;
        /// <summary>
        /// Starts as a bad security, so no row matches it until a row is chosen.
        /// </summary>
        public Security SelectedSecurity { get; set; } = new Security(Market.BadMarket, Code.BadCode);

        /// <summary>
        /// Header clicks change the sort field and order. QuoteFields.zero means the list's own
        /// order and turns off timed re-fetching in DoRequestAgain.
        /// </summary>
        public QuoteField SortQuoteField { get; set; } = QuoteFields.rise_percentage;

        public SortOrder SortOrder { get; set; } = SortOrder.Desc;

        /// <summary>
        /// Strategy that fetches the security list. The RequestBlock setter swaps it for the
        /// block's own fetcher.
        /// </summary>
        public IFetchSecurityList FetchSecurityList { get; set; } = FetchSecurityListFactory.Instance.DefaultFetchSecurityList;

        public double RightScrollBarWidth { get; set; } = 20;
        /// <summary>
        /// 在板块数据 或者自选数据
        /// </summary>
        public Block RequestBlock
        {
            get => _requestBlock;
            set
            {
                // Assigning the same block again keeps the current fetcher. Otherwise the factory
                // picks the fetcher that matches the new block.
                if (value.Equals(_requestBlock)) return;
                _requestBlock = value;

                FetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(value);
            }
        }
        /// <summary>
        ///  联动的证券
        /// </summary>
        public Security LinkCode { get; set; }

        /// <summary>
        /// True while the favourites block is shown. This turns on the Delete-key reload and the
        /// restore label on header clicks.
        /// </summary>
        private bool isMyFavourite => _requestBlock.Equals(Privotec.Core.Blocks.my_favourite);

        public ObservableCollection<SecurityDataGridRow> DataGridRows { get; set; } = new ObservableCollection<SecurityDataGridRow>();
        private readonly object _dataGridRowsLock = new object();

        private ScrollBar _dataGridHorizontalScrollBar;

        /// <summary>
        /// Finds the scrollbar in the DataGrid's visual tree on first use and caches it. While it
        /// is not found, each access searches again and returns null.
        /// </summary>
        private ScrollBar _horizontalScrollBar
        {
            get
            {
                if (_dataGridHorizontalScrollBar == null)
                {
                    _dataGridHorizontalScrollBar = _dataGrid?.GetVisualChild<ScrollBar>(DataGridHorizontalScrollBar);
                    if (_dataGridHorizontalScrollBar != null)
                    {
                        // The line buttons are kept so the Left and Right keys can click them.
                        _horizontalScrollBarUpButton = _dataGridHorizontalScrollBar.GetVisualChild<Button>("PART_LineUpButton");
                        _horizontalScrollBarDownButton = _dataGridHorizontalScrollBar.GetVisualChild<Button>("PART_LineDownButton");
                        // The scrollbar cannot take focus, and double taps on it are marked
                        // handled so they stop there instead of bubbling up to the grid.
                        _dataGridHorizontalScrollBar.Focusable = false;
                        _dataGridHorizontalScrollBar.DoubleTapped += (s, e) =>
                        {
                            e.Handled = true;
                        };
                    }

                }
                return _dataGridHorizontalScrollBar;
            }
        }

        /// <summary>
        /// Every assignment rebuilds the table columns, even when the same list is assigned again.
        /// </summary>
        public List<DataField> DisplayQuoteFields {
            get => _displayQuoteFields;
            set {
                
                this.RaiseAndSetIfChanged(ref _displayQuoteFields, value);
                CreateTableColumns();
            }

        }


        /// <summary>
        /// Selecting a row with a different security raises SecurityChangedNotifyEvent. While
        /// isResetSelectedIndex is set, SelectedSecurity is left unchanged so the reset lasts until
        /// the next full DataReply. Setting null only clears the stored item. The setter raises no
        /// property-changed notification.
        /// </summary>
        public SecurityDataGridRow SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (value == _selectedItem) return;

                if (value != null)
                {
                    if (SelectedSecurity != value.Security)
                    {
                        if(!isResetSelectedIndex) SelectedSecurity = value.Security;
                                                    
                        SecurityChangedNotifyEvent?.Invoke(value.Security);
                    }

                }
                _selectedItem = value;
             
               
                
            }
        }
        /// <summary>
        /// Raises change notification. Other code writes _selectedIndex directly to move the index
        /// without notifying.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => this.RaiseAndSetIfChanged(ref _selectedIndex, value);
        }

        /// <summary>
        /// Header clicks in the favourites view set or clear this label.
        /// </summary>
        public string ResumeText {
            get => _resumeText;
            set {
                _resumeText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Total number of securities from the last successful list fetch.
        /// </summary>
        public int SecuritiesCount { get; set; }

        public double ScrollValue
        {
            get => _scrollValue;
            set
            {
                _scrollValue = value;
                RaisePropertyChanged();
            }
        }

        public double ScrollMaximum
        {
            get => _scrollMaximum;
            set
            {
                // Kept at zero or above and rounded to a whole row. For example, a total of 100
                // with 20 visible rows gives 80. Convert.ToInt32 rounds halves to even, so 42.5
                // becomes 42.
                _scrollMaximum = Convert.ToInt32(Math.Max(value, 0));
                RaisePropertyChanged();
            }
        }

        public double ScrollViewportSize
        {
            get => _scrollViewportSize;
            set
            {
                // A negative size is ignored. A new size moves the maximum by the difference so
                // that the total stays the same. For example, a maximum of 80 with 20 rows becomes
                // 75 when 25 rows fit. A maximum of 0 stays 0 until the next fetch sets it.
                if (value < 0) return;
                ScrollMaximum = _scrollMaximum != 0 ? _scrollMaximum + Convert.ToInt32(_scrollViewportSize) - Convert.ToInt32(value) : 0;
                _scrollViewportSize = Convert.ToInt32(value);
                RaisePropertyChanged();
            }
        }
        public NewSecurityDataGrid()
        {
            InitializeComponent();
            // Wraps ScrollEventHandler in a command so a scroll event can be bound to it from
            // XAML.
            ScrollReactiveCommand = ReactiveCommand.Create<ScrollEventArgs>(args => ScrollEventHandler(args));
            // Grid bounds changes are passed to DataGridSizeChanged, which works out the viewport
            // and fetches the rows again.
            DataGridSizeChangedProperty.Changed.Subscribe(DataGridSizeChanged);

            // The wheel handler runs in the tunnel phase, so it gets the wheel before the DataGrid
            // does and replaces the grid's own scrolling with row paging.
            AddHandler(PointerWheelChangedEvent, PointerWheelChangedHandler, RoutingStrategies.Tunnel);
            // Passing true as the last argument means keys still arrive here even if an inner
            // control has already handled them.
            AddHandler(KeyDownEvent, OnKeyDownHandler, RoutingStrategies.Tunnel, true);
            _horizontalbarTimer.Elapsed += HorizontalbarTimerElapsed;
            // The XAML binds to this control's own properties.
            DataContext = this;

        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);

        }

        public override void StartRefreshData()
        {
            RequestSecurities();
        }
        /// <summary>
        /// Drops the pending retry and the debounce, cancels the running request without replacing
        /// its source, and stops the pushes. The check at the end of RequestSecurities depends on
        /// the source not being replaced here.
        /// </summary>
        public override void StopRefreshData()
        {
            _requestTimer?.Stop();
            _requestTimer = null;

            _horizontalbarTimer?.Stop();
            lock (_requestLock)
            {
                cancellationTokenSource?.Cancel();
            }
            ClearPushJobs();
        }


        /// <summary>
        /// Fetches again only when the current page holds a security whose market text contains the
        /// given market starting at position 1.
        /// </summary>
        public override void MarketChanged(string market)
        {
            var secList = securities;
            if (secList == null) return;
            if (!secList.Any()) return;
            var found = secList.FirstOrDefault(it => it.Market.ToString().IndexOf(market) == 1);
            if (found.IsBad) return;
            RequestSecurities();
        }

        /// <summary>
        /// Switches to a new linked security. The list goes back to the top, the first index is set
        /// without notification, and isResetSelectedIndex makes the next DataReply restore the
        /// index instead of searching for SelectedSecurity.
        /// </summary>
        public void ChangedSecurityListIdentity(Security security)
        {


            if (LinkCode == security) return;
            LinkCode = security;
            ScrollValue = 0;
            _selectedIndex = 0;
            SelectedSecurity = Security.BadSecurity;
            isResetSelectedIndex = true;
            RequestSecurities();
        }
        /// <summary>
        /// Does the same as the overload above, but for a new block. The RequestBlock setter also
        /// swaps the fetcher.
        /// </summary>
        public void ChangedSecurityListIdentity(Block block)
        {

            if (_requestBlock == block) return;

            RequestBlock = block;
            ScrollValue = 0;
            _selectedIndex = 0;
            SelectedSecurity = Security.BadSecurity;
            isResetSelectedIndex = true;
            RequestSecurities();
        }

        private SecurityDataGridRow _selectedItem;
        private int _selectedIndex;
        private bool isResetSelectedIndex;
        private string _resumeText = "";

        /// <summary>
        /// 清空正在推送的请求
        /// </summary>
        public void ClearPushJobs()
        {
            pushJobs.Stop();
            pushJobs.Clear();
        }

        /// <summary>
        /// Runs on the UI thread because it reads the scrollbar. If the scrollbar is not found, the
        /// list stays empty and RefreshWatchListPanelData then does nothing. If Maximum is 0, all
        /// columns fit, so every display field is returned and the scrollbar is disabled.
        /// </summary>
        private async Task<List<DataField>> GetActiveFields()
        {
            var fields = new List<DataField>();
            await Dispatcher.UIThread.InvokeAsync(new Action(() =>
            {
                if (_horizontalScrollBar == null) return;
                if (_horizontalScrollBar.Maximum == 0)
                {
                    foreach (var item in DisplayQuoteFields)
                    {
                        fields.Add(item);
                    }

                    _dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    return;
                }

                _dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                var leftOffset = _horizontalScrollBar.Value;
                var scrollViewPort = _horizontalScrollBar.ViewportSize;

                // For example, with 100-wide columns, offset 150 and viewport 250: column 0 is
                // skipped because it ends at 100. Column 1 is added and counted as 50, so the
                // total becomes 150. Columns 2, 3 and 4 are then added, and the loop stops once
                // the total reaches 450, which is more than 400.
                double totalWidth = 0;
                foreach (var displayQuoteField in DisplayQuoteFields)
                {
                    double width = displayQuoteField.Width;
                    if ((totalWidth + displayQuoteField.Width) > leftOffset)
                    {
                        if (totalWidth < leftOffset)
                        {
                            width = totalWidth + displayQuoteField.Width - leftOffset;
                        }
                        fields.Add(displayQuoteField);
                    }

                    totalWidth += width;
                    if (totalWidth > scrollViewPort + leftOffset)
                    {
                        return;
                    }
                }

            }));
            return fields;
        }
        /// <summary>
        /// Focus is put off until the next full DataReply, because focusing now would be lost when
        /// the rows are rebuilt.
        /// </summary>
        public void DataGridFocus()
        {
            isNeedFocus = true;
        }
        private async Task<List<Security>> GetSecurityList()
        {
            // A fresh fetch replaces any pending retry. Because _requestTimer is nulled here,
            // TimedRequest ignores a tick that is already queued.
            _requestTimer?.Stop();
            _requestTimer = null;

            // Asks only for the visible window. For example, ScrollValue 40 and a viewport of 20
            // asks for rows 40 to 59 in the current sort order.
            var begin = Convert.ToInt32(_scrollValue);
            var count = Convert.ToInt32(_scrollViewportSize);
            var sortQuote = new SortArgs(begin, count, SortOrder, SortQuoteField);
            var request = new FetchSecurityListBySecurityOrBlock(_requestBlock, LinkCode, sortQuote);
            var result = await FetchSecurityList?.FetchSecurityList(request);
            // On failure a retry is scheduled and null is returned. The caller stores null,
            // RefreshWatchListPanelData returns early, and the rows on screen stay as they are.
            if (result.IsBad())
            {

                DoRequestAgain();

                return null;

            }

            SecuritiesCount = result.total;
            // For example, 100 securities with 20 visible rows gives a maximum of 80. A total
            // smaller than the viewport gives 0.
            ScrollMaximum = result.total - ScrollViewportSize;
            return result.securities;
        }


        /// <summary>
        /// 请求证券数据，刷新页面
        /// </summary>
        private void RequestSecurities(bool isNeedRequestSecurities=true)
        {
            _horizontalbarTimer?.Stop();

            CancellationToken token;
            // Cancelling the previous source under the lock makes sure only the most recent
            // request gets past its cancellation checks.
            lock (_requestLock)
            {
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = new CancellationTokenSource();
                token = cancellationTokenSource.Token;
            }

            // The async lambda becomes an async void Action, so the started Task ends at the first
            // await. The try/catch inside is what handles all errors.
            var getSecuritylistTask = new Task(async () =>
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    // A viewport of 0 or less means the size has not been worked out yet, so there
                    // is nothing to fetch.
                    if (_scrollViewportSize <= 0) { return; }
                    var fields = await GetActiveFields();

                    if(isNeedRequestSecurities)
                    {
                        var securitiesList = await GetSecurityList();
                        securities = securitiesList;
                    }
                  
                    // Checked again after the awaits so that results from a superseded request
                    // never reach the grid.
                    token.ThrowIfCancellationRequested();
                    await RefreshWatchListPanelData(securities, fields, !isNeedRequestSecurities);
                    lock (_requestLock)
                    {
                        // This is true only when StopRefreshData cancelled this request without
                        // replacing its source. The subscriptions just made are then dropped
                        // again.
                        if (token.IsCancellationRequested && cancellationTokenSource?.Token == token) ClearPushJobs();
                    }
                }
                catch (OperationCanceledException e)
                {
                    Logger.Info("Securities Request is Canceled", true);
                }
                catch (ObjectDisposedException e)
                {
                    Logger.Info("Securities Request is Canceled", true);
                }
                catch (Exception e)
                {
                    Logger.Error("Message:" + e.Message + ", StackTrace:" + e.StackTrace, true);
                }

            }, token);




            getSecuritylistTask.Start();


        }


        /// <summary>
        /// Runs on the UI thread. A full reply rebuilds every row. A push reply only updates cells
        /// of rows that are already shown.
        /// </summary>
        private void DataReply(NotifyDataGridArgs args)
        {
            if (args == null) return;
            if (MainController.Instance.IsClosing) return;
            if (!args.IsPush)
            {
                var oldSelectedIndex = SelectedIndex;
                DataGridRows.Clear();
                // The number column counts from the first visible row. For example, ScrollValue 40
                // numbers the rows 41, 42 and so on.
                int num = Convert.ToInt32(_scrollValue) + 1;
                foreach (var row in args.Rows)
                {
                    var dataGridRow = new SecurityDataGridRow(_displayQuoteFields.Count)
                    {
                        Security = row.Security,

                    };
                    foreach (var cell in row.Columns)
                    {
                        int colIndex = -1;

                        if (_fieldIndexDic.ContainsKey(cell.Field))
                        {
                            colIndex = _fieldIndexDic[cell.Field];

                        }
                        else
                        {
                            Logger.Info("FieldIndexDic is not Contains " + cell.Field.DisplayName, true);
                            Logger.Info($"FieldIndexDic Count: {_fieldIndexDic.Count}", true);

                            continue;
                        }

                        if (cell.Field.Equals(QuoteFields.zero))
                        {
                            dataGridRow.SecurityDataGridColumns[colIndex].FieldValue = num++;
                            dataGridRow.SecurityDataGridColumns[colIndex].Foreground = cell.Foreground;
                        }
                        else
                        {

                            // An empty value is logged, but it is still written so the cell does
                            // not keep stale text.
                            if (string.IsNullOrEmpty(cell.FieldValue))
                            {
                                Logger.Error("the " + cell.Field.DisplayName + " value is empty", true);

                            }
                            dataGridRow.SecurityDataGridColumns[colIndex].FieldValue = cell.FieldValue;
                            dataGridRow.SecurityDataGridColumns[colIndex].Foreground = cell.Foreground;
                        }
                    }

                    DataGridRows.Add(dataGridRow);
                }

                if (isNeedFocus)
                {
                    _dataGrid.Focus();
                    isNeedFocus = false;
                }





                // When there is no selection to keep, the old index is applied again. Setting the
                // field to -1 first makes the property setter always see a change and notify, even
                // for the same index.
                if (SelectedSecurity == null || SelectedSecurity.IsBad || isResetSelectedIndex == true)
                {

                    _selectedIndex = -1;
                    SelectedIndex = oldSelectedIndex;
                    isResetSelectedIndex = false;
                }
                else
                {
                    

                    // Looks for the row of the selected security. If it has scrolled off the page,
                    // IndexOf(null) gives -1 and the selection is cleared.
                    var dataGridRow = DataGridRows.FirstOrDefault(it => it.Security == SelectedSecurity);
                    SelectedIndex = DataGridRows.IndexOf(dataGridRow);

                }
            }
            else
            {
                bool isDoRepushRequest = false;
                var num = Convert.ToInt32(_scrollValue) + 1;

                foreach (var row in args.Rows)
                {
                    SecurityDataGridRow gridRow = DataGridRows.FirstOrDefault(dataGridRow => dataGridRow.Security.Equals(row.Security));
                    if (gridRow != null)
                    {
                        foreach (var cell in row.Columns)
                        {
                            if (_fieldIndexDic.TryGetValue(cell.Field, out int colIndex))
                            {

                                if (cell.Field.Equals(QuoteFields.zero))
                                {
                                    // Pushes keep the number a cell already has and only fill it
                                    // in when the cell has no valid number yet.
                                    gridRow.SecurityDataGridColumns[colIndex].FieldValue = gridRow.SecurityDataGridColumns[colIndex].FieldValue.IsBad() ? num++ : gridRow.SecurityDataGridColumns[colIndex].FieldValue; ;
                                    gridRow.SecurityDataGridColumns[colIndex].Foreground = cell.Foreground;
                                }
                                else
                                {
                                    // A "--" push does not overwrite a valid value that is already
                                    // shown.
                                    if (cell.FieldValue.Equals("--") && !gridRow.SecurityDataGridColumns[colIndex].FieldValue.IsBad())
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (!cell.Field.Equals(QuoteFields.zero))
                                        {
                                            gridRow.SecurityDataGridColumns[colIndex].FieldValue = cell.FieldValue;
                                            gridRow.SecurityDataGridColumns[colIndex].Foreground = cell.Foreground;
                                            // Any real value change schedules a timed re-fetch,
                                            // which requests the sorted page again.
                                            isDoRepushRequest = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (isDoRepushRequest)
                {
                    DoRequestAgain();
                }

            }
        }

        /// <summary>
        /// 若请求为空，服务器没有数据推送，为了保证能够过8秒后推送
        /// </summary>
        private void DoRequestAgain()
        {
            
            // Schedules only one retry at a time, and only when sorted by a real field and while
            // the control is visible. The Timer repeats, but the next fetch stops it and sets
            // _requestTimer to null.
            if (_requestTimer == null && SortQuoteField != QuoteFields.zero && ControlIsVisible)
            {
                if (_bkTimer != null)
                {
                    _requestTimer = _bkTimer;

                }
                else
                {
                    _requestTimer = new Timer();
                    _requestTimer.Elapsed += TimedRequest;
                    _requestTimer.Interval = 8000;
                    _bkTimer = _requestTimer;
                }

                _requestTimer?.Start();                
            }
        }



        /// <summary>
        /// Runs on a thread-pool thread. A null _requestTimer means the retry was cancelled or
        /// already taken over by a fetch.
        /// </summary>
        private void TimedRequest(object sender, ElapsedEventArgs e)
        {
            if (_requestTimer == null) return;
            RequestSecurities();
        }

        private void HorizontalbarTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Ignores a tick that arrives after the timer was stopped, then refreshes only the
            // columns.
            if (!_horizontalbarTimer.Enabled) return;
            _horizontalbarTimer.Stop();
            RequestSecurities(false);
        }

        private async Task RefreshWatchListPanelData(List<Security> securityList, IEnumerable<DataField> activeFields, bool isSecuritiesChanged = false)
        {
            if (securityList == null || securityList.Count == 0 || activeFields == null || !activeFields.Any())
            {
                return;
            }

            // The old subscriptions are stopped first so that pushes for the previous page cannot
            // update rows of the new one.
            ClearPushJobs();
            var result = await FetchHelper.FetchWatchListPanelData(securityList, activeFields);
            if (securities != null && result != null && result.Count > 0)
            {
                // If the panel data no longer matches the stored page, a newer list fetch has
                // replaced it, so this result is dropped.
                if ((result.Count != securities.Count) || !(result[0].Security.Equals(securities[0])))
                {
                    return;
                }
                Console.WriteLine("");
            }
            await ConvertToNotifyDataGridArgs(result, isSecuritiesChanged);
            _watchListPanelData = result;

            AfterRequestSecurityListEvent?.Invoke(null);

            //===========Rte push
            foreach (var pushJob in DataCenter.Current.SubscribeRealtimeV2(securityList.Where(item => !item.IsBad && item != null),
                activeFields.Select(item => item.Field)))
            {
                pushJob.Pushed += WatchListPanel_Pushed;
                pushJobs.Add(pushJob);
            }

        }
        public event RequestSecurityListDelegate BeforeRequestSecurityListEvent;
        public event RequestSecurityListDelegate AfterRequestSecurityListEvent;
        /// <summary>
        /// Decodes the push into one field-to-value map per security. Only the first entry for each
        /// full code is used. Changed or empty values are written into the stored panel data. If
        /// anything changed, the matched securities are sent to DataReply in push mode without
        /// waiting for it.
        /// </summary>
        public void WatchListPanel_Pushed(DataPushJob pushJob, DataResponse response)
        {


            bool isRefresh = false;
            var SecList = new List<WatchListData>(); 
            try
            {
                var fieldValueList = (List<Dictionary<Field, object>>)new GenericSubscribePushData(response as DataResponseV2, _displayQuoteFields.Select(f => f.Field).ToList()).data;

                ConcurrentDictionary<string, bool> fullcodeDic = new ConcurrentDictionary<string, bool>();


                foreach (var item in fieldValueList)
                {
                    if (item.ContainsKey(QuoteFields.full_code))
                    {
                        string full_code = item[QuoteFields.full_code].ValueAsString();
                        if (!fullcodeDic.TryAdd(full_code, true))  continue;

                        var security = _watchListPanelData?.FirstOrDefault(f => f.Security.ToString() == full_code);

                        if (security == null) continue;

                        foreach (var kv in item)
                        {
                            foreach (var watchData in security.WatchDataList)
                            {
                                if (!watchData.FieldInfo.Equals(kv.Key)) continue;
                                if (watchData.FieldValue.IsNull())
                                {

                                    watchData.FieldValue = kv.Value; isRefresh = true;
                                    continue;
                                }

                                if (!watchData.FieldValue.Equals(kv.Value))
                                {

                                    watchData.FieldValue = kv.Value; isRefresh = true;
                                }
                            }
                        }
                        SecList.Add(security);
                        _watchListPanelData.Replace(security, security);
                    }
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace("WatchListPanel_Pushed"), true);
            }
            finally
            {
                if (isRefresh)
                {
                    ConvertToNotifyDataGridArgs(SecList, true);
                }
            }
        }

        /// <summary>
        /// After switching the main security, the list is fetched with begin and count 0 in the
        /// current sort order and handed to the quote view before navigating there.
        /// </summary>
        internal async Task DoubleClickSwitchSecurity(Security security)
        {
            SecurityBase securityBase = new SecurityBase();
            securityBase.Security = security;
            securityBase.Code = security.Code.ToString();
            await MainController.Instance.SwitchSecurity(securityBase);


            var sortQuote = new SortArgs(0, 0, SortOrder, SortQuoteField);
            var request = new FetchSecurityListBySecurityOrBlock(_requestBlock, LinkCode, sortQuote);
            var result = await FetchSecurityList?.FetchSecurityList(request);

          
            MainController.Instance.MainViewModel.QuoteViewModel.SetAllSecurities(result, _requestBlock);

            MainController.Instance.NavigateTo(MainPageType.QuotePage);
        }
        #region   open watchListData



        /// <summary>
        /// Builds the cell text and brushes on the calling thread, then applies them with DataReply
        /// on the UI thread.
        /// </summary>
        private async Task ConvertToNotifyDataGridArgs(List<WatchListData> result, bool IsPush = false)
        {
            if (result == null || result.Count == 0)
                return;
            var notifyDataGridArgs = new NotifyDataGridArgs();
            notifyDataGridArgs.IsPush = IsPush;
            foreach (var row in result)
            {
                var notifyDataGridRow = new NotifyDataGridRow();
                notifyDataGridRow.Security = row.Security;
                notifyDataGridRow.Columns = new List<NotifyDataGridColumn>();
                foreach (var column in row.WatchDataList)
                {

                    notifyDataGridRow.Columns.Add(new NotifyDataGridColumn
                    {
                        Field = column.FieldInfo,
                        FieldValue = textConvert.Convert(column, typeof(string), null, null).ToString(),
                        Foreground = colorConvert.Convert(column, typeof(Brush), null, null) as Brush
                    });
                }

                notifyDataGridArgs.Rows.Add(notifyDataGridRow);
            }

            await Dispatcher.UIThread.InvokeAsync(new Action(() =>
            {
                DataReply(notifyDataGridArgs);
            }));
        }


        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.F5)
            {
                var gridRow = SelectedItem;
                if (gridRow != null && !gridRow.Security.IsBad)
                    DoubleClickSwitchSecurity(gridRow.Security);

                e.Handled = true;

            }
            else if (e.Key == Key.Down)
            {

                // On the last visible row, Down scrolls by one row and fetches again.
                // SelectedSecurity is cleared, so DataReply applies the old index again. For
                // example, with 20 visible rows, index 19 stays on the bottom row, which now shows
                // the next security.
                if (_selectedIndex >= (_scrollViewportSize - 1))
                {
                    if (ScrollValue < ScrollMaximum)
                    {
                        ScrollValue = ScrollValue + 1;

                        SelectedSecurity = Security.BadSecurity;
                        RequestSecurities();
                    }
                }
                else if (SelectedIndex < DataGridRows.Count - 1)
                {
                    SelectedIndex++;

                }

                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                // On the top row, Up scrolls back by one row, and the selection stays on the top
                // row in the same way.
                if (_selectedIndex <= 0)
                {
                    if (ScrollValue > 0)
                    {
                        ScrollValue = ScrollValue - 1;

                        SelectedSecurity = Security.BadSecurity;
                        RequestSecurities(); 
                    }
                }
                else
                {
                    SelectedIndex--;
                }

                e.Handled = true;
            }

            else if (e.Key == Key.PageDown)
            {

                // PageDown and PageUp send fake wheel events, so they page exactly like one wheel
                // notch.
                var point = new PointerWheelEventArgs(null, null, null, new Point(), 0, null, KeyModifiers.None, new Vector(0, -1)); ;

                PointerWheelChangedHandler(null, point);
                e.Handled = true;

            }
            else if (e.Key == Key.PageUp)
            {

                var point = new PointerWheelEventArgs(null, null, null, new Point(), 0, null, KeyModifiers.None, new Vector(0, 1));
                PointerWheelChangedHandler(null, point);
                e.Handled = true;
            }
            else if (e.Key == Key.Insert)
            {

                var gridRow = SelectedItem;
                if (gridRow != null && !gridRow.Security.IsBad)
                {
                    // Adds the security to the front of the watch list and records the addition,
                    // but only if it is not already there.
                    if (!MainController.Instance.WatchSecurityList.Contains(gridRow.Security))
                    {
                        MainController.Instance.WatchSecurityList.Insert(0, gridRow.Security);
                        MainController.Instance.AddSecrityList.Add(gridRow.Security);

                    }
                }
                e.Handled = true;


            }
            else if (e.Key == Key.Delete)
            {

                var gridRow = SelectedItem;
               
                if (gridRow != null && !gridRow.Security.IsBad)
                {
                    if (MainController.Instance.WatchSecurityList.Contains(gridRow.Security))
                    {
                        MainController.Instance.WatchSecurityList.Remove(gridRow.Security);
                        MainController.Instance.RemoveSecurityList.Add(gridRow.Security);
                    }
                }


                if (isMyFavourite)
                {


                    if (MainController.Instance.WatchSecurityList.Count == 0)
                    {
                        DataGridRows.Clear();
                        return;
                    }
                    // After a delete in favourites the scroll position is clamped. For example,
                    // with 50 left, 20 visible and ScrollValue 35, only 15 rows remain, so it
                    // becomes 30. With ScrollValue 10 it goes back to 0, and it is also 0 when
                    // fewer than 20 remain.
                    double srcollvalue = 0;
                    if ((MainController.Instance.WatchSecurityList.Count - ScrollValue) < ScrollViewportSize)
                    {
                        srcollvalue = MainController.Instance.WatchSecurityList.Count - ScrollViewportSize;
                    }
                    if (MainController.Instance.WatchSecurityList.Count < ScrollViewportSize)
                    {
                        srcollvalue = 0;
                    }
                    ScrollValue = srcollvalue;
                    SelectedSecurity = Security.BadSecurity;
                    RequestSecurities();
                }
                e.Handled = true;

            }
            else if (e.Key == Key.F10)
            {

                var gridRow = SelectedItem;
                if (gridRow != null && !gridRow.Security.IsBad)
                {
                    MainController.Instance.MainViewModel.QuoteViewModel.RefreshF10AddressData(new SecurityBase { Security = gridRow.Security });
                }
                e.Handled = true;
            }


            else if (e.Key == Key.Home || e.Key == Key.End)
            {
                // Home and End are not marked handled, so the DataGrid still gets them. A
                // column-only refresh follows.
                RequestSecurities(false);

            }
            else if (e.Key == Key.Right)
            {
                // Clicks the scrollbar's line buttons. The scroll events that follow restart the
                // horizontal debounce.
                _horizontalScrollBarDownButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;

            }
            else if (e.Key == Key.Left)
            {
                _horizontalScrollBarUpButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }

        }

        private void PointerWheelChangedHandler(object sender, PointerWheelEventArgs args)
        {
            // The wheel is always consumed. Nothing happens when there is nothing to scroll or the
            // list is already at the edge in the wheel's direction.
            args.Handled = true;
            if (_scrollMaximum == 0 ||
                _scrollValue >= _scrollMaximum && args.Delta.Y <= 0 ||
                _scrollValue <= 0 && args.Delta.Y >= 0)
                return;

            // One notch moves one page. For example, with 20 rows, value 70 and maximum 80, a
            // notch down gives +20, which is clamped to +10, so the value becomes 80.
            // Convert.ToInt32 rounds a small delta such as 0.4 to 0, which moves nothing but still
            // fetches again.
            var offset = -(Convert.ToInt32(args.Delta.Y) * _scrollViewportSize);
            offset = Math.Min(offset, _scrollMaximum - _scrollValue);
            offset = Math.Max(offset, -_scrollValue);
            ScrollValue = ScrollValue + offset;
            RequestSecurities();
        }
        #endregion
        #region ScrollEvent
        public ReactiveCommand<ScrollEventArgs, Unit> ScrollReactiveCommand { get; private set; }
        /// <summary>
        /// Holds the grid bounds. Its Changed stream reaches DataGridSizeChanged.
        /// </summary>
        public readonly StyledProperty<Rect> DataGridSizeChangedProperty =
            AvaloniaProperty.Register<NewSecurityDataGrid, Rect>(nameof(DataGridBounds));



        /// <summary>
        /// Step scrolls and thumb drags fetch again. EndScroll and ThumbPosition do nothing, and so
        /// does any event while the control is hidden.
        /// </summary>
        private void ScrollEventHandler(ScrollEventArgs args)
        {
            if (!IsVisible) return;
            switch (args.ScrollEventType)
            {
                case ScrollEventType.LargeIncrement:
                case ScrollEventType.LargeDecrement:
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.SmallDecrement:
                    RequestSecurities();
                    break;

                case ScrollEventType.EndScroll:

                    break;

                case ScrollEventType.ThumbPosition:
                    break;
                case ScrollEventType.ThumbTrack:
                    RequestSecurities();
                    break;
                default:
                    break;
            }
        }

        public Rect DataGridBounds
        {
            get => GetValue(DataGridSizeChangedProperty);
            set => SetValue(DataGridSizeChangedProperty, value);
        }

        /// <summary>
        /// Only works once the main controller is open, and only when the bounds really changed.
        /// </summary>
        private void DataGridSizeChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var control = args.Sender as NewSecurityDataGrid;
            if (control == null || !MainController.Instance.IsOpened) return;

            Rect bounds, oldBounds;
            if (args.NewValue is Rect newBounds && args.OldValue is Rect oldBound)
            {
                bounds = (Rect)args.NewValue;
                oldBounds = (Rect)args.OldValue;
                if (!oldBounds.Equals(bounds))
                {
                    CalcViewPortSize(control, bounds, oldBounds);
                }
            }

        }

        /// <summary>
        /// The number of rows that fit is the height left after the header and horizontal
        /// scrollbar, divided by the row height and rounded down. For example, (600 − 28 − 26) / 28
        /// = 19.5 gives 19 rows. The scrollbar counts as 0 high while it is disabled.
        /// </summary>
        public void CalcViewPortSize(NewSecurityDataGrid securityDataGrid, Rect bounds, Rect oldBounds)
        {
            double rowsHeight = 28; //default
            double headerHeight = 26;
            double horivalScrollBarHeight = 28;

            if (securityDataGrid._dataGrid != null)
            {
                rowsHeight = securityDataGrid._dataGrid.RowHeight;
                headerHeight = securityDataGrid._dataGrid.ColumnHeaderHeight;
                if (_horizontalScrollBar != null)
                {
                    if (securityDataGrid._dataGrid.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled)
                    {
                        horivalScrollBarHeight = 0;
                    }
                    else if (!double.IsNaN(_horizontalScrollBar.Bounds.Height))
                    {
                        horivalScrollBarHeight = _horizontalScrollBar.Bounds.Height;
                    }
                }
            }

            securityDataGrid.ScrollViewportSize = Math.Floor((bounds.Height - horivalScrollBarHeight - headerHeight) / rowsHeight);
            Logger.Info($"Bounds is Changed, Old:{oldBounds}, new:{bounds}, " +
                $"viewportsize:{securityDataGrid.ScrollViewportSize}, isactive:{MainController.Instance.IsOpened}", true);
            securityDataGrid.RequestSecurities();

        }
        #endregion ScrollEvent

        /// <summary>
        /// The industry column cannot be sorted. Clicking the current sort column flips the order,
        /// and a new column starts descending. A bad field such as the number column restores the
        /// list's own order, but only in favourites. In every case the list goes back to the top,
        /// the selection is reset, the data is fetched again and the arrows are updated.
        /// </summary>
        private void DataGridColumnHeaderPointerPressed(object sender, PointerPressedEventArgs args)
        {
            args.Handled = true; 
            if (sender is TextBlock textBlock)
            {

                if (textBlock.Tag is QuoteField field)
                {
                    if (field.Equals(Privotec.Core.QuoteFields.industry)) return;
                    if (!field.IsBad)
                    {

                        if (field.Equals(SortQuoteField))
                        {
                            if (SortOrder == SortOrder.Desc)
                            {
                                SortOrder = SortOrder.Asc;
                            }
                            else
                            {
                                SortOrder = SortOrder.Desc;
                            }
                        }
                        else
                        {

                            SortQuoteField = field;
                            SortOrder = SortOrder.Desc;
                        }
                        if (isMyFavourite)
                        {
                            ResumeText = "恢复";
                        }

                    }
                    else if (field.Equals(QuoteFields.zero) && isMyFavourite)
                    {
                        ResumeText = "";
                        SortQuoteField = QuoteFields.zero;

                    }
                    ScrollValue = 0;
                    _selectedIndex = 0;
                    SelectedSecurity = Security.BadSecurity;
                    isResetSelectedIndex = true;
                    RequestSecurities();

                    foreach (var displayQuoteField in DisplayQuoteFields)
                    {
                        if (displayQuoteField.Field.Equals(SortQuoteField))
                        {
                            displayQuoteField.SortOrderStr = SortOrder == SortOrder.Desc ? "↓" : "↑";
                        }
                        else
                        {
                            displayQuoteField.SortOrderStr = "";
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Each horizontal step restarts the 100 ms debounce, so a burst of steps ends in a single
        /// column refresh.
        /// </summary>
        private void HorizontalScrollBarOnScroll(object sender, ScrollEventArgs e)
        {
            switch (e.ScrollEventType)
            {
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.LargeDecrement:
                case ScrollEventType.LargeIncrement:
                case ScrollEventType.ThumbTrack:
                    _horizontalbarTimer?.Stop();
                    _horizontalbarTimer?.Start();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Double taps whose source is a Border are ignored. Any other double tap opens the
        /// selected row's security.
        /// </summary>
        private void DataGridOnDoubleTapped(object sender, RoutedEventArgs e)
        {
            if (sender is DataGrid dataGrid && !(e.Source is Border))
            {
                if (dataGrid.SelectedItem is SecurityDataGridRow gridRow)
                {
                    DoubleClickSwitchSecurity(gridRow.Security);
                }
            }
        }
    }

}
