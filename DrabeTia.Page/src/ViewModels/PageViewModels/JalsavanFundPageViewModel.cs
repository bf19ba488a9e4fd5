/*
 * Backs the fund quote page: a fund security grid, a tag list of sub-blocks and a command that
 * moves the grid to another block. InitJalsavanFundPageViewModel sets up the grid on the etf_fund
 * block, sorted by rise percentage descending. It uses a narrower column set than the other pages,
 * plus an outstanding_shares column. Block changes go through BlockChangedHandle. It sets
 * RequestBlock on the grid and logs any failure instead of throwing it.
 */
using DynamicData;
using DrabeTia.Glue;
using Privotec.SelfStock.Common;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Strategy;
using DrabeTia.Resources;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using ReactiveUI;
using System.Collections.Generic;
using System;
using System.Reactive;
using System.Timers;
using System.Diagnostics;
using System.Collections.Concurrent;
using Avalonia.Threading;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    /// <summary>
    /// 基金页面
    /// </summary>
    public class JalsavanFundPageViewModel : ViewModelBase
    {
        #region 二级板块管理


        /// <summary>
        /// 存储ThsFund列表数据
        /// </summary>
        public PrivotecObservableCollection<BlockTagModel> JalsavanFundThridBlockList { get; set; } = new PrivotecObservableCollection<BlockTagModel>()
        {
            new("ETF基金", Blocks.etf_fund, true),
            new("沪深封闭基金", Blocks.sh_sz_close_fund),
            new("上海封闭基金", Blocks.sh_close_fund),
            new("深圳封闭基金", Blocks.sz_close_fund),
            new("lofs基金", Blocks.lofs_fund),
            new("t+0基金", Blocks.t_zero_fund),
        };

        /// <summary>
        /// 储存ThsFund页面表格的viewmodel
        /// </summary>
        public SecurityGridViewModel JalsavanFundSecurityGridViewModel { get; private set; }

        /// <summary>
        /// 二级表格设置为显示的block的command
        /// </summary>
        public ReactiveUI.ReactiveCommand<Block, System.Reactive.Unit> BlockChangedCommand { get; private set; }

        public JalsavanFundPageViewModel()
        {
            BlockChangedCommand = ReactiveCommand.Create<Block>(BlockChangedHandle);
            JalsavanFundSecurityGridViewModel = new SecurityGridViewModel();
            InitJalsavanFundPageViewModel();
        }

        /// <summary>
        /// Setting RequestBlock is the only action. Anything the grid does in response runs inside
        /// that setter.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            // A failure in the setter is logged as a warning with message and stack trace and then
            // swallowed, so the command never faults because of a bad block.
            try
            {
                this.JalsavanFundSecurityGridViewModel.RequestBlock = block;
            }
            catch (Exception exception)
            {
                Logger.Warning(exception.Message + exception.StackTrace, true);
            }
        }
        #endregion

        ///<summary>
        ///主要用来存储要显示的列的字段信息
        ///</summary>
        private readonly List<DataField> _displayQuoteFieldsForJalsavanFund = new List<DataField>
            {
                new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width =50 },
                new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width=90},
                new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width=90 },
                new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width=80, DisplayName="现价"},
                new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.buy_in, TextAlignment = "Right", Width=80, DisplayName="买价"},
                new DataField { Field = QuoteFields.buy_out, TextAlignment = "Right", Width=80, DisplayName="卖价"},
                new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.amplitude, TextAlignment = "Right", Width=80, DisplayName="振幅%"},
                new DataField { Field = QuoteFields.futures_rise_one_minutes , TextAlignment = "Right", Width=90, DisplayName="1分钟涨幅%"},
                new DataField { Field = QuoteFields.futures_rise_three_minutes, TextAlignment = "Right", Width=90, DisplayName="3分钟涨幅%"},
                new DataField { Field = QuoteFields.high, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.low, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.open, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.transaction_count, TextAlignment = "Right", Width=80},
                new DataField { Field = QuoteFields.outstanding_shares, TextAlignment = "Right", Width=100},
            };

        private void InitJalsavanFundPageViewModel()
        {
            // Opens on etf_fund sorted by rise_percentage DESCENDING, so the strongest gainers
            // come first.
            this.JalsavanFundSecurityGridViewModel.InitData(_displayQuoteFieldsForJalsavanFund, Blocks.etf_fund, QuoteFields.rise_percentage, GRID_TYPE.JALSAVAN_FUND_GRID, SortOrder.DESCENDING);
        }
    }
}
