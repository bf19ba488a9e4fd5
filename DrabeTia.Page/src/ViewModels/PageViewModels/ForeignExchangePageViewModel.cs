/*
 * Drives the foreign-exchange quote page, where one security grid shows in turn the basic, cross
 * or reverse rate market. On construction the page builds its command and grid, sets the grid's
 * columns, and loads the basic-rate market. Each market switch goes through
 * BlockRequestChangedHandle. It fetches that market's full security list from DataCenter and puts
 * the list into the grid's local security source. It then asks the grid to request quote data and
 * updates the grid title. The handler is async void, so callers do not wait for the list to
 * arrive.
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
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Timers;
using System.Collections.Concurrent;
using Avalonia.Threading;

namespace DrabeTia.Page.ViewModels.PageViewModels
{
    /// <summary>
    /// 外汇页面
    /// </summary>
    public class ForeignExchangePageViewModel: ViewModelBase
    {
        /// <summary>
        /// The one grid used for all three markets; a market switch changes only its security list
        /// and title, never the grid instance.
        /// </summary>
        public SecurityGridViewModel ForeignExchangeSecurityGridViewModel { get; private set; }

        /// <summary>
        /// Takes the selected Market and runs BlockRequestChangedHandle with it.
        /// </summary>
        public ReactiveUI.ReactiveCommand<Market, System.Reactive.Unit> BlockRequestChangedCommand { get; private set; }

        /// <summary>
        /// The markets offered for switching. Startup calls BlockRequestChangedHandle with
        /// BasicForeignExchange directly and does not read this list, so reordering it does not
        /// change the first market shown.
        /// </summary>
        public List<Market> ForeignExchangeMarkets { get; set; } = new List<Market>
        {
            Markets.BasicForeignExchange,
            Markets.CrossForeignExchange,
            Markets.ReverseForeignExchange
        };

        public ForeignExchangePageViewModel() 
        {
            this.BlockRequestChangedCommand = ReactiveUI.ReactiveCommand.Create<Market>(this.BlockRequestChangedHandle);
            // The grid must exist before InitReitsPageViewModel runs, because that method calls
            // InitData on it.
            this.ForeignExchangeSecurityGridViewModel = new SecurityGridViewModel();
            InitReitsPageViewModel();
        }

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

        private void InitReitsPageViewModel()
        {
            // Uses the local_securities block with full_code as the sort field and no sort order.
            // The securities behind that block are supplied later by BlockRequestChangedHandle.
            ForeignExchangeSecurityGridViewModel.InitData(_displayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.FOREIGN_EXCHANGE_SEC_GRID, SortOrder.UNSORTED);
            // Starts the first load. Because the handler is async void, the constructor returns
            // before the security list is filled.
            this.BlockRequestChangedHandle(Markets.BasicForeignExchange);
        }

        public async void BlockRequestChangedHandle(Market market)
        {
            // Only a fetcher that implements ILocalSecurityList gets the market's securities. With
            // any other fetcher the grid is re-requested with the source it already has.
            if(this.ForeignExchangeSecurityGridViewModel.FetchSecurityList is ILocalSecurityList localSecurityList)
            {
                localSecurityList.LocalSecurities = await this.ResquestSecurityByMarket(market);
            }
            // Runs after the await, so the request already sees the new list.
            this.ForeignExchangeSecurityGridViewModel.RequestSecurityData(true);

            this.ForeignExchangeSecurityGridViewModel.CurrentTitle = this.GetMarketName(market);
        }

        private async Task<List<Security>> ResquestSecurityByMarket(Market market)
        {
            if (market is not null)
            {
                // The two zeros and the unsorted full_code order are passed through as given.
                // MarketListReplyData then unpacks the response into a security list.
                var dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.full_code, SortOrder.UNSORTED);
                var data = new MarketListReplyData(dataResponse);
                return data.securities;
            }
            else
            {
                // A null market returns an empty list, which clears the grid's local securities
                // instead of leaving the old ones.
                return new List<Security>();
            }
        }

        private string GetMarketName(Market market)
        {
            if(market is not null)
            {
                if(market == Markets.BasicForeignExchange)
                {
                    return "基本汇率";
                }
                else if(market == Markets.CrossForeignExchange)
                {
                    return "交叉汇率";
                }
                else if(market == Markets.ReverseForeignExchange)
                {
                    return "反向汇率";
                }
            }
            // Fallback title for a null market or any market other than the three listed.
            return "外汇";
        }
    }
}
