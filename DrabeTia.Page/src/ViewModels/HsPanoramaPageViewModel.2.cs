/*
 * Drives a market overview page made of two mini charts and eight SecurityGridViewModel grids, all
 * created in the constructor before the commands are built. The four rank grids and the block,
 * detail, zt and zb grids each get their own column list, block, sort key and grid type. Selecting
 * a row in the block grid pushes that security into the detail grid as its RequestLinkSecurity.
 * View commands toggle chart float windows, swap chart securities, open a chart's security on
 * double tap and switch the current blocks. SelfRefershDataCommand fills in default chart
 * securities and then reports the page and the current selections through PrivotecCbas.Current.
 */
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Util.Extensions;
using ReactiveUI;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reactive;
using System.Runtime.CompilerServices;

namespace DrabeTia.Page.ViewModels
{
    public class HsPanoramaPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Grid names that the view passes as the command parameter. The pointer and double-tap
        /// handlers compare against them with ordinal string equality, so any other name is
        /// ignored.
        /// </summary>
        private const string LEFTCHARTGRID = "LeftChartGrid";
        private const string RIGHTCHARTGRID = "RightChartGrid";



        #region 构建视图模型

        /// <summary>
        /// Both steps finish inside the constructor, so every child view model and command is
        /// assigned before a view can bind. The commands touch the child view models only when they
        /// execute, not when they are created.
        /// </summary>
        public HsPanoramaPageViewModel()
        {
            InitViewModel();
            InitCommand();
        }

        /// <summary>
        /// Field initializers have already run when the constructor calls this, so every column
        /// list and shszCurrentBlock hold their declared values when they are passed to InitData.
        /// </summary>
        private void InitViewModel()
        {
            // This method never sets either chart's Security. StartRefreshData assigns a default
            // when it finds one bad.
            this.LeftChartAndCrossLineMaskViewModel = new ChartAndCrossLineMaskViewModel()
            {
                IsMiniChart = true
            };

            this.RightChartAndCrossLineMaskViewModel = new ChartAndCrossLineMaskViewModel()
            {
                IsMiniChart = true
            };


            // The four rank grids share the sh_sz_a block and PositiveOrder and differ only in
            // column list, sort key and grid type. Each sort key is also the third column of its
            // list; for example, the DDE grid sorts by DDE_MONEY and shows name, 现价 and DDE_MONEY.
            this.RankGridViewModelByRisePercentage = new SecurityGridViewModel();
            this.RankGridViewModelByRisePercentage.InitData(
                this.risePercentageRankDisplayFields,
                Blocks.sh_sz_a,
                QuoteFields.rise_percentage,
                GRID_TYPE.sort_rise_min,
                SortOrder.PositiveOrder);

            this.RankGridViewModelByDDE = new SecurityGridViewModel();
            this.RankGridViewModelByDDE.InitData(
                dDERankDisplayFields,
                Blocks.sh_sz_a,
                QuoteFields.DDE_MONEY,
                GRID_TYPE.sort_dde_min,
                SortOrder.PositiveOrder);

            this.RankGridViewModelByMinuteIncrease = new SecurityGridViewModel();
            this.RankGridViewModelByMinuteIncrease.InitData(
                minuteIncreaseRankDisplayFields,
                Blocks.sh_sz_a,
                QuoteFields.BLOCK_ACCER,
                GRID_TYPE.sort_accer_min,
                SortOrder.PositiveOrder);

            this.RankGridViewModelByTurnover = new SecurityGridViewModel();
            this.RankGridViewModelByTurnover.InitData(
                turnoverRankDisplayFields,
                Blocks.sh_sz_a,
                QuoteFields.transaction_amount,
                GRID_TYPE.sort_transaction_amount_min,
                SortOrder.PositiveOrder);

            // The block grid starts on shszCurrentBlock, which is Blocks.jalsavan_hszs_bk at
            // construction. Later changes arrive through SetShszCurrentBlock, which sets
            // RequestBlock on this same grid.
            this.BlockDataGridViewModel = new SecurityGridViewModel();
            this.BlockDataGridViewModel.InitData(
                blockDataGridDisplayFields,
                this.shszCurrentBlock,
                QuoteFields.rise_percentage,
                GRID_TYPE.block_data_hszs,
                SortOrder.PositiveOrder);
            // This subscription is the only link between the two grids in this class: a selection
            // in the block grid becomes the detail grid's RequestLinkSecurity.
            this.BlockDataGridViewModel.SelectionSecurityChangedNotify += this.BlockDataGridViewModel_SelectionSecurityChangedNotify;

            // The detail grid starts on Blocks.industry_type and then receives the block grid's
            // selected security through RequestLinkSecurity.
            this.DetailedSecurityDataGridViewModel = new SecurityGridViewModel();
            this.DetailedSecurityDataGridViewModel.InitData(
                detailedDataGridDisplayFields,
                Blocks.industry_type,
                QuoteFields.rise_percentage,
                GRID_TYPE.security_group_data_hszs,
                SortOrder.PositiveOrder);

            // The zt and zb grids are each fixed to one block, MarketView_ZTGG and
            // MarketView_ZBGG. ZtzbSelectedIndex and ZtzbCurrentBlock are never passed to either
            // grid by this class.
            this.ZtSecurityDataGridViewModel = new SecurityGridViewModel();
            this.ZtSecurityDataGridViewModel.InitData(
                ztggDataFields,
                Blocks.MarketView_ZTGG,
                QuoteFields.rise_percentage,
                GRID_TYPE.block_data_ztgg,
                SortOrder.PositiveOrder);

            this.ZbSecurityDataGridViewModel = new SecurityGridViewModel();
            this.ZbSecurityDataGridViewModel.InitData(
                zbggDataFields,
                Blocks.MarketView_ZBGG,
                QuoteFields.rise_percentage,
                GRID_TYPE.block_data_zbgg,
                SortOrder.PositiveOrder);
        }


