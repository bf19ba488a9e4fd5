/*
 * Builds the view model for a market overview page: two mini index charts, four ranking grids over
 * Blocks.sh_sz_a, a sector grid linked to a member-stock grid, and grids for limit-up and broken
 * limit-up stocks. The constructor creates every child view model and seeds each grid with its
 * column set, block, sort field and grid type. It then wires ReactiveUI commands that the view
 * calls for chart hover, double tap, tag clicks and tab or block selection. Selecting a row in the
 * sector grid pushes that security into the member grid, so the two stay in step. Running the
 * refresh command sets default chart indices if none is set and sends usage events naming the
 * current charts and blocks.
 */
using System.Reactive;
using System.Security.AccessControl;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Util.Extensions;
using DrabeTia.Widgets;
using ReactiveUI;

namespace DrabeTia.Page.ViewModels;

/// <summary>
/// 沪深全景ViewModel
/// </summary>
public class HsPanoramaPageViewModel : ViewModelBase
{
    /// <summary>
    /// 左图
    /// </summary>
    private const string LEFTCHARTGRID = "LeftChartGrid";

    /// <summary>
    /// 右图
    /// </summary>
    private const string RIGHTCHARTGRID = "RightChartGrid";

    /// <summary>
    /// 沪深大小盘
    /// </summary>
    private readonly Dictionary<Security, string> cbasSecurityName = new()
    {
        { new Security("USHI1A0001"), "上证指数" },
        { new Security("USZI399001"), "深证成指" },
        { new Security("USZI399006"), "创业板指" },
        { new Security("USZI399300"), "沪深300" },
        { new Security("UIFFIFLX0"), "沪深当月" }
    };

    /// <summary>
    /// 沪深专业指数板块
    /// </summary>
    private Block shszCurrentBlock = Blocks.jalsavan_hszs_bk;

    /// <summary>
    /// 涨停总榜板块
    /// </summary>
    private Block ztzbCurrentBlock = Blocks.MarketView_ZTGG;

    /// <summary>
    /// 涨停总榜当前选中Index
    /// </summary>
    private int ztzbSelectedIndex;

