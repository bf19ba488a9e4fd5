/*
 * Fetches financial data for a security once, then refreshes its price_earnings_ttm and
 * price_to_book_ratio entries every 10 seconds on a UI dispatcher timer until StopPush.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Threading;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;

namespace DrabeTia.Page.Strategy
{
    internal class FinanceDataStrategyHS : IFinanceStrategy
    {
        public async Task<FinanceData> FetchFinanceData(Security security)
        {
            this.security = security;
            data = await FetchHelper.FetchFinanceData(security);
            return data;
        }

        readonly DispatcherTimer financeTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 10) };
        EventHandler financeHandler = null;
        FinanceData data = null;
        private Security security;
        public void StartPush()
        {
            // The previous handler is detached first, so repeated StartPush calls keep a single
            // refresh handler.
            financeTimer.Tick -= financeHandler;
            financeHandler = async(obj, args) =>
            {
                var fields = new List<QuoteField>()
                {
                     QuoteFields.price_earnings_ttm,
                     QuoteFields.price_to_book_ratio
                };
                var tmp = await FetchHelper.FetchWatchSecurityData(security, fields);

                // Ticks that come before FetchFinanceData has completed are ignored.
                if (this.data != null && this.data.StandardList != null)
                {
                    for (int i = 0; i < tmp.Count; i++)
                    {
                        // Replacement is positional: the i-th fetched entry overwrites
                        // StandardList[i], so the list must start with these two fields in this
                        // order.
                        this.data.StandardList[i] = tmp[i];
                    }
                }
            };
            financeTimer.Tick += financeHandler;
            financeTimer.Start();
        }

        public void StopPush()
        {
            financeTimer.Stop();
        }
    }
}
