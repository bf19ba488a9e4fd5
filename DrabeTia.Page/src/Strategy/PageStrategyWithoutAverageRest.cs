/*
 * Fills the intraday popup dictionary with previous close, time, latest price, change and percent
 * change, but no average price. Pointer moves and pushed updates both go through one shared
 * routine.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 不带均价的分时浮窗策略
    /// </summary>
    public class PageStrategyWithoutAverageRest : PageStrategyRest
    {
        public override void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
        {
            FillTrendItems(Trend_dic, tradingTrendDatas, tradingTime, decimalDigit);
        }

        public override void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
        {
            FillTrendItems(Trend_dic, tradingTrendDatas, tradingTime, decimalDigit);
        }

        private static void FillTrendItems(Dictionary<QuoteField, object> trendDic, TradingTrendData tradingTrendDatas, DateTime tradingTime, int decimalDigit)
        {
            // Clearing first removes keys left by an earlier fill, so afterwards the dictionary
            // holds only the five entries set below.
            trendDic.Clear();
            SecurityPointData point = tradingTrendDatas.PointDatas[tradingTime];
            var change = point.TradingLatest - point.TradingPreClose;
            trendDic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            trendDic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
            trendDic[QuoteFields.latest] = point.TradingLatest;
            // The change is rounded for display only. For example, latest 10.5 and pre-close 10
            // give 0.5 here, and the line below works from the unrounded change to give 5 percent.
            trendDic[QuoteFields.rise_amountplus] = Math.Round(change, decimalDigit);
            trendDic[QuoteFields.rise_percentage] = change / point.TradingPreClose * 100d;
        }
    }
}
