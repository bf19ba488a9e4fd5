/*
 * Loads a fixed set of valuation and share-capital fields for one security as a snapshot, then
 * keeps that snapshot current from realtime pushes. FetchFinanceData stores the security, drops
 * any push jobs left over, and builds the FinanceData that the caller keeps. StartPush then
 * subscribes for that same security and field list, and Job_Pushed writes each pushed value back
 * into the snapshot's StandardList. FetchFinanceData must run before StartPush, because the
 * subscription and the push handler both read the security and snapshot it stores.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.Resources;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 港股个股信息栏，金融数据的策略
    /// </summary>
    class FinanceDataStrategyHK : IFinanceStrategy
    {
        /// <summary>
        /// The same list drives the snapshot request, the realtime subscription and the decoding of
        /// each push, so a field added here is fetched, subscribed and matched in all three places.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>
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
        /// Holds every job StartPush has opened; each call adds one more, and only StopPush or the
        /// next FetchFinanceData empties it.
        /// </summary>
        private readonly ConcurrentBag<DataPushJob> financeDataPushJobs = new ConcurrentBag<DataPushJob>();

        /// <summary>
        /// This is the same object returned to the caller, so entries replaced by pushes show up in
        /// what the caller holds.
        /// </summary>
        private FinanceData _data;
        private Security security;

        /// <summary>
        /// 拉取静态数据
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async Task<FinanceData> FetchFinanceData(Security security)
        {
            this.security = security;
            //停止推送
            financeDataPushJobs?.Stop();
            // Jobs subscribed for the previous security are stopped and removed before the new
            // snapshot is fetched.
            financeDataPushJobs?.Clear();

            var datasRes = await FetchHelper.FetchWatchSecurityData(security, _fields);
            _data = new FinanceData
            {
                StandardList = datasRes
            }; return _data;
        }
        /// <summary>
        /// 开启推送
        /// </summary>
        public void StartPush()
        {
            // Uses the security stored by FetchFinanceData; each call opens a further job with its
            // own handler.
            var job = DataCenter.Current.SubscribeRealtimeV2(security, _fields);
            job.Pushed += Job_Pushed; financeDataPushJobs.Add(job);
        }
        /// <summary>
        /// 停止推送
        /// </summary>
        public void StopPush()
        {
            //停止推送
            financeDataPushJobs?.Stop();
            financeDataPushJobs?.Clear();
        }

        private void Job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            try
            {
                // Only the values for the stored security are taken from the push; a null result
                // means the push carried nothing for it, and the update ends.
                var data = new GenericSubscribePushData(data_response as DataResponseV2, _fields).find_data_by_security(security);
                if (data == null) { return; }
                //更新动态数据
                foreach (var item in data)
                {
                    // Fields that the snapshot does not hold are skipped, so a push can only
                    // change entries that already exist.
                    var data_watch = _data.StandardList.ToList().Find(f => f.FieldInfo == item.Key);
                    if (data_watch != null)
                    {
                        // The old entry is replaced by a new object rather than edited; it keeps
                        // FieldInfo and PrevClose and takes only the pushed value.
                        var newData = new SecurityWatchData
                        {
                            FieldInfo = data_watch.FieldInfo,
                            PrevClose = data_watch.PrevClose,
                            FieldValue = item.Value,
                            Security = security
                        };
                        for (int i = 0; i < _data.StandardList.Count; i++)//for 可以遍历时直接改变_data.StandardList的元素值
                        {
                            if (_data.StandardList[i].FieldInfo == item.Key)
                            {
                                _data.StandardList[i] = newData;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) 
            { 
                // Any failure while applying a push, for example a push arriving while _data is
                // still null, is logged and not rethrown.
                Logger.Error(ex.Message + " " + ex.StackTrace, true); 
            }
        }
    }
}
