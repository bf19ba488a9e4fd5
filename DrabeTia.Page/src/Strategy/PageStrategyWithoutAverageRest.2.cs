/*
 * Keeps the default strategy's K-line method and field list, but overrides both trend methods so
 * they write previous close, time, latest price and change without average_price. Both overrides
 * clear the caller's dictionary first, so no key from an earlier call survives.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using DrabeTia.Glue;


namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// card中无分时均价信息的策略
    /// </summary>
    public class PageStrategyWithoutAverageRest : PageStrategyRest
    {

        public override void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic,
            TradingTrendData tradingTrendDatas,
            DateTime tradingTime,
            DateTime preTime,
            int decimalDigit,
            int pointerIndex, bool isHK)
        {
            Trend_dic.Clear();
            // tradingTime must be a key of PointDatas.
            var item = tradingTrendDatas.PointDatas[tradingTime];
            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = item.TradingLatest;
      
            // Same change math as the base class: latest 3.456, previous 3.4 and two digits give
            // 0.06, and about 1.65 percent.
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
        }

        public override void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic,
           TradingTrendData tradingTrendDatas,
           DateTime tradingTime,
           DateTime preTime,
           int decimalDigit,
           bool isHK)
        {
            // The push override writes the same keys as the move override, so the window does not
            // change shape between pointer moves and pushed updates.
            Trend_dic.Clear();
            var item = tradingTrendDatas.PointDatas[tradingTime];
            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = item.TradingLatest;
       
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
        }

    }
}
