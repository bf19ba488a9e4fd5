/*
 * Builds quote-list groupings for a futures exchange block. GetBlockMarket first maps the block to
 * its market, then the market's security list is requested, and each security's name is fetched.
 * Names are trimmed of a marker suffix or a trailing month number so that every contract of one
 * variety shares a key. The result maps that key to the variety's securities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;

namespace DrabeTia.Page
{
    /// <summary>
    /// 期货相关功能
    /// </summary>
    public static class FuturesHelps
    {
        /// <summary>
        /// 按板块查询剩余的合约品种
        /// 通过品种名称添加匹配查询对应板块合约
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static async Task<Dictionary<string, List<Security>>> RequestKindBarData(Block block)
        {
            // Stays null if GetBlockMarket has no case for the block, and the list request below
            // then receives null.
            Market market = null;
            GetBlockMarket(block, ref market);
            MarketListReplyData marketListReplyData;
            // The energy block shares the Shanghai futures market. It therefore requests a
            // different field and passes the block's exchange id to the reply parser, which the
            // other blocks do not.
            if (block == Blocks.ShanghaiEngery)
            {
                var dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.unusual_type);
                marketListReplyData = new MarketListReplyData(dataResponse, block.GetExchangeIdByBlock());
            }
            else
            {
                var dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, 0, 0, QuoteFields.full_code);
                marketListReplyData = new MarketListReplyData(dataResponse);
            }

            // Only the security name is requested, because the grouping below uses nothing else.
            var rspV2 = await DataCenter.Current.RequestRealtimeV2(marketListReplyData.securities, new List<QuoteField>()
            {
                QuoteFields.security_name,
            });

            var realtimeReplyData = new RealtimeReplyData(rspV2);

            // 获取各个品种的Security，用于初始化行情列表
            var it = realtimeReplyData.data.GetEnumerator();
            var linkSecuritiesCache = new Dictionary<string, List<Security>>();
            while (it.MoveNext())
            {
                var nameStr = it.Current.Value[QuoteFields.security_name].ValueAsString();
                if (string.IsNullOrEmpty(nameStr)) continue;
                string key = string.Empty;
                // Continuous, index and main-continuous names end in a two-character marker, and
                // the last two characters are always cut off. The marker is detected only at the
                // end of the name.
                if (nameStr.EndsWith("连续") || nameStr.EndsWith("指数") || nameStr.EndsWith("主连")) // 按品种名称归类
                {
                    key = nameStr[..(nameStr.Length - 2)];
                }
                else
                {
                    // Names of one or two characters are skipped, since cutting the two-character
                    // suffix would leave nothing to group by.
                    if (nameStr.Length <= 2)
                    {
                        continue;
                    }
                    // A name of three or four characters is taken as a variety plus a
                    // two-character suffix; for example, ABCD gives AB.
                    if (nameStr.Length > 2 && nameStr.Length <= 4)//说明小于4说明不是月份情况
                    {
                        key = nameStr[..(nameStr.Length - 2)];
                    }
                    else
                    {
                        // Longer names are taken to end in a four-digit month; for example,
                        // ABC2410 gives ABC.
                        key = nameStr[..(nameStr.Length - 4)];
                    }
                }
                // Within each key, securities keep the order in which the reply enumerates them.
                if (linkSecuritiesCache.ContainsKey(key))
                {
                    linkSecuritiesCache[key].Add(it.Current.Key);
                }
                else
                {
                    linkSecuritiesCache[key] = new List<Security> { it.Current.Key };
                }
            }

            return linkSecuritiesCache;
        }

        /// <summary>
        /// 获取板块对应的市场
        /// </summary>
        /// <param name="m_block"></param>
        /// <param name="market"></param>
        public static void GetBlockMarket(Block m_block, ref Market market)
        {
            // A block without a matching case leaves market unchanged. Both the Shanghai futures
            // block and the energy block map to the same market.
            if (m_block == Blocks.shang_futures)//上期所
            {
                market = Markets.ShangHaiFutures;
            }
            else if (m_block == Blocks.da_shang_futures)//大商所
            {
                market = Markets.DaLianFutures;
            }
            else if (m_block == Blocks.zheng_shang_futures)//郑商所
            {
                market = Markets.ZhengZhouFutures;
            }
            else if (m_block == Blocks.ShanghaiEngery)//上海能源
            {
                market = Markets.ShangHaiFutures;
            }
            else if (m_block == Blocks.GuangZhouFutures)//广州期货
            {
                market = Markets.GuangZhouFutures;
            }
            else if (m_block == Blocks.HongKongFutures)//香港期货
            {
                market = Markets.HongKongFutures;
            }
            else if (m_block == Blocks.HongKongFuturesIndex)//香港期货--香港指数期货
            {
                market = Markets.HongKongFuturesIndex;
            }
            else if (m_block == Blocks.HongKongFuturesInterestRate)//香港期货--香港利率期货
            {
                market = Markets.HongKongFuturesInterestRate;
            }
            else if (m_block == Blocks.HongKongFuturesStock)//香港期货--香港股票期货
            {
                market = Markets.HongKongFuturesStock;
            }
            else if (m_block == Blocks.HongKongFuturesOtherMarket)//香港期货--香港其他市场
            {
                market = Markets.HongKongFuturesOtherMarket;
            }
        }
    }
}
