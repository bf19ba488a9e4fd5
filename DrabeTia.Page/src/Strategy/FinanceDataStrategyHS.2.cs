/*
 * Fetches the finance snapshot for one security, then refreshes two of its entries on a ten-second
 * UI timer while pushing is on. FetchFinanceData stores the security and snapshot that the timer
 * handler reads, so it must run before StartPush.
 */
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 沪深股票个股信息栏，金融数据的策略
    /// </summary>
    class FinanceDataStrategyHS : IFinanceStrategy
    {
        /// <summary>
        /// TimeSpan(days, hours, minutes, seconds) here gives one tick every 10 seconds.
        /// </summary>
        private readonly DispatcherTimer financeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 10) };
        private FinanceData data;
        private EventHandler financeHandler;
        private Security security;

        public async Task<FinanceData> FetchFinanceData(Security security)
        {
            this.security = security;
            data = await FetchHelper.FetchFinanceData(security);
            return data;
        }

        public void StartPush()
        {
            // The previous handler is detached before a new one is built, so repeated StartPush
            // calls still leave only one refresh per tick.
            financeTimer.Tick -= financeHandler;
            financeHandler = async (object obj, EventArgs args) =>
            {
                var fields = new List<QuoteField>
                        {
                            QuoteFields.price_earnings_ttm,
                            QuoteFields.price_to_book_ratio
                        };
                var datasRes = await FetchHelper.FetchWatchSecurityData(security, fields);
                if(data!=null && data.StandardList!=null)
                {
                    // Results are copied by position: the two fetched entries overwrite indexes 0
                    // and 1 of StandardList, so those slots must hold the same fields in the same
                    // order.
                    for (var i = 0; i < datasRes.Count; i++)
                    {
                        data.StandardList[i] = datasRes[i];
                    }
                }
            };
            financeTimer.Tick += financeHandler; 
            financeTimer.Start();
        }

        public void StopPush()
        {
            // The handler stays attached; the next StartPush swaps it for a new one.
            financeTimer.Stop();
        }
    }
}
