/*
 * Builds the floating-panel values for Hong Kong spot securities from a K-line bar or an intraday
 * trend point, writing into a dictionary that the caller owns and reuses. The one piece of state
 * is set only in the constructor; it decides whether trend panels get an LX entry, and K-line
 * panels ignore it. Both trend methods share their arithmetic and differ only in whether the
 * first-point amount is chosen by cursor position or by the point's Index.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	/// <summary>
	/// 香港现货页面数据策略类
	/// </summary>
	internal class PageStrategyHSI : IPageStrategy
	{
		private bool _isNeedLead; // 如需显示领先 则创建时传值

		public Security Security { get; set; }

		/// <summary>
		/// With the default value, every trend panel includes LX; passing false leaves that key out
		/// entirely.
		/// </summary>
		public PageStrategyHSI(bool isNeedLead = true)
		{
			_isNeedLead = isNeedLead;
		}

		public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
		{
			Kline_dic.Clear();
			double priceBase = Math.Abs(item.TradingPrevClose);
			Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
			Kline_dic[QuoteFields.date_time] = bottomSliderText;

			Kline_dic[QuoteFields.data] = leftSliderText;
			Kline_dic[QuoteFields.open] = item.TradingOpen;
			Kline_dic[QuoteFields.close] = item.TradingClose;
			Kline_dic[QuoteFields.high] = item.TradingHigh;
			Kline_dic[QuoteFields.low] = item.TradingLow;
			// The percentage uses the absolute previous close as its base, so prev 20 and close 19
			// give (19 - 20) / 20 * 100 = -5.
			Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / priceBase * 100;
			Kline_dic[QuoteFields.amplitudeplus] = (item.TradingHigh - item.TradingLow) / priceBase * 100;
			Kline_dic[QuoteFields.transactionLatestVolume] = item.TradingVolume;
			Kline_dic[QuoteFields.transaction_amount] = item.TradingVolumeAmount;
		}

		public void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
		{
			Trend_dic.Clear();
			// tradingTime must be a key of PointDatas. Every value below comes from this single
			// point, except the series PrevClose and, for the amount, the point at preTime.
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
			// When enabled, LX carries the point's TradingAverage. No average_price key is written
			// in either case.
			if (_isNeedLead)
			{
				Trend_dic[QuoteFields.LX] = point.TradingAverage;
			}

			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			// The amount per point is the running total here minus the one at preTime. At
			// pointerIndex 0 the running total is used whole and no earlier point is read.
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
			if (_isNeedLead)
			{
				Trend_dic[QuoteFields.LX] = point.TradingAverage;
			}

			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			// This uses the same differencing as on move, but the first point is recognised by
			// point.Index.
			Trend_dic[QuoteFields.transaction_amount] = point.Index == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
		}

		public List<QuoteField> GetFloatFields()
		{
			// A fresh list is returned on every call.
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage, QuoteFields.average_price,
				QuoteFields.transactionLatestVolume, QuoteFields.transaction_amount
			};
		}
	}
}