    /// <summary>
    /// 涨停数据显示的表格header
    /// </summary>
    private readonly List<DataField> ztggDataFields = new()
    {
        new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width = 50 },
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140 },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90 },
        new DataField { Field = QuoteFields.RiseLimitState, TextAlignment = "Left", Width = 110 },
        new DataField { Field = QuoteFields.RiseLimitType, TextAlignment = "Left", Width = 110, DisplayName = "涨停类型" },
        new DataField { Field = IwencaiField.from_ui_text("涨停原因"), TextAlignment = "Left", Width = 110 },
        new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
        new DataField { Field = IwencaiField.from_ui_text("首次涨停时间"), TextAlignment = "Left", Width = 110 },
        new DataField { Field = IwencaiField.from_ui_text("最终涨停时间"), TextAlignment = "Left", Width = 110 },
    };

    /// <summary>
    /// 炸板财富显示的表格header
    /// </summary>
    private readonly List<DataField> zbggDataFields = new()
    {
        new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width = 50 },
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140 },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90 },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 90, DisplayName = "现价" },
        new DataField { Field = IwencaiField.from_ui_text("首次涨停时间"), TextAlignment = "Left", Width = 110 },
        new DataField { Field = QuoteFields.industry, TextAlignment = "Right", Width = 90 },
        new DataField { Field = IwencaiField.from_ui_text("涨停开板次数"), TextAlignment = "Right", Width = 110 },
        new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
        new DataField { Field = QuoteFields.DDE, TextAlignment = "Right", Width = 90 },
    };

    /// <summary>
    /// 专业指数用表格header
    /// </summary>
    private readonly List<DataField> blockDataGridDisplayFields = new()
    {
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140 },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90 },
        new DataField { Field = QuoteFields.rise_limit_count, TextAlignment = "Right", DisplayName = "涨停数", Width = 90 },
        new DataField { Field = QuoteFields.NCZJ, TextAlignment = "Right", Width = 90 },
        new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
        new DataField { Field = QuoteFields.BLOCK_DDE, TextAlignment = "Right", DisplayName = "主力净量", Width = 110 },
    };

    /// <summary>
    /// 专业指数成分股用表格header
    /// </summary>
    private readonly List<DataField> detailedDataGridDisplayFields = new()
    {
        new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 90 },
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140 },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 90, DisplayName = "现价" },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90 },
        new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
        new DataField { Field = QuoteFields.RiseLimitState, TextAlignment = "Left", Width = 110 },
        new DataField { Field = QuoteFields.RiseLimitType, TextAlignment = "Left", Width = 110, DisplayName = "涨停类型" },
    };

    /// <summary>
    /// 涨幅排行表格header
    /// </summary>
    private readonly List<DataField> risePercentageRankDisplayFields = new()
    {
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = WidthUnitType.Star },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", WidthType = WidthUnitType.Star, DisplayName = "现价" },
        new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", WidthType = WidthUnitType.Star },
    };

    /// <summary>
    /// 主力排行表格header
    /// </summary>
    private readonly List<DataField> dDERankDisplayFields = new()
    {
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = WidthUnitType.Star },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", WidthType = WidthUnitType.Star, DisplayName = "现价" },
        new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", WidthType = WidthUnitType.Star  },
    };

    /// <summary>
    /// 分钟涨幅榜表格header
    /// </summary>
    private readonly List<DataField> minuteIncreaseRankDisplayFields = new()
    {
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = WidthUnitType.Star },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", WidthType = WidthUnitType.Star, DisplayName = "现价" },
        new DataField { Field = QuoteFields.BLOCK_ACCER, TextAlignment = "Right", WidthType = WidthUnitType.Star },
    };

    /// <summary>
    /// 成交额排行表格header
    /// </summary>
    private readonly List<DataField> turnoverRankDisplayFields = new()
    {
        new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = WidthUnitType.Star },
        new DataField { Field = QuoteFields.latest, TextAlignment = "Right", WidthType = WidthUnitType.Star, DisplayName = "现价" },
        new DataField { Field = QuoteFields.transaction_amount, TextAlignment = "Right", WidthType = WidthUnitType.Star },
    };

    /// <summary>
    /// Takes no arguments; the page state starts from the field initialisers, such as the sector
    /// block jalsavan_hszs_bk and the limit-up block MarketView_ZTGG.
    /// </summary>
    public HsPanoramaPageViewModel()
    {
        // Child view models are built first, so every target a command handler touches already
        // exists when the commands are wired.
        InitViewModel();
        // Commands only bind the handler methods here; nothing runs until the view executes them.
        InitCommand();
    }

    /// <summary>
    /// 初始化viewmodel
    /// </summary>
    private void InitViewModel()
    {
        // Both charts run in mini mode. No security is set here; StartRefreshData supplies a
        // default index when the chart's security is still bad.
        this.LeftChartAndCrossLineMaskViewModel = new ()
        {
            IsMiniChart = true
        };

        this.RightChartAndCrossLineMaskViewModel = new ()
        {
            IsMiniChart = true
        };

        // Each ranking grid takes its column list, source block, sort field, grid type and sort
        // order. This one ranks all Shanghai and Shenzhen A shares by rise percentage, highest
        // first.
        this.RankGridViewModelByRisePercentage = new ();
        this.RankGridViewModelByRisePercentage.InitData(risePercentageRankDisplayFields, Blocks.sh_sz_a, QuoteFields.rise_percentage, GRID_TYPE.GRID_TYPE_ZF3, SortOrder.Desc);

        // This grid ranks the same A-share block by DDE_MONEY, descending, and shows that value as
        // its third column.
        this.RankGridViewModelByDDE = new ();
        this.RankGridViewModelByDDE.InitData(dDERankDisplayFields, Blocks.sh_sz_a, QuoteFields.DDE_MONEY, GRID_TYPE.GRID_TYPE_ZLSC, SortOrder.Desc);

        // This grid sorts by BLOCK_ACCER, descending, and shows it beside name and latest price.
        this.RankGridViewModelByMinuteIncrease = new ();
        this.RankGridViewModelByMinuteIncrease.InitData(minuteIncreaseRankDisplayFields, Blocks.sh_sz_a, QuoteFields.BLOCK_ACCER, GRID_TYPE.GRID_TYPE_FZF, SortOrder.Desc);

        // This grid ranks by transaction_amount, descending. All four ranking grids use star
        // widths, so their three columns share the available width.
        this.RankGridViewModelByTurnover = new ();
        this.RankGridViewModelByTurnover.InitData(turnoverRankDisplayFields, Blocks.sh_sz_a, QuoteFields.transaction_amount, GRID_TYPE.GRID_TYPE_CJE, SortOrder.Desc);

        // The sector grid starts on shszCurrentBlock, which is jalsavan_hszs_bk until
        // SetShszCurrentBlock changes it.
        this.BlockDataGridViewModel = new ();
        this.BlockDataGridViewModel.InitData(blockDataGridDisplayFields, shszCurrentBlock, QuoteFields.rise_percentage, GRID_TYPE.GRID_TYPE_SZBK, SortOrder.Desc);
        // Selecting a row in the sector grid raises this event with the chosen security, which
        // drives the member-stock grid below.
        this.BlockDataGridViewModel.SelectionSecurityChangedNotify += BlockDataGridViewModel_SelectionSecurityChangedNotify;

        // The member grid starts on Blocks.industry_type and then follows whatever security the
        // sector grid reports through RequestLinkSecurity.
        this.DetailedSecurityDataGridViewModel = new ();
        this.DetailedSecurityDataGridViewModel.InitData(detailedDataGridDisplayFields, Blocks.industry_type, QuoteFields.rise_percentage, GRID_TYPE.GRID_TYPE_SZCFG, SortOrder.Desc);

        // The limit-up grid is always created on MarketView_ZTGG with the ztgg columns, whatever
        // block ztzbCurrentBlock holds later.
        this.ZtSecurityDataGridViewModel = new ();
        this.ZtSecurityDataGridViewModel.InitData(ztggDataFields, Blocks.MarketView_ZTGG, QuoteFields.rise_percentage, GRID_TYPE.GRID_TYPE_ZTZB, SortOrder.Desc);

        // The broken limit-up grid uses MarketView_ZBGG and its own column set, again sorted by
        // rise percentage, descending.
        this.ZbSecurityDataGridViewModel = new ();
        this.ZbSecurityDataGridViewModel.InitData(zbggDataFields, Blocks.MarketView_ZBGG, QuoteFields.rise_percentage, GRID_TYPE.GRID_TYPE_ZBGG, SortOrder.Desc);
    }

    /// <summary>
    /// 注册命令
    /// </summary>
    private void InitCommand()
    {
        // The view passes the grid's name as a string, and the handlers compare it against
        // LEFTCHARTGRID and RIGHTCHARTGRID.
        this.ChartGridPointerLeaveCommand = ReactiveCommand.Create<string>(ChartGridPointerLeave);

        this.ChartGridPointerEnterCommand = ReactiveCommand.Create<string>(ChartGridPointerEnter);

        // ReactiveCommand.Create wraps the async void handler, so the command finishes at the
        // handler's first await, before the security switch completes; failures are caught and
        // logged inside the handler.
        this.ChartGridDoubleTappedCommand = ReactiveCommand.Create<string>(ChartGridDoubleTapped);

        this.ChartPrivotecTagButtonClickCommand = ReactiveCommand.Create<PrivotecTagButtonClickHandlerArgs>(ChartPrivotecTagButtonClick);

        // The index is stored for binding only; nothing else in this class reads it.
        this.SetZtzbSelectedIndexCommand = ReactiveCommand.Create<int>(SetZtzbSelectedIndex);

        this.SetZtzbCurrentBlockCommand = ReactiveCommand.Create<Block>(SetZtzbCurrentBlock);

        this.SetShszCurrentBlockCommand = ReactiveCommand.Create<Block>(SetShszCurrentBlock);

        // The view executes this command to show the page and log usage; the grids and charts are
        // not reloaded here.
        this.SelfRefershDataCommand = ReactiveCommand.Create(StartRefreshData);
    }

    /// <summary>
    /// 专业指数选中行发生变更事件
    /// </summary>
    private void BlockDataGridViewModel_SelectionSecurityChangedNotify(Security sec)
    {
        // The sector row's security becomes the member grid's link, so the member grid shows the
        // stocks of the chosen sector.
        this.DetailedSecurityDataGridViewModel.RequestLinkSecurity = sec;
    }

    /// <summary>
    /// 图表上的mask，右上角和右下角鼠标离开图标的事件
    /// </summary>
    /// <param name="gridName"></param>
    private void ChartGridPointerLeave(string gridName)
    {
        // A null or empty name is ignored, and so is any name matching neither constant, so both
        // float windows keep their state.
        if (string.IsNullOrEmpty(gridName))
            return;

        // Hiding the float window on leave pairs with ChartGridPointerEnter showing it, so only
        // the hovered chart shows its window.
        if (gridName == LEFTCHARTGRID)
            this.LeftChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
        else if (gridName == RIGHTCHARTGRID)
            this.RightChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
    }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标进入图表的事件
    /// </summary>
    /// <param name="gridName"></param>
    private void ChartGridPointerEnter(string gridName)
    {
        // Same guard as ChartGridPointerLeave: unknown or empty grid names change nothing.
        if (string.IsNullOrEmpty(gridName))
            return;

        if (gridName == LEFTCHARTGRID)
            this.LeftChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
        else if (gridName == RIGHTCHARTGRID)
            this.RightChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
    }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标在图表上双击事件
    /// </summary>
    /// <param name="gridName"></param>
    private async void ChartGridDoubleTapped(string gridName)
    {
        // The whole body sits in try/catch because an async void method has no caller that could
        // observe an exception.
        try
        {
            if (string.IsNullOrEmpty(gridName))
                return;

            // BadSecurity is the sentinel for an unrecognised grid name, which the check below
            // turns into an early return.
            var sec = Security.BadSecurity;

            if (gridName == LEFTCHARTGRID)
                sec = this.LeftChartAndCrossLineMaskViewModel.Security;
            else if (gridName == RIGHTCHARTGRID)
                sec = this.RightChartAndCrossLineMaskViewModel.Security;

            // A chart whose security is still bad, for example before StartRefreshData set a
            // default, does not trigger navigation.
            if (sec.IsBadSecurity()) return;

            // The switch is awaited before NavigateTo, so the target page opens with the
            // double-tapped index already selected.
            await MainController.Instance.SwitchSecurity(sec);
            MainController.Instance.NavigateTo(1);
        }
        catch (Exception ex)
        {
            // The message and stack trace are logged as a warning; the exception is not rethrown.
            Logger.Warning($"{ex.Message}{ex.StackTrace}", true);
        }
    }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标图表上提示标签按钮的点击事件
    /// </summary>
    private void ChartPrivotecTagButtonClick(PrivotecTagButtonClickHandlerArgs args)
    {
        // A null args object, an empty panel name or a bad security leaves both charts unchanged.
        if (args == null || string.IsNullOrEmpty(args.PanelName) || args.Security.IsBad())
            return;

        // Only this exact panel name targets the right chart; any other non-empty name changes the
        // left chart.
        if (args.PanelName == "RightChartPrivotecTagPanel")
            this.RightChartAndCrossLineMaskViewModel.Security = args.Security;
        else
            this.LeftChartAndCrossLineMaskViewModel.Security = args.Security;
    }

    /// <summary>
    /// 设置涨停总榜当前选中Index
    /// </summary>
    private void SetZtzbSelectedIndex(int index)
    {
        // Goes through the property so the bound view gets a change notification.
        this.ZtzbSelectedIndex = index;
    }

    /// <summary>
    /// 设置涨停总榜时间Block
    /// </summary>
    /// <param name="ztzbCurrentBlock"></param>
    private void SetZtzbCurrentBlock(Block ztzbCurrentBlock)
    {
        // Only updates the property and raises its change notification for the view.
        this.ZtzbCurrentBlock = ztzbCurrentBlock;
    }

    /// <summary>
    /// 设置沪深专业指数Block
    /// </summary>
    private void SetShszCurrentBlock(Block shszCurrentBlock)
    {
        // The property is set first so the view sees the new selection. The same block then goes
        // to the sector grid as RequestBlock, so its rows follow the chosen set.
        this.ShszCurrentBlock = shszCurrentBlock;
        // The member grid keeps its last linked security until a new row is selected in the sector
        // grid.
        this.BlockDataGridViewModel.RequestBlock = shszCurrentBlock;
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    private void StartRefreshData()
    {
        // Defaults the left chart to USHI1A0001, listed in cbasSecurityName as 上证指数, only when no
        // valid security is set. A user's earlier choice survives repeated refreshes.
        if (this.LeftChartAndCrossLineMaskViewModel.Security.IsBad())
            this.LeftChartAndCrossLineMaskViewModel.Security = new Security("USHI1A0001");

        // Defaults the right chart to USZI399001, named 深证成指 in cbasSecurityName.
        if (this.RightChartAndCrossLineMaskViewModel.Security.IsBad())
            this.RightChartAndCrossLineMaskViewModel.Security = new Security("USZI399001");

        // Records a page-show event before the per-element click actions below.
        PrivotecCbas.Current.SendShow("沪深全景页");

        // The event label comes from cbasSecurityName by the chart's current security. The
        // Dictionary indexer throws KeyNotFoundException if that security does not equal one of
        // the five keys, for example a stock chosen through a tag button.
        PrivotecCbas.Current.SendAction(
            CbasKeyInput.NoneKey,
            CbasMouseInput.LeftButtonDown,
            "沪深全景页", cbasSecurityName[this.LeftChartAndCrossLineMaskViewModel.Security]);

        // Same lookup for the right chart: after the default step it holds USZI399001 unless a tag
        // click or other code changed it.
        PrivotecCbas.Current.SendAction(
            CbasKeyInput.NoneKey,
            CbasMouseInput.LeftButtonDown,
            "沪深全景页", cbasSecurityName[this.RightChartAndCrossLineMaskViewModel.Security]);

        // Logs the current sector block's name from the backing field, which always holds the same
        // value as ShszCurrentBlock.
        PrivotecCbas.Current.SendAction(
            CbasKeyInput.NoneKey,
            CbasMouseInput.LeftButtonDown,
            "沪深全景页", this.shszCurrentBlock.name);

        // Logs the current limit-up block's name, which SetZtzbCurrentBlockCommand may have
        // changed from MarketView_ZTGG.
        PrivotecCbas.Current.SendAction(
            CbasKeyInput.NoneKey,
            CbasMouseInput.LeftButtonDown,
            "沪深全景页", this.ztzbCurrentBlock.name);
    }


    #region Property

    /// <summary>
    /// 涨停总榜当前选中Index
    /// </summary>
    public int ZtzbSelectedIndex
    {
        get => ztzbSelectedIndex;
        // RaiseAndSetIfChanged raises PropertyChanged only when the new index differs, so setting
        // the same tab again notifies nobody.
        set => this.RaiseAndSetIfChanged(ref ztzbSelectedIndex, value);
    }

    /// <summary>
    /// 沪深专业指数Block
    /// </summary>
    public Block ShszCurrentBlock
    {
        get => shszCurrentBlock;
        // Both SetShszCurrentBlock and direct bindings write through here. An equal block raises
        // no notification, but SetShszCurrentBlock still passes it on to the grid.
        set => this.RaiseAndSetIfChanged(ref shszCurrentBlock, value);
    }

    /// <summary>
    /// 涨停总榜Block
    /// </summary>
    public Block ZtzbCurrentBlock
    {
        get => ztzbCurrentBlock;
        // Written only by SetZtzbCurrentBlock within this class; StartRefreshData reads the
        // backing field when it logs usage.
        set => this.RaiseAndSetIfChanged(ref ztzbCurrentBlock, value);
    }

    #endregion

    #region Command Property

    /// <summary>
    /// 图表上的mask，右上角和右下角鼠标离开图标的事件
    /// </summary>
    public ReactiveCommand<string, Unit> ChartGridPointerLeaveCommand { get; private set; }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标进入图表的事件
    /// </summary>
    public ReactiveCommand<string, Unit> ChartGridPointerEnterCommand { get; private set; }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标在图表上移动的事件
    /// </summary>
    public ReactiveCommand<MouseMoveHandlerArgs, Unit> ChartGridPointerMoveCommand { get; private set; }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标在图表上双击事件
    /// </summary>
    public ReactiveCommand<string, Unit> ChartGridDoubleTappedCommand { get; private set; }

    /// <summary>
    /// 图表上的mask，右上角和右下鼠标图表上提示标签按钮的点击事件
    /// </summary>
    public ReactiveCommand<PrivotecTagButtonClickHandlerArgs, Unit> ChartPrivotecTagButtonClickCommand { get; private set; }

    /// <summary>
    /// 设置涨停总榜当前选中Index
    /// </summary>
    public ReactiveCommand<int, Unit> SetZtzbSelectedIndexCommand { get; private set; }

    /// <summary>
    /// 设置涨停总榜Block
    /// </summary>
    public ReactiveCommand<Block, Unit> SetZtzbCurrentBlockCommand { get; private set; }

    /// <summary>
    /// 设置沪深专业指数Block
    /// </summary>
    public ReactiveCommand<Block, Unit> SetShszCurrentBlockCommand { get; private set; }

    /// <summary>
    /// 请求数据
    /// </summary>
    public ReactiveCommand<Unit, Unit> SelfRefershDataCommand { get; private set; }

    #endregion

    #region ViewModel Property

    /// <summary>
    /// 左图表和鼠标移动物理视图结合体
    /// </summary>
    public ChartAndCrossLineMaskViewModel LeftChartAndCrossLineMaskViewModel { get; private set; }

    /// <summary>
    /// 右图表和鼠标移动物理视图结合体
    /// </summary>
    public ChartAndCrossLineMaskViewModel RightChartAndCrossLineMaskViewModel { get; private set; }

    /// <summary>
    /// 涨幅排行Grid ViewModel
    /// </summary>
    public SecurityGridViewModel RankGridViewModelByRisePercentage { get; private set; }

    /// <summary>
    /// 主力排行Grid ViewModel
    /// </summary>
    public SecurityGridViewModel RankGridViewModelByDDE { get; private set; }

    /// <summary>
    /// 分钟涨幅榜Grid ViewModel
    /// </summary>
    public SecurityGridViewModel RankGridViewModelByMinuteIncrease { get; private set; }

    /// <summary>
    /// 成交额排行Grid ViewModel
    /// </summary>
    public SecurityGridViewModel RankGridViewModelByTurnover { get; private set; }

    /// <summary>
    /// 专业指数表格ViewModel
    /// </summary>
    public SecurityGridViewModel BlockDataGridViewModel { get; private set; }

    /// <summary>
    /// 专业指数成分股详情表格ViewModel
    /// </summary>
    public SecurityGridViewModel DetailedSecurityDataGridViewModel { get; private set; }

    /// <summary>
    /// 涨停总榜详情表格ViewModel
    /// </summary>
    public SecurityGridViewModel ZtSecurityDataGridViewModel { get; private set; }

    /// <summary>
    /// 炸板财富详情表格ViewModel
    /// </summary>
    public SecurityGridViewModel ZbSecurityDataGridViewModel { get; private set; }

    #endregion

}
