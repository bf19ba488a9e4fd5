/*
 * Produces floating-panel values for the securities this strategy serves, from either a K-line bar
 * or an intraday trend point. K-line panels get prices, change, amplitude, volume and amount;
 * trend panels get price, change, volume and per-point amount, but no average. Each call empties
 * the caller's dictionary first. The two trend methods share the same arithmetic and differ only
 * in how they detect the first point.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	internal class PageStrategyTHSI : IPageStrategy
	{
		public Security Security { get; set; }

		public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
		{
			Kline_dic.Clear();
			// The base is the absolute previous close, so prev 25, high 26 and low 24.5 give an
			// amplitude of 1.5 / 25 * 100 = 6.
			double priceBase = Math.Abs(item.TradingPrevClose);
			Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
			Kline_dic[QuoteFields.date_time] = bottomSliderText;

			Kline_dic[QuoteFields.data] = leftSliderText;
			Kline_dic[QuoteFields.open] = item.TradingOpen;
			Kline_dic[QuoteFields.close] = item.TradingClose;
			Kline_dic[QuoteFields.high] = item.TradingHigh;
			Kline_dic[QuoteFields.low] = item.TradingLow;
			Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / priceBase * 100;
			Kline_dic[QuoteFields.amplitudeplus] = (item.TradingHigh - item.TradingLow) / priceBase * 100;
			Kline_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
			// The bar's TradingVolumeAmount is taken as is, with no differencing, unlike the trend
			// amount.
			Kline_dic[QuoteFields.transaction_amount] = item.TradingVolumeAmount;
		}

        public void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
        {
            Trend_dic.Clear();
            // tradingTime selects the point. The series PrevClose shown next can differ from the
            // point's TradingPreClose, which is what the change is measured against.
            var point = tradingTrendDatas.PointDatas[tradingTime];

            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = point.TradingLatest;
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
            Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
            // Running totals are differenced against preTime, so 900,000 now and 860,000 at
            // preTime give 40,000. When pointerIndex is 0, no earlier point is read.
            Trend_dic[QuoteFields.transaction_amount] = pointerIndex == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
        }

        public void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
        {
            Trend_dic.Clear();
            var point = tradingTrendDatas.PointDatas[tradingTime];

            Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
            Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
            Trend_dic[QuoteFields.latest] = point.TradingLatest;
            Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
            Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
            Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
            // Push applies the same rule, keyed on point.Index rather than on a cursor position.
            Trend_dic[QuoteFields.transaction_amount] = point.Index == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
        }

        public List<QuoteField> GetFloatFields()
		{
			// A new list is built on each call.
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage, QuoteFields.average_price,
				QuoteFields.transactionLatestVolume, QuoteFields.transaction_amount
			};
		}
	}
}
