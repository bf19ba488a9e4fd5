/*
 * Loads a fixed set of Hong Kong financial ratio fields for one security and keeps them current
 * from realtime pushes. FetchFinanceData records the security and builds the FinanceData snapshot
 * that Job_Pushed later patches in place. StartPush must therefore follow a completed fetch, and
 * StopPush or the next fetch discards the push jobs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Data;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;


namespace DrabeTia.Page.Strategy
{
    internal class FinanceDataStrategyHK : IFinanceStrategy
    {
        FinanceData? _data = null;
        private Security security;
        readonly List<QuoteField> _fields = new List<QuoteField>()
        {
            QuoteFields.static_price_earnings,
            QuoteFields.price_earnings_ttm,
            QuoteFields.price_to_book_ratio,
            QuoteFields.JLR,
            QuoteFields.MGYL,
            QuoteFields.net_assets_per_share,
            QuoteFields.market_capitalization,
            QuoteFields.LTSZ,
            QuoteFields.ZGB,
            QuoteFields.outstanding_shares,
            QuoteFields.zylrl,
            QuoteFields.ROE,
            QuoteFields.ZCFZBL
        };

        /// <summary>
        /// Holds every job created by StartPush; each StartPush call adds another job, so calls
        /// should be paired with StopPush.
        /// </summary>
        readonly ConcurrentBag<DataPushJob> financeDataPushJobs = new ConcurrentBag<DataPushJob>();
        public async Task<FinanceData?> FetchFinanceData(Security security)
        {
            this.security = security;
            // Jobs for the previous security are stopped and dropped before the new snapshot is
            // built.
            this.financeDataPushJobs?.Stop();
            this.financeDataPushJobs?.Clear();
            var result = await FetchHelper.FetchWatchSecurityData(security, _fields);
            _data = new FinanceData { StandardList = result };
            return _data;
        }

        public void StartPush()
        {
            DataPushJob job = Privotec.Core.DataCenter.Current.SubscribeRealtimeV2(security, _fields);
            job.Pushed += Job_Pushed;
            financeDataPushJobs.Add(job);
        }

        public void StopPush()
        {
            this.financeDataPushJobs?.Stop();
            this.financeDataPushJobs?.Clear();
        }

        private void Job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                // The payload is cast to DataResponseV2 and only entries for the current security
                // are used; a null result ends the handler.
                GenericSubscribePushData hstDatas = new GenericSubscribePushData(data_response as DataResponseV2, _fields);
                Dictionary<Field, object>? res = hstDatas.find_data_by_security(security);
                if (res is null)
                {
                    return;
                }
                foreach (var item in res)
                {
                    // Matching is by FieldInfo; pushed fields with no entry in the snapshot are
                    // ignored.
                    var originalData = _data.StandardList.ToList();
                    var standardListData = originalData.Find(f => f.FieldInfo == item.Key);
                    if (standardListData != null)
                    {
                        // A fresh SecurityWatchData keeps the old field info and PrevClose and
                        // takes the pushed value. It is assigned into every slot holding that
                        // field, rather than the existing item being changed.
                        var newData = new SecurityWatchData();
                        newData.FieldInfo = standardListData.FieldInfo;
                        newData.PrevClose = standardListData.PrevClose;
                        newData.FieldValue = item.Value;
                        newData.Security = security;

                        for (int i = 0; i < _data.StandardList.Count; i++)
                        {
                            if (_data.StandardList[i].FieldInfo == item.Key)
                            {
                                _data.StandardList[i] = newData;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a push that arrives before _data exists, is logged and
                // swallowed so it does not reach the push job.
                Privotec.Core.Protocols.Logger.Error(e.Message + " " + e.StackTrace, true);
            }
        }
    }
}
