/*
 * Backs the gold exchange quote page: one security grid with a fixed set of quote columns on the
 * shanghai_gold_exchange block, plus a tag list for sub-blocks. InitPageViewModel hands the column
 * list, the block, the full_code sort field, the grid type and an unsorted order to the grid's
 * InitData. The grid must already be assigned to SecurityGridViewModel when this runs. Unlike the
 * REITs and fund pages, this class has no block-switch command.
 */
using DynamicData;
using DrabeTia.Glue;
using Privotec.SelfStock.Common;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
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
using System.Reactive;
using System.Timers;
using System.Collections.Concurrent;
using Avalonia.Threading;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    /// <summary>
    /// 上海黄金页面
    /// </summary>
    public class ShangHaiGoldPageViewModel : ViewModelBase
    {
        #region 二级板块管理


        /// <summary>
        /// 存储列表数据
        /// </summary>
        public PrivotecObservableCollection<BlockTagModel> ThridBlockList { get; set; }

        /// <summary>
        /// 储存页面表格的viewmodel
        /// </summary>
        public SecurityGridViewModel SecurityGridViewModel { get; private set; }

        #endregion

        ///<summary>
        ///主要用来存储要显示的列的字段信息
        ///</summary>
        private readonly List<DataField> _displayQuoteFields = new List<DataField>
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

        public ShangHaiGoldPageViewModel()
        {
            SecurityGridViewModel = new SecurityGridViewModel();
            InitPageViewModel();
        }

        private void InitPageViewModel()
        {
            // Uses full_code as the sort field with SortOrder.UNSORTED, so rows are not sorted by
            // a quote value.
            this.SecurityGridViewModel.InitData(_displayQuoteFields, Blocks.shanghai_gold_exchange, QuoteFields.full_code, GRID_TYPE.SHANGHAI_GOLD_EXCHANGE_GRID, SortOrder.UNSORTED);
        }
    }
}
