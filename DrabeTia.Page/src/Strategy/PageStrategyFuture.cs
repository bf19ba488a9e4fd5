/*
 * Fills a dictionary owned by the caller with tooltip values for one futures K-line bar or one
 * intraday trend point, and reports which fields the trend panel lists. Each Cal method clears the
 * dictionary first and then writes only its own keys, so the caller reads exactly what the last
 * call wrote. The two trend methods compute the same values and differ only in what decides the
 * first-point case: the cursor's pointerIndex on move and the point's own Index on push. Both are
 * virtual, so a subclass can replace either path.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	public class PageStrategyFuture : IPageStrategy
	{
		public Security Security { get; set; }

		public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
		{
			Kline_dic.Clear();
			// Dividing by the absolute previous close ties the sign of the change and amplitude to
			// the price move even when the previous close is negative; for example prev 10 and
			// close 10.5 give (10.5 - 10) / 10 * 100 = 5.
			double priceBase = Math.Abs(item.TradingPrevClose);
			Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
			Kline_dic[QuoteFields.date_time] = bottomSliderText;

			Kline_dic[QuoteFields.data] = leftSliderText;
			Kline_dic[QuoteFields.open] = item.TradingOpen;
			Kline_dic[QuoteFields.close] = item.TradingClose;
			Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / priceBase * 100;
			Kline_dic[QuoteFields.high] = item.TradingHigh;
			Kline_dic[QuoteFields.low] = item.TradingLow;
			// Amplitude is the bar's range over the previous close: high 11, low 9.8 and prev 10
			// give 1.2 / 10 * 100 = 12.
			Kline_dic[QuoteFields.amplitudeplus] = (item.TradingHigh - item.TradingLow) / priceBase * 100;
			Kline_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
			Kline_dic[QuoteFields.transaction_amount] = item.TradingVolumeAmount;
		}

		public virtual void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
		{
			Trend_dic.Clear();
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			// TradingSumAmount is treated as a running total, so this point's amount is its total
			// minus the total at preTime, e.g. 1,450,000 - 1,200,000 = 250,000. At index 0 the
			// running total is used whole and preTime is not looked up.
			Trend_dic[QuoteFields.transaction_amount] = pointerIndex == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
		}

		public virtual void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
		{
			Trend_dic.Clear();
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			Trend_dic[QuoteFields.transaction_amount] = point.Index == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
		}

		public List<QuoteField> GetFloatFields()
		{
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage, QuoteFields.average_price,
				QuoteFields.transactionLatestVolume, QuoteFields.transaction_amount
			};
		}
	}
}
