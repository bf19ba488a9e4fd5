/*
 * Fills tooltip values for Shanghai gold contracts: a K-line bar's prices, amplitude, change and
 * volume, or an intraday point's price, change, average and volume. Neither chart shows an amount.
 * Each method clears the dictionary passed in first, so only the keys it writes remain. The trend
 * methods are virtual and compute the same values.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	public class PageStrategyShangHaiGold : IPageStrategy
	{
		public Security Security { get; set; }

		public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
		{
			Kline_dic.Clear();
			// Both ratios below divide by the absolute previous close, so prev 400, high 404 and
			// low 398 give an amplitude of 6 / 400 * 100 = 1.5.
			double priceBase = Math.Abs(item.TradingPrevClose);
			Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
			Kline_dic[QuoteFields.date_time] = bottomSliderText;

			Kline_dic[QuoteFields.data] = leftSliderText;
			Kline_dic[QuoteFields.open] = item.TradingOpen;
			Kline_dic[QuoteFields.high] = item.TradingHigh;
			Kline_dic[QuoteFields.low] = item.TradingLow;
			Kline_dic[QuoteFields.close] = item.TradingClose;
			Kline_dic[QuoteFields.amplitudeplus] = (item.TradingHigh - item.TradingLow) / priceBase * 100;
			Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / priceBase * 100;
			// Bar volume is stored under transaction_volume_shou here, whereas the trend methods
			// store point volume under transactionLatestVolume.
			Kline_dic[QuoteFields.transaction_volume_shou] = item.TradingVolume;
		}

		public virtual void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
		{
			Trend_dic.Clear();
			// Only tradingTime is looked up; preTime is not used, because nothing is differenced
			// between points.
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			// The change percentage divides by the point's own TradingPreClose as given, not its
			// absolute value, so 398 against 400 gives -0.5.
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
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
		}

		public List<QuoteField> GetFloatFields()
		{
			// Lists the same seven keys the trend methods write, in a new list built on every
			// call.
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage, QuoteFields.average_price, 
				QuoteFields.transactionLatestVolume
			};
		}
	}
}
