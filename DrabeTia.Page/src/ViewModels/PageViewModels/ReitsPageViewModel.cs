/*
 * Backs the REITs quote page: a REITs security grid, a tag list of sub-blocks and a command that
 * switches the grid between blocks. InitReitsPageViewModel sets up the grid with a fixed column
 * set on the reits_hs block, sorted by rise percentage from highest to lowest. Later block
 * selections go through BlockChangedHandle. That method only assigns the grid's RequestBlock, so
 * any reload that follows comes from the grid view model itself.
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
    /// REITs页面
    /// </summary>
    public class ReitsPageViewModel : ViewModelBase
    {
        #region ReitsTag板块管理


        /// <summary>
        /// 存储Reitsheaders列表数据
        /// </summary>
        public PrivotecObservableCollection<BlockTagModel> ReitsThridBlockList { get; set; } = new PrivotecObservableCollection<BlockTagModel>()
        {
            new("沪深REITs", Blocks.reits_hs, true),
            new("上证REITs", Blocks.reits_h),
            new("深证REITs", Blocks.reits_s),
        };

        /// <summary>
        /// 储存Reits页面表格的viewmodel
        /// </summary>
        public SecurityGridViewModel ReitsSecurityGridViewModel { get; private set; }

        /// <summary>
        /// 一级表格设置为显示的block的command
        /// </summary>
        public ReactiveUI.ReactiveCommand<Block, System.Reactive.Unit> BlockChangedCommand { get; private set; }

        public ReitsPageViewModel()
        {
            BlockChangedCommand = ReactiveUI.ReactiveCommand.Create<Block>(BlockChangedHandle);
            ReitsSecurityGridViewModel = new SecurityGridViewModel();
            InitReitsPageViewModel();
        }

        /// <summary>
        /// Assigning RequestBlock is the only step. Anything the grid does in reaction happens
        /// inside that setter.
        /// </summary>
        public void BlockChangedHandle(Block block)
        {
            // An exception from the setter is logged as a warning with its stack trace and not
            // rethrown, so a failed block change never leaves the command. The grid keeps whatever
            // state the setter reached.
            try
            {
                this.ReitsSecurityGridViewModel.RequestBlock = block;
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
        private readonly List<DataField> _displayQuoteFieldsForReits = new List<DataField>
            {
                new DataField { Field = QuoteFields.zero, TextAlignment = "Left", Width =60 },
                new DataField { Field = QuoteFields.full_code, TextAlignment = "Left", Width=100},
                new DataField { Field = QuoteFields.security_name, TextAlignment = "Left", Width=150 },
                new DataField { Field = QuoteFields.latest, TextAlignment = "Right", Width=100, DisplayName="现价"},
                new DataField { Field = QuoteFields.rise_amount, TextAlignment = "Right", Width=100},
                new DataField { Field = QuoteFields.buy_in, TextAlignment = "Right", Width=100, DisplayName="买价"},
                new DataField { Field = QuoteFields.buy_out, TextAlignment = "Right", Width=100, DisplayName="卖价"},
                new DataField { Field = QuoteFields.rise_percentage, TextAlignment = "Right", Width=100},
                new DataField { Field = QuoteFields.amplitude, TextAlignment = "Right", Width=100, DisplayName="振幅%"},
                new DataField { Field = QuoteFields.futures_rise_one_minutes , TextAlignment = "Right", Width=100, DisplayName="1分钟涨幅%"},
                new DataField { Field = QuoteFields.futures_rise_three_minutes, TextAlignment = "Right", Width=100, DisplayName="3分钟涨幅%"},
                new DataField { Field = QuoteFields.high, TextAlignment = "Right", Width=100},
                new DataField { Field = QuoteFields.low, TextAlignment = "Right", Width=100},
                new DataField { Field = QuoteFields.open, TextAlignment = "Right", Width=100},
                new DataField { Field = QuoteFields.transaction_count, TextAlignment = "Right", Width=110, DisplayName="跳动度"},
            };

        private void InitReitsPageViewModel()
        {
            // Starts on reits_hs, sorted by rise_percentage in DESCENDING order, so the biggest
            // gainers come first when the page opens.
            this.ReitsSecurityGridViewModel.InitData(_displayQuoteFieldsForReits, Blocks.reits_hs, QuoteFields.rise_percentage, GRID_TYPE.REITS_GRID, SortOrder.DESCENDING);
        }
    }  
}
