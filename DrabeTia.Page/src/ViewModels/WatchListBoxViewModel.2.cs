/*
 * Drives a list that shows only a scrolled window of a larger security list and keeps that
 * window's quotes live. InitWatchList loads the full SecurityList, either from the block's fetcher
 * or from a list the caller passes in, and sets the scroll range. While the panel is shown,
 * RequestSecurities cuts the visible slice from ScrollValue and ScrollViewportSize and hands it to
 * RefreshWatchList, which fetches row data off the UI thread, subscribes to realtime pushes and
 * assigns WatchList on the UI thread. Wheel, scrollbar, resize and arrow-key commands move
 * ScrollValue or the selection and then request the slice again. The isShow flag gates loading:
 * StartRefreshData sets it and reloads, while StopRefreshData clears it and stops the push
 * subscriptions.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.Sdk;
using Privotec.SelfStock.Common.Domain.Args;
using Privotec.SelfStock.Common.Interface;
using DrabeTia.Glue;
using DrabeTia.Glue.Event;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
using DrabeTia.UI.Extensions;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Reactive;
using Avalonia;


namespace DrabeTia.Page.ViewModels
{
	/// <summary>
	/// 自选/板块/自定义-面板列表控件的视图模型
	/// </summary>
	public class WatchListBoxViewModel : ViewModelBase, ISecurityChangedNotify
	{
		/// <summary>
		/// Fields requested in each realtime subscription; WatchListPushed decodes push frames with
		/// this same list, so a field must be listed here before a row can receive it.
		/// </summary>
		private readonly List<QuoteField> quoteFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.latest, QuoteFields.prev_close, QuoteFields.rise_percentage, QuoteFields.rise_amount };
		/// <summary>
		/// Push subscriptions for the rows on screen; ClearDataCachae empties it before each new
		/// subscription round and when the panel is hidden, so jobs do not pile up across windows.
		/// </summary>
		private readonly ConcurrentBag<DataPushJob> pushJobs = new ConcurrentBag<DataPushJob>();
		// 是否正在显示
		private bool isShow =  false;
		// 当var block的值改变，只执行一次的重置右侧数据滚动条，表示左侧列表跳转到选中的那一行
		private bool isResetScrollValueOnece = false;

		#region 构造函数
		public WatchListBoxViewModel()
		{
			StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);
			StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
			MarketChangedCommand = ReactiveCommand.Create(new Action<string>(this.MarketChangedHandler));
			WatchListBoxOperationCommand = ReactiveCommand.Create(new Action<PersonalEventArgs>(this.WatchListBoxOperationHandler));
			ScrollReactiveCommand = ReactiveCommand.Create(new Action<ScrollEventArgs>(this.ScrollEventHandler));
			PointerWheelChangedCommand = ReactiveCommand.Create(new Action<PointerWheelEventArgs>(this.PointerWheelChangedHandler));
			WatchListSelectionChangedCommand = ReactiveCommand.Create(new Action<int>(this.WatchListSelectionChangedHandle));
			BoundsChangedCommand = ReactiveCommand.Create(new Action<Avalonia.Rect>(this.BoundsChangedHandler));
			// Favourites changes made elsewhere reload this list through RefreshStockList, which
			// does nothing while the panel is hidden.
			MainController.Instance.SelfStock.SelfStockChanged += this.SelfStock_SelfStockChanged;
		}
		#endregion

		#region 方法
		/// <summary>
		/// 服务器请求获取左侧标的。地域板块or指数板块，由查询请求动态切换
		/// </summary>
		/// <param name="args">请求参数</param>
		/// <param name="selectedSecurity">当前选中的标的</param>
		/// <param name="isResetScrollValue">是否重置右侧数据滚动条，如果是，表示左侧列表跳转到选中的那一行</param>
		public async Task InitWatchList(FetchSecurityListBySecurityOrBlock args, Security selectedSecurity, bool isResetScrollValue = true)
		{
			// Kept so RefreshStockList can repeat this same server request when the favourites
			// change.
			this.requestArgs = args;
			// Setting Block swaps FetchSecurityList to the fetcher for that block, so it must come
			// before the fetch below.
			this.Block = args.Block;
			this.SelectedSecurity = selectedSecurity;
			var reply = await this.FetchSecurityList?.FetchSecurityList(args);
			if (reply.IsBad())
			{
				// On a bad reply only the favourites block empties its rows; other blocks keep
				// their previous rows while the scroll range drops to zero.
				if (this.Block.Equals(Blocks.my_favourite))
				{
					this.WatchList = new ObservableCollection<WatchSecurity>();
				}
				this.ScrollValue = 0;
				this.ScrollMaximum = 0;
				Logger.Warning("左侧列表请求空包", true);
				return;
			}
			this.SecurityList = reply.securities;// 左侧列表维护完整的数据集合为SecurityList

			// 判断本次是否需要转到选中位置
			if (this.SecurityList.Contains(selectedSecurity) & isResetScrollValue)
			{
				// The selected security's full-list index becomes ScrollValue, making it the top
				// visible row; RequestSecurities pulls the value back to ScrollMaximum when it
				// lies too near the end.
				this.ScrollValue = this.SecurityList.IndexOf(selectedSecurity);
			}
			// 滚动条上限
			this.ScrollMaximum = this.SecurityList.Count - this.ScrollViewportSize;

			// A hidden panel keeps the list and scroll position without fetching rows until
			// StartRefreshData calls RefreshStockList.
			if (this.isShow)
			{
				await RequestSecurities();
			}
		}


		/// <summary>
		/// 本地数据初始化（自选/自定义）
		/// </summary>
		/// <param name="securities">初始化的数据</param>
		/// <param name="block">块常量标识</param>
		/// <param name="selectedSecurity">当前选中的标的</param>
		/// <param name="isResetScrollValue">是否重置右侧数据滚动条，如果是，表示左侧列表跳转到选中的那一行</param>
		public void InitWatchList(List<Security> securities, Block block, Security selectedSecurity, bool isResetScrollValue = true)
		{
			this.Block = block;
			this.SecurityList = securities;
			this.SelectedSecurity = selectedSecurity;

			// 判断本次是否需要转到选中位置
			if (this.SecurityList.Contains(selectedSecurity) & isResetScrollValue)
			{
				this.ScrollValue = this.SecurityList.IndexOf(selectedSecurity);
			}
			// 滚动条上限
			this.ScrollMaximum = this.SecurityList.Count - this.ScrollViewportSize;

			if (this.isShow)
			{
				// Not awaited, so this overload returns before the rows have been fetched.
				RequestSecurities();
			}
		}

		/// <summary>
		/// 根据滚动条的值获取显示的数据
		/// </summary>
		public async Task RequestSecurities()
		{
			// A zero viewport (before the first size is known) or an empty list leaves
			// displaySecurityList and WatchList as they were.
			if (this.ScrollViewportSize <= 0 || this.SecurityList == null || this.SecurityList.Count == 0)
			{
				return;
			}

			// 滚动条超过上限，重置为上限
			if (this.ScrollValue > this.ScrollMaximum)
			{
				this.ScrollValue = this.ScrollMaximum;
			}
			// 数据不够一屏，整表显示
			this.displaySecurityList = ScrollViewportSize > SecurityList.Count ? SecurityList : SecurityList.GetRange((int)ScrollValue, (int)ScrollViewportSize);
			await RefreshWatchList(displaySecurityList);
			// Runs after the new slice is shown, so SelectedIndex points at the selected
			// security's row in it, or -1 if that security scrolled out.
			this.RefreshSelectedIndex();
		}

		/// <summary>
		/// PointerWheelChanged事件处理
		/// </summary>
		/// <param name="e">鼠标滚轮事件的参数</param>
		public void PointerWheelChangedHandler(PointerWheelEventArgs e)
		{
			// A maximum of 0 means the whole list already fits, so the wheel is ignored.
			if (this.ScrollMaximum == 0)
			{
				return;
			}
			double scrollV;
			// Page mode moves one full viewport per wheel step; otherwise it moves a fixed number
			// of rows.
			if (SystemConfig.Instance.VerticalScroll == EnumVerticalScroll.逐页)
			{
				scrollV = this.ScrollViewportSize;
			}
			else
			{
				scrollV = ScrollHelper.NormalScrollValue;
			}

			var d = ScrollHelper.CorrectDeltaY(e.Delta.Y);

			// The step is multiplied by the negated corrected delta. AddScrollValue receives
			// ScrollMaximum as its limit, and the slice is only requested again when it returns
			// true.
			scrollV *= -d;
			var sv = this.ScrollValue;

			if (ScrollHelper.AddScrollValue(ref sv, this.ScrollMaximum, scrollV))
			{
				this.ScrollValue = sv;
				this.RequestSecurities();
			}
		}

		/// <summary>
		/// 切换到上一个标的
		/// </summary>
		public void SelectPreviousSecurity()
		{
			if (this.displaySecurityList == null)
			{
				return;
			}
			// used is the position in the full list and display is the position in the visible
			// slice; the branches below depend on both.
			var used = this.SecurityList.IndexOf(SelectedSecurity);
			var display = this.displaySecurityList.IndexOf(SelectedSecurity);

			// 右侧面板只选中指定的标的，现在切换了决策树中的面板，新面板中不存在右侧选中的标的
			if (used == -1)
			{
				this.SetSelectedSecurityAndSelectedIndex(this.displaySecurityList.FirstOrDefault());
				return;
			}

			// The selection exists but is scrolled out of view: select the previous security, or
			// keep the current one if it is first, and scroll so it becomes the top row.
			if (display == -1)
			{
				// 列表中没有选中标的，使用决策树显示指定标的
				if (used == 0)
				{
					this.SetSelectedSecurityAndSelectedIndex(this.SelectedSecurity, true);
					return;
				}

				this.SetSelectedSecurityAndSelectedIndex(this.SecurityList[used - 1], true);
				return;
			}
			// The selection is on the top visible row: scroll up one row and select the previous
			// security, which the refreshed slice then shows at row 0.
			if (display == 0)
			{
				// At the top of the list there is no previous security, so nothing changes.
				if (ScrollValue == 0)
				{
					return;
				}
				this.ScrollValue--;
				this.SelectedSecurity = this.SecurityList[used - 1];
				this.RequestSecurities();
				return;
			}

			// The previous security is visible, so only the selection moves, with no scroll or
			// fetch.
			this.SetSelectedSecurityAndSelectedIndex(this.SecurityList[used - 1], false);
		}

		/// <summary>
		/// 切换到下一个标的
		/// </summary>
		public void SelectNextSecurity()
		{
			if (this.displaySecurityList == null)
			{
				return;
			}
			var used = this.SecurityList.IndexOf(SelectedSecurity);
			var display = this.displaySecurityList.IndexOf(SelectedSecurity);

			// 右侧面板只选中指定的标的，现在切换了决策树中的面板，新面板中不存在右侧选中的标的
			if (used == -1)
			{
				this.SetSelectedSecurityAndSelectedIndex(this.displaySecurityList.FirstOrDefault());
				return;
			}
			// This mirrors SelectPreviousSecurity, and the new selection is still scrolled to the
			// top row: full index 40 moves to 41 and ScrollValue becomes 41, clamped to
			// ScrollMaximum by RequestSecurities.
			if (display == -1)
			{
				// 列表中没有选中标的，使用决策树显示指定标的
				if (used == this.SecurityList.Count - 1)
				{
					this.SetSelectedSecurityAndSelectedIndex(this.SelectedSecurity, true);
					return;
				}

				this.SetSelectedSecurityAndSelectedIndex(this.SecurityList[used + 1], true);
				return;
			}
			// Example: with 11 visible rows, ScrollValue 5 and the selection on display row 10
			// (full index 15), ScrollValue becomes 6. The slice then covers 6 to 16, and index 16
			// sits on the bottom row.
			if (display == this.displaySecurityList.Count - 1)
			{
				// At ScrollMaximum the bottom row holds the list's last security, so nothing
				// changes.
				if (ScrollValue == this.ScrollMaximum)
				{
					return;
				}
				this.ScrollValue++;
				this.SelectedSecurity = this.SecurityList[used + 1];

				this.RequestSecurities();
				return;
			}

			this.SetSelectedSecurityAndSelectedIndex(this.SecurityList[used + 1], false);
		}

		/// <summary>
		/// 响应列表选中项切换
		/// </summary>
		public void WatchListSelectionChangedHandle(int index)
		{
			// A negative index (no row selected) is ignored, so the current security stays
			// selected.
			if (index < 0 || this.displaySecurityList == null || this.displaySecurityList.Count == 0)
			{
				return;
			}
			// Going through the SelectedSecurity property raises SecurityChangedNotifyEvent with
			// this view model as sender.
			this.SelectedSecurity = this.displaySecurityList.ElementAtOrDefault(index);
			this.SelectedIndex = index;
		}

		/// <summary>
		/// 响应键盘上下键事件
		/// </summary>
		/// <param name="args"></param>
		public void WatchListBoxOperationHandler(PersonalEventArgs args)
		{
			// Only key events tagged Left are handled; Up and Down map to the previous and next
			// security.
			if (args.TypeOption == EventTypeOption.Left)
			{
				if (args.Args is KeyEventArgs keyArgs)
				{
					if (keyArgs.Key == Key.Up)
					{
						SelectPreviousSecurity();
					}
					else if (keyArgs.Key == Key.Down)
					{
						SelectNextSecurity();
					}
				}
			}
		}

		/// <summary>
		/// 右侧数据列表的滚动条改变时，主动触发请求获取右侧显示数据
		/// </summary>
		/// <param name="args"></param>
		public void ScrollEventHandler(ScrollEventArgs args)
		{
			// ThumbTrack is not listed, so dragging the thumb fetches once, at EndScroll, and not
			// at each drag step.
			if (args.ScrollEventType == ScrollEventType.SmallDecrement ||
			args.ScrollEventType == ScrollEventType.SmallIncrement ||
			args.ScrollEventType == ScrollEventType.LargeDecrement ||
			args.ScrollEventType == ScrollEventType.LargeIncrement ||
			args.ScrollEventType == ScrollEventType.EndScroll)
			{
				this.RequestSecurities();
			}
		}

		/// <summary>
		/// 控件尺寸改变时，重新计算可见行数与行高，并刷新显示数据
		/// </summary>
		/// <param name="bounds">控件的新尺寸</param>
		public void BoundsChangedHandler(Rect bounds)
		{
			// Rows are nominally 57 high, so a 600-high control gives 600 / 57 = 10.5, rounded to
			// 11 rows. CalcRowOffset can change height through ref and returns offset;
			// RefreshWatchList gives the first offset rows rowHeight + 1 and the rest rowHeight.
			double height = 57;
			int count = (int)Math.Round(bounds.Height / height);
			// Setting the viewport also recomputes ScrollMaximum from the current list.
			this.ScrollViewportSize = count;
			this.offset = Formulas.CalcRowOffset(ref height, bounds.Height, count);
			this.rowHeight = height;
			this.RequestSecurities();
		}
		#endregion

		#region 聚态：启动/暂停 刷新板块列表
		/// <summary>
		/// As an async void command handler it has no caller to receive exceptions, so all of them
		/// are caught and logged here.
		/// </summary>
		public async void StartRefreshDataHandler()
		{
			try
			{
				this.isShow = true;

				await this.RefreshStockList();

				// Raises the current selection again so listeners pick it up when the panel
				// becomes visible.
				if (this.SelectedSecurity != null)
					this.SecurityChangedNotifyEvent?.Invoke(this, this.SelectedSecurity);
			}
			catch (Exception ex)
			{
				Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
			}
		}
		public void StopRefreshDataHandler()
		{
			this.isShow = false;
			// Hiding stops live updates, while WatchList keeps its last rows.
			ClearDataCachae();
		}
		#endregion

		#region 属性
		/// <summary>
		/// 左侧下拉列表框
		/// </summary>
		private ObservableCollection<WatchSecurity> watchList = new ObservableCollection<WatchSecurity>();
		public ObservableCollection<WatchSecurity> WatchList
		{
			get
			{
				return this.watchList;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref this.watchList, value);
			}
		}

		/// <summary>
		/// 当前选中的标的
		/// </summary>
		private Security selectedSecurity;
		public Security SelectedSecurity
		{
			get
			{
				return this.selectedSecurity;
			}
			set
			{
				// Setting the same security again raises nothing.
				if (value != this.selectedSecurity)
				{
					this.selectedSecurity = value;
					this.SecurityChangedNotifyEvent?.Invoke(this, value);
					// Each change also becomes the main view model's current security.
					MainController.Instance.MainViewModel.CurrentSecrity = value;
				}
			}
		}

		/// <summary>
		/// 证券列表
		/// </summary>
		private List<Security> securityList = new List<Security>();
		public List<Security> SecurityList
		{
			get { return this.securityList; }
			set
			{
				this.RaiseAndSetIfChanged(ref this.securityList, value);
			}
		}

		/// <summary>
		/// 板块标识
		/// </summary>		
		private Block block;
		public Block Block
		{
			get
			{
				return block;
			}
			set
			{
				// Only a different block replaces the fetcher; setting the same block again keeps
				// the existing instance.
				if (!value.Equals(this.block))
				{
					this.FetchSecurityList = FetchSecurityListFactory.Instance.GetIFetchSecurityList(value);
					this.block = value;
				}
			}
		}

		/// <summary>
		/// 右侧数据列表 滚动条的当前值 进度
		/// </summary>
		private double scrollValue;
		public double ScrollValue
		{
			get { return scrollValue; }
			set
			{
				// Negative values are stored as 0. There is no upper clamp here; RequestSecurities
				// applies ScrollMaximum.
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
		/// 视口 滚动条的可见区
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
				// Negative sizes are ignored. Example: 30 securities and a size of 11 give
				// ScrollMaximum 19, while 5 securities give -6, which the ScrollMaximum setter
				// raises to 0.
				if (value >= 0)
				{
					this.ScrollMaximum = this.SecurityList == null ? 0 : this.SecurityList.Count - value;
					scrollViewportSize = value;
					this.RaisePropertyChanged(nameof(ScrollViewportSize));
				}
			}
		}

		/// <summary>
		/// 右侧数据列表 滚动条的最大值 进度
		/// </summary>
		private double scrollMaximum;
		public double ScrollMaximum
		{
			get
			{
				return scrollMaximum;
			}
			// Convert.ToInt32 rounds to a whole row count (to even on .5) and Math.Max floors it
			// at 0, so the stored maximum is a non-negative integer.
			set
			{
				// 最大值为：数据总数-滚动条的可见区大小
				scrollMaximum = Math.Max(Convert.ToInt32(value), 0);
				this.RaisePropertyChanged(nameof(ScrollMaximum));
			}
		}

		/// <summary>
		/// RowHeight 行高
		/// </summary>
		private double rowHeight = 57;

		/// <summary>
		/// 选中位置的索引值，从0开始
		/// 默认值为-1，表示未选中
		/// </summary>
		private int selectedIndex = -1;
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				// A -1 from the list control is replaced by the selected security's row whenever
				// that security is in the slice, so clearing the control cannot drop a selection
				// that is still on screen.
				if (this.displaySecurityList != null)
				{
					int i = this.displaySecurityList.IndexOf(this.SelectedSecurity);
					if (value == -1 && i != -1)
					{
						this.selectedIndex = i;
						this.RaisePropertyChanged(nameof(SelectedIndex));
						return;
					}
				}
				this.selectedIndex = value;
				this.RaisePropertyChanged(nameof(SelectedIndex));
			}
		}
		#endregion

		#region 属性特征值
		/// <summary>
		/// The slice of SecurityList now shown; while it is null, the navigation methods do
		/// nothing.
		/// </summary>
		private List<Security> displaySecurityList = null;
		/// <summary>
		/// Chosen per block by the Block setter and used by the server overload of InitWatchList.
		/// </summary>
		private IFetchSecurityList FetchSecurityList;
		/// <summary>
		/// 记录上一次请求的参数(板块请求参数/根据标的查询板块参数)
		/// </summary>
		private FetchSecurityListBySecurityOrBlock requestArgs = null;
		public bool IsShow => this.isShow;
		#endregion

		#region 事件/命令
		/// <summary>
		/// 标的切换触发事件
		/// </summary>
		public event SecurityChangedNotifyDelegate SecurityChangedNotifyEvent;

		/// <summary>
		/// Number of leading rows drawn one unit taller, taken from CalcRowOffset in
		/// BoundsChangedHandler.
		/// </summary>
		private int offset;
		/// <summary>
		/// Each RefreshWatchList cancels and replaces the previous source. The token is checked
		/// before and after the fetch and again on the UI thread, so a refresh that has been
		/// replaced neither adds subscriptions nor assigns WatchList.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource; // 当左侧面板不断切换时，为避免WatchList的赋值错乱

		public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
		public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
		public ReactiveCommand<string, Unit> MarketChangedCommand { get; private set; }
		public ReactiveCommand<PersonalEventArgs, Unit> WatchListBoxOperationCommand { get; private set; }
		public ReactiveCommand<ScrollEventArgs, Unit> ScrollReactiveCommand { get; private set; }
		public ReactiveCommand<PointerWheelEventArgs, Unit> PointerWheelChangedCommand { get; private set; }
		public ReactiveCommand<int, Unit> WatchListSelectionChangedCommand { get; private set; }
		public ReactiveCommand<Rect, Unit> BoundsChangedCommand { get; private set; }
		#endregion

		#region 其他级私有方法
		/// <summary>
		/// 停止并清除行情推送订阅
		/// </summary>
		private void ClearDataCachae()
		{
			// Stop runs before Clear, so the jobs are stopped while the bag still holds them.
			this.pushJobs.Stop();
			this.pushJobs.Clear();
		}

		/// <summary>
		/// 用传入的列表，刷新面板左侧列表数据
		/// </summary>
		private async Task RefreshWatchList(List<Security> list)
		{
			if (list == null || list.Count == 0)
			{
				return;
			}

			// Cancelling first makes an earlier refresh that is still running drop its result at
			// its next token check.
			this.cancellationTokenSource?.Cancel();
			this.cancellationTokenSource?.Dispose();
			this.cancellationTokenSource = new CancellationTokenSource();
			var token = this.cancellationTokenSource.Token;

			try
			{
				// The fetch runs on a thread-pool task; only subscribing and assigning WatchList
				// go back to the UI thread.
				await Task.Run(async () =>
				{
					Logger.Info("Start RefreshWatchList", true);
					try
					{
						if (list == null || list.Count == 0)
						{
							if (block != null && block.Equals(Blocks.my_favourite) && MainController.Instance.SelfStock.CurrentSecuities.Count == 0)
							{
								this.WatchList.Clear();
							}
							return;
						}
						// Old subscriptions are dropped before new ones are made for this list.
						this.ClearDataCachae();

						token.ThrowIfCancellationRequested();

						var result = await FetchHelper.FetchWatchListData(list);

						token.ThrowIfCancellationRequested();
						if (result.Select(it => it.Security).ToList() == null)
						{
							return;
						}

						// Send priority runs this ahead of other queued UI work.
						await Dispatcher.UIThread.InvokeAsync(() =>
						{
							if (token.IsCancellationRequested)
							{
								return;
							}
							// Subscribes exactly the slice passed in; each returned job forwards
							// its pushes to WatchListPushed.
							var pushJobs = DataCenter.Current.SubscribeRealtimeV2(list, this.quoteFields);
							foreach (var pushJob in pushJobs)
							{
								pushJob.Pushed += this.WatchListPushed;
								this.pushJobs.Add(pushJob);
							}
							// Example: with offset 3 and rowHeight 54, rows get heights 55, 55,
							// 55, 54, 54 and so on.
							foreach (var item in result)
							{
								if (result.IndexOf(item) < offset)
								{
									item.RowHeight = rowHeight + 1;
								}
								else
								{
									item.RowHeight = rowHeight;
								}
							}
							// Replacing the whole collection raises one property change, not one
							// per row.
							this.WatchList = result;

						}, DispatcherPriority.Send);
					}
					catch (OperationCanceledException)
					{
						Logger.Info("RefreshWatchList is Canceled", true);
					}
					catch (ObjectDisposedException)
					{
						Logger.Info("RefreshWatchList is Canceled", true);
					}
					catch (Exception ex)
					{
						Logger.Error(ex.GetMessageAndStackTrace(), true);
					}
					Logger.Info("End RefreshWatchList", true);
				}, token);
			}
			catch (TaskCanceledException)
			{
				// If the token is cancelled before the task starts, the exception surfaces here
				// and not in the inner handlers.
				Logger.Info("RefreshWatchList is canceled", true);
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				Logger.Error(ex.GetMessageAndStackTrace(), true);
			}
		}

		/// <summary>
		/// 显示最新行情数据
		/// </summary>
		private void WatchListPushed(DataPushJob pushJob, DataResponse rsp_v2)
		{
			try
			{
				// Frames are decoded only when at least one changed security is in the visible
				// slice; pushes for rows scrolled away are discarded.
				if (rsp_v2 is DataResponseV2 frame && frame.AsPushChanged().Keys.Any(item => this.displaySecurityList.Contains(item)))
				{
					var reply = new GenericSubscribePushData(frame, this.quoteFields);

					Dispatcher.UIThread.InvokeAsync(() =>
					{
						foreach (var one in reply.data)
						{
							if (one.ContainsKey(QuoteFields.full_code))
							{
								string fullCode = one[QuoteFields.full_code].ValueAsString();
								// Rows are matched by the security's string form against the
								// pushed full_code.
								var finding = this.WatchList.FirstOrDefault(item => item.Security.ToString() == fullCode);
								if (finding != null)
								{
									// Prices keep the decimal precision that the profile gives for
									// this security.
									var dec = collection_profile.GetCodeDecimal(finding.Security);
									if (one.TryGetValue(QuoteFields.latest, out var latest))
									{
										// Only fields present in this push are updated; the others
										// keep their values.
										finding.Latest = new Price(latest.ValueAsDouble(), dec);
									}
									if (one.TryGetValue(QuoteFields.rise_amount, out var riseAmount))
									{
										finding.Rise = new Price(riseAmount.ValueAsDouble(), dec);
									}
									if (one.TryGetValue(QuoteFields.rise_percentage, out var riseP))
									{
										finding.RisePercentage = riseP.ValueAsDouble();
									}
								}
							}
						}
					}, DispatcherPriority.Send);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				Logger.Error(ex.GetMessageAndStackTrace(), true);
			}
		}

		/// <summary>
		/// 切换市场时，若当前显示列表中有该市场的标的，重新刷新数据
		/// </summary>
		private void MarketChangedHandler(string market)
		{
			if (this.displaySecurityList == null || this.displaySecurityList.Count == 0) return;
			// Matches the first visible security whose market text contains the given string.
			var first = this.displaySecurityList.FirstOrDefault(it => it.Market.ToString().IndexOf(market) >= 0);
			// When a match passes both checks, the whole visible slice is fetched and subscribed
			// again; the task is not awaited.
			if (!first.IsBad() && !first.IsBadSecurity())
			{
				this.RefreshWatchList(this.displaySecurityList);
			}
		}

		// 区别于板块切换，只切换选中索引，请求当前板块数据
		public void SetSelectedSecurityAndSelectedIndex(Security security, bool isSelectedMosttop = false, object sender = null)
		{
			// Writes the field directly instead of the property, so the event carries the given
			// sender.
			if (this.selectedSecurity != security)
			{
				this.selectedSecurity = security;
				this.SecurityChangedNotifyEvent?.Invoke(sender, security);
				MainController.Instance.MainViewModel.CurrentSecrity = security;
			}

			if (this.SecurityList == null)
			{
				return;
			}

			// 如果选中的标的在最上面被看到，不管是按键滚动还是点击最上面的代码
			if (isSelectedMosttop)
			{
				// 存储当前的选中位置
				var index = this.SecurityList.IndexOf(this.SelectedSecurity);
				// A security that is not in the list leaves the scroll position alone.
				if (index >= 0)
				{
					this.ScrollValue = index;
				}

				// A hidden panel defers the jump: RefreshStockList passes the flag to
				// InitWatchList on the next show and then clears it.
				if (isShow)
				{
					this.RequestSecurities();
				}
				else
				{
					this.isResetScrollValueOnece = true;
				}
			}
			else
			{
				// Without a jump to the top, only the highlighted row is synced to the current
				// slice.
				this.RefreshSelectedIndex();
			}
		}

		/// <summary>
		/// 订阅自选股数据响应
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private async void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
		{
			try
			{
				// RefreshStockList only acts while the panel is shown.
				await this.RefreshStockList();
			}
			catch (Exception ex)
			{
				Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
			}
		}

		/// <summary>
		/// 设置滚动条跳转的时候，同步右侧数据的选中索引值，非右侧数据列表的方式切换时
		/// </summary>
		private void RefreshSelectedIndex()
		{
			// 只有板块下的标的数据，负责左侧列表的选中适配
			if (this.displaySecurityList != null)
			{
				// IndexOf gives -1 when the selection is outside the slice, and the SelectedIndex
				// setter keeps -1 because the security is not visible.
				this.SelectedIndex = this.displaySecurityList.IndexOf(this.SelectedSecurity);
			}
		}

		/// <summary>
		/// 当上一层级主动更新改变View层级的数据
		/// </summary>
		/// <returns></returns>
		private async Task RefreshStockList()
		{
			if (this.isShow)
			{
				// Favourites reload their whole list: through the stored server request when one
				// exists, otherwise from the local favourites.
				if (this.Block != null && this.Block.Equals(Blocks.my_favourite))
				{
					if (this.requestArgs != null)
					{
						await this.InitWatchList(this.requestArgs, this.SelectedSecurity, this.isResetScrollValueOnece);
					}
					else
					{
						var list = MainController.Instance.SelfStock.CurrentSecuities;
						// Not awaited; the local overload starts its own unawaited slice request.
						this.InitWatchList(list, Blocks.my_favourite, this.SelectedSecurity, this.isResetScrollValueOnece);
						// An emptied favourites list is cleared here because RequestSecurities
						// returns early on an empty list and would otherwise leave the old rows.
						if (list.Count == 0)
						{
							this.WatchList.Clear();
						}
					}
				}
				else
				{
					// Other blocks keep their list and only fetch the visible slice again.
					await this.RequestSecurities();
				}
				// 界面隐藏到显示时，右侧面板应该维持上一次的数据滚动条位置，不应该在任意数据刷新时让左侧列表跳转到选中的那一行
				this.isResetScrollValueOnece = false;
			}
		}
		#endregion
	}
}