        /// <summary>
        /// Labels that StartRefreshData sends for the two chart securities, keyed by Security. Both
        /// defaults it assigns, USHI1A0001 and USZI399001, are among the five keys.
        /// </summary>
        private readonly Dictionary<Security, string> cbasSecurityName = new Dictionary<Security, string>
        {
            { new Security("USHI1A0001"), "上证指数" },
            { new Security("USZI399001"), "深证成指" },
            { new Security("USZI399006"), "创业板指" },
            { new Security("USZI399300"), "沪深300" },
            { new Security("UIFFIFLX0"), "沪深当月" }
        };

        /// <summary>
        /// Columns for the zt grid. Three of them are built with from_ui_text from text labels
        /// instead of being taken from QuoteFields.
        /// </summary>
        private readonly List<DataField> ztggDataFields = new List<DataField>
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
        /// Columns for the zb grid. Like the zt list, it mixes QuoteFields with two from_ui_text
        /// fields, and the first-time one is shared with the zt list.
        /// </summary>
        private readonly List<DataField> zbggDataFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width = 50 },
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140 },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90 },
            new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment = "Right", Width = 90 },
            new DataField { Field = IwencaiField.from_ui_text("首次涨停时间"), TextAlignment = "Left", Width = 110 },
            new DataField { Field = QuoteFields.industry, TextAlignment = "Right", Width = 90 },
            new DataField { Field = IwencaiField.from_ui_text("涨停开板次数"), TextAlignment = "Right", Width = 110 },
            new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
            new DataField { Field = QuoteFields.DDE, TextAlignment = "Right", Width = 90 },
        };

        /// <summary>
        /// Read by InitViewModel for the block grid's starting block and by StartRefreshData for
        /// the reported name. The initializer matters because InitViewModel runs before any setter
        /// can change this field.
        /// </summary>
        private Block shszCurrentBlock = Blocks.jalsavan_hszs_bk;
        /// <summary>
        /// Used only for the name that StartRefreshData reports; the zt and zb grids keep their own
        /// fixed blocks whatever this holds.
        /// </summary>
        private Block ztzbCurrentBlock = Blocks.MarketView_ZTGG;
        /// <summary>
        /// Columns for the block grid; rise_limit_count and BLOCK_DDE get explicit header text.
        /// </summary>
        private readonly List<DataField> blockDataGridDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140},
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90},
            new DataField { Field = QuoteFields.rise_limit_count, TextAlignment = "Right", DisplayName = "涨停数", Width = 90 },
            new DataField { Field = QuoteFields.NCZJ, TextAlignment = "Right", Width = 90 },
            new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
            new DataField { Field = QuoteFields.BLOCK_DDE, TextAlignment = "Right", DisplayName = "主力净量", Width = 110 }
        };

        /// <summary>
        /// Columns for the detail grid that follows the block grid's selection.
        /// </summary>
        private readonly List<DataField> detailedDataGridDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width = 90 },
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width = 140},
            new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width = 90, DisplayName = "现价" },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width = 90},
            new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", Width = 110 },
            new DataField { Field = QuoteFields.RiseLimitState, TextAlignment = "Left", Width = 110 },
            new DataField { Field = QuoteFields.RiseLimitType, TextAlignment = "Left", DisplayName = "涨停类型", Width = 110 }
        };


        /// <summary>
        /// Unlike the fixed-width lists above, the four rank lists set WidthType to Star and give
        /// no Width. Each holds the name, 现价 and the grid's sort field, in that order.
        /// </summary>
        private readonly List<DataField> risePercentageRankDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star }
        };

        private readonly List<DataField> dDERankDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.DDE_MONEY, TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star }
        };

        private readonly List<DataField> minuteIncreaseRankDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.BLOCK_ACCER, TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star }
        };

        private readonly List<DataField> turnoverRankDisplayFields = new List<DataField>
        {
            new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.latest, DisplayName = "现价", TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star },
            new DataField { Field = QuoteFields.transaction_amount, TextAlignment = "Right", WidthType = DataField.WidthUnitType.Star }
        };


        /// <summary>
        /// Backing field for ZtzbSelectedIndex, starting at 0. This class never range-checks it.
        /// </summary>
        private int ztzbSelectedIndex = 0;

        #region property : ShszCurrentBlock

        /// <summary>
        /// RaiseAndSetIfChanged stores the value and raises a change notification only when the new
        /// block differs from the stored one. Setting this property alone does not move the block
        /// grid, which is why SetShszCurrentBlock also sets RequestBlock.
        /// </summary>
        public Block ShszCurrentBlock
        {
            get => this.shszCurrentBlock;
            set => this.RaiseAndSetIfChanged(ref shszCurrentBlock, value);
        }

        #endregion

        #region property : ZtzbCurrentBlock

        /// <summary>
        /// Same change-notifying pattern; the stored block is used only when StartRefreshData
        /// reports its name.
        /// </summary>
        public Block ZtzbCurrentBlock
        {
            get => this.ztzbCurrentBlock;
            set => this.RaiseAndSetIfChanged(ref ztzbCurrentBlock, value);
        }

        #endregion

        #region property : ZtzbSelectedIndex

        /// <summary>
        /// Set through SetZtzbSelectedIndexCommand, which accepts any int as is.
        /// </summary>
        public int ZtzbSelectedIndex
        {
            get => ztzbSelectedIndex;
            set => this.RaiseAndSetIfChanged(ref ztzbSelectedIndex, value);
        }


        #endregion




        #region command : ChartGridPointerLeaveCommand

        /// <summary>
        /// The string-parameter commands expect a grid name equal to LEFTCHARTGRID or
        /// RIGHTCHARTGRID; the Block commands take the block to select.
        /// </summary>
        public ReactiveCommand<string, Unit> ChartGridPointerLeaveCommand { get; private set; }

        public ReactiveCommand<string, Unit> ChartGridPointerEnterCommand { get; private set; }

        public ReactiveCommand<MouseMoveHandlerArgs, Unit> ChartGridPointerMoveCommand { get; private set; }

        public ReactiveCommand<string, Unit> ChartGridDoubleTappedCommand { get; private set; }

        public ReactiveCommand<PrivotecTagButtonClickHandlerArgs, Unit> ChartPrivotecTagButtonClickCommand { get; private set; }

        public ReactiveCommand<int, Unit> SetZtzbSelectedIndexCommand { get; private set; }

        public ReactiveCommand<Block, Unit> SetZtzbCurrentBlockCommand { get; private set; }

        public ReactiveCommand<Block, Unit> SetShszCurrentBlockCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> SelfRefershDataCommand { get; private set; }

        #endregion


        /// <summary>
        /// ReactiveCommand.Create wraps each handler as a synchronous action. ChartGridDoubleTapped
        /// is async void, so its command completes when the handler reaches its first await, and
        /// any later failure is handled only by the handler's own try/catch.
        /// </summary>
        private void InitCommand()
        {
            this.ChartGridPointerLeaveCommand = ReactiveCommand.Create<string>(ChartGridPointerLeave);
            this.ChartGridPointerEnterCommand = ReactiveCommand.Create<string>(ChartGridPointerEnter);
            this.ChartGridDoubleTappedCommand = ReactiveCommand.Create<string>(ChartGridDoubleTapped);
            this.ChartPrivotecTagButtonClickCommand = ReactiveCommand.Create<PrivotecTagButtonClickHandlerArgs>(ChartPrivotecTagButtonClick);
            this.SetZtzbSelectedIndexCommand = ReactiveCommand.Create<int>(SetZtzbSelectedIndex);
            this.SetZtzbCurrentBlockCommand = ReactiveCommand.Create<Block>(this.SetZtzbCurrentBlock);
            this.SetShszCurrentBlockCommand = ReactiveCommand.Create<Block>(this.SetShszCurrentBlock);
            // Takes no parameter and runs StartRefreshData against the current state on each
            // execution.
            this.SelfRefershDataCommand = ReactiveCommand.Create(StartRefreshData);
        }

        #endregion

        #region property : LeftChartAndCrossLineMaskViewModel

        public ChartAndCrossLineMaskViewModel LeftChartAndCrossLineMaskViewModel { get; private set; }

        #endregion

        #region property : RightChartAndCrossLineMaskViewModel

        public ChartAndCrossLineMaskViewModel RightChartAndCrossLineMaskViewModel { get; private set; }

        #endregion

        #region
        public SecurityGridViewModel RankGridViewModelByRisePercentage { get; private set; }

        public SecurityGridViewModel RankGridViewModelByDDE { get; private set; }
        public SecurityGridViewModel RankGridViewModelByMinuteIncrease { get; private set; }
        public SecurityGridViewModel RankGridViewModelByTurnover { get; private set; }
        #endregion

        #region property : BlockDataGridViewModel

        public SecurityGridViewModel BlockDataGridViewModel { get; private set; }

        #endregion

        #region property : DetailedSecurityDataGridViewModel

        public SecurityGridViewModel DetailedSecurityDataGridViewModel { get; private set; }

        #endregion

        #region property : ZtSecurityDataGridViewModel

        public SecurityGridViewModel ZtSecurityDataGridViewModel { get; private set; }

        #endregion

        #region property : ZbSecurityDataGridViewModel

        public SecurityGridViewModel ZbSecurityDataGridViewModel { get; private set; }

        #endregion

        #region method : 沪深版块和明细拉取

        /// <summary>
        /// Called with the security selected in the block grid; the detail grid receives it
        /// unchanged.
        /// </summary>
        private void BlockDataGridViewModel_SelectionSecurityChangedNotify(Security sec)
        {
            this.DetailedSecurityDataGridViewModel.RequestLinkSecurity = sec;
        }

        #endregion

        #region method : 处理图形选择事件

        /// <summary>
        /// Hides the float window of the chart the pointer left; any other grid name changes
        /// nothing.
        /// </summary>
        private void ChartGridPointerLeave(string gridName)
        {
            if (gridName == LEFTCHARTGRID)
            {
                this.LeftChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
            }
            else if (gridName == RIGHTCHARTGRID)
            {
                this.RightChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
            }
        }

        /// <summary>
        /// Shows the float window of the chart the pointer entered, matching names the same way as
        /// ChartGridPointerLeave.
        /// </summary>
        private void ChartGridPointerEnter(string gridName)
        {
            if (gridName == LEFTCHARTGRID)
            {
                this.LeftChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
            }
            else if (gridName == RIGHTCHARTGRID)
            {
                this.RightChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
            }
        }

        /// <summary>
        /// Opens the double-tapped chart's security through the main controller. The switch is
        /// awaited before NavigateTo, so navigation happens only after SwitchSecurity completes
        /// without throwing. Because the method is async void, this try/catch is what keeps an
        /// exception from escaping; the exception is only logged.
        /// </summary>
        private async void ChartGridDoubleTapped(string gridName)
        {
            try
            {
                // BadSecurity is the fallback for an unknown grid name, so the check below skips
                // navigation both for an unknown name and for a chart holding a bad security.
                var sec = Security.BadSecurity;
                if (gridName == LEFTCHARTGRID)
                {
                    sec = LeftChartAndCrossLineMaskViewModel.Security;
                }
                else if (gridName == RIGHTCHARTGRID)
                {
                    sec = RightChartAndCrossLineMaskViewModel.Security;
                }


                if (!sec.IsBadSecurity())
                {
                    await MainController.Instance.SwitchSecurity(sec);

                    MainController.Instance.NavigateTo(1);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Applies the security picked on a tag panel to one chart. Only a PanelName equal to
        /// RightChartPrivotecTagPanel selects the right chart, so any other non-empty name, for
        /// example "LeftPanel", updates the left chart. An empty name or a bad security returns
        /// before anything changes.
        /// </summary>
        private void ChartPrivotecTagButtonClick(PrivotecTagButtonClickHandlerArgs args)
        {
            if (string.IsNullOrEmpty(args.PanelName) || args.Security.IsBad())
            {
                return;
            }

            const string RightPrivotecTagPanelName = "RightChartPrivotecTagPanel";
            var cvm = (args.PanelName == RightPrivotecTagPanelName ? RightChartAndCrossLineMaskViewModel : LeftChartAndCrossLineMaskViewModel);
            cvm.Security = args.Security;
        }

        /// <summary>
        /// Only stores the index; no grid or block changes here.
        /// </summary>
        private void SetZtzbSelectedIndex(int index)
        {
            ZtzbSelectedIndex = index;
        }

        /// <summary>
        /// Unlike SetShszCurrentBlock, this only updates the property and touches no grid.
        /// </summary>
        private void SetZtzbCurrentBlock(Block ztzbCurrentBlock)
        {
            this.ZtzbCurrentBlock = ztzbCurrentBlock;
        }

        /// <summary>
        /// The property is updated and notified first, then the block grid is pointed at the same
        /// block. Without the second line the grid would stay on its previous block while the
        /// property showed the new one.
        /// </summary>
        private void SetShszCurrentBlock(Block shszCurrentBlock)
        {
            this.ShszCurrentBlock = shszCurrentBlock;
            this.BlockDataGridViewModel.RequestBlock = shszCurrentBlock;
        }


        /// <summary>
        /// Fills in default chart securities, then reports through PrivotecCbas.Current: one
        /// SendShow, then four LeftButtonDown actions for the left chart, the right chart, the shsz
        /// block and the ztzb block, in that order. Defaults are set first so that the dictionary
        /// lookups below find a key on the first run.
        /// </summary>
        private void StartRefreshData()
        {
            if (this.LeftChartAndCrossLineMaskViewModel.Security.IsBad())
            {
                // A bad left security falls back to USHI1A0001 and a bad right one to USZI399001;
                // a security already set by a tag click or an earlier run is kept.
                this.LeftChartAndCrossLineMaskViewModel.Security = new Security("USHI1A0001");
            }
            if (this.RightChartAndCrossLineMaskViewModel.Security.IsBad())
            {
                this.RightChartAndCrossLineMaskViewModel.Security = new Security("USZI399001");
            }

            PrivotecCbas.Current.SendShow("沪深全景页");

            // Each chart's label comes from cbasSecurityName. If a tag click has moved a chart to
            // a security outside the five keys, this indexer throws KeyNotFoundException and the
            // remaining actions are not sent.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "沪深全景页", cbasSecurityName[this.LeftChartAndCrossLineMaskViewModel.Security]);
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "沪深全景页", cbasSecurityName[this.RightChartAndCrossLineMaskViewModel.Security]);

            // Both block names are read from the backing fields, so they reflect the last
            // SetShszCurrentBlock and SetZtzbCurrentBlock calls, or the initial blocks if neither
            // has run.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "沪深全景页", shszCurrentBlock.name);

            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, "沪深全景页", ztzbCurrentBlock.name);
        }
        #endregion
    }
}
