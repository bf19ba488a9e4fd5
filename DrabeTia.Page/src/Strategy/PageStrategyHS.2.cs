/*
 * Fills the cross-line float window for one category of securities. Each Cal method clears the
 * caller's dictionary, then writes a fixed set of QuoteField keys taken from one K-line bar or one
 * intraday trend point. GetFloatFields returns the trend keys in display order. The caller owns
 * the dictionary and reuses it across calls. Security must be set before the K-line method runs,
 * because that method reads the market to decide whether turnover rate is written.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.Page.Strategy
{
    internal class PageStrategyHS : IPageStrategy
    {
        /// <summary>
        /// The K-line method dereferences this. CreateCrossLineMask does not assign it, so whoever
        /// holds the strategy has to set it first.
        /// </summary>
        public Security Security { get; set; }

        public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
        {
            // Clearing first stops keys from the previous bar, such as turnover_rate, from
            // lingering when this bar does not write them.
            Kline_dic.Clear();
            // The absolute value is the divisor so the sign of the change follows the price move
            // even when the previous close is negative: prev -10 and close -8 give (-8 - -10) / 10
            // * 100 = 20.
            var prevClose = Math.Abs(item.TradingPrevClose);
            Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
            Kline_dic[QuoteFields.date_time] = bottomSliderText;
            Kline_dic[QuoteFields.data] = leftSliderText;
            Kline_dic[QuoteFields.open] = item.TradingOpen;
            Kline_dic[QuoteFields.close] = item.TradingClose;
            Kline_dic[QuoteFields.high] = item.TradingHigh;
            Kline_dic[QuoteFields.low] = item.TradingLow;
            Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / prevClose * 100;
            // Amplitude as a percent of the previous close: high 12, low 9 and prev 10 give 30.
            Kline_dic[QuoteFields.amplitudeplus] = (item.TradingHigh - item.TradingLow) / prevClose * 100;
            Kline_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
            Kline_dic[QuoteFields.transaction_amount] = item.TradingVolumeAmount;
            // Bond markets get no turnover_rate key at all, rather than a zero value.
            if (!Security.Market.IsOneofBonds())
            {
                Kline_dic[QuoteFields.turnover_rate] = item.TradingTurnoverRate;
            }
        }

        public void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
        {
            Trend_dic.Clear();
            // tradingTime must be a key of PointDatas. preTime is looked up only when the point is
            // not the first one.
            var item = tradingTrendDatas.PointDatas[tradingTime];
            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = item.TradingLatest;
            // Rounded to decimalDigit places: latest 10.256, previous 10.1 and two digits give
            // 0.16. The percentage on the next line is not rounded, and it divides by the point's
            // own TradingPreClose, not by the series PrevClose written above.
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
            Trend_dic[QuoteFields.average_price] = item.TradingAverage;
            Trend_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
            // TradingSumAmount is cumulative, so one minute's amount is its difference from the
            // point at preTime: 1500 now and 1000 before give 500. At pointer index 0 the
            // cumulative value is used as is and preTime is never read.
            Trend_dic[QuoteFields.transaction_amount] = pointerIndex == 0 ? item.TradingSumAmount : (item.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount);
        }

        public void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
        {
            Trend_dic.Clear();
            var item = tradingTrendDatas.PointDatas[tradingTime];
            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = item.TradingLatest;
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
            Trend_dic[QuoteFields.average_price] = item.TradingAverage;
            Trend_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
            // Same as the move path, except that the first point is detected from the point's own
            // Index rather than from a pointer position passed in by the caller.
            Trend_dic[QuoteFields.transaction_amount] = item.Index == 0 ? item.TradingSumAmount : (item.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount);
        }

        /// <summary>
        /// A new list is built on each call, so a caller may change it without affecting later
        /// calls.
        /// </summary>
        public List<QuoteField> GetFloatFields()
        {
            return new List<QuoteField>()
            {
                QuoteFields.prev_close,
                QuoteFields.date_time,
                QuoteFields.latest,
                QuoteFields.rise_amountplus,
                QuoteFields.rise_percentage,
                QuoteFields.average_price,
                QuoteFields.transactionLatestVolume,
                QuoteFields.transaction_amount,
            };
        }
    }
}
