/*
 * Gives a reduced tooltip for the remaining markets. K-line panels show only previous close, the
 * two slider texts, open, close, high, low and change percentage. Trend panels show only prices,
 * average and change, with no volume or amount. Each call clears the caller's dictionary before
 * writing, and the two trend methods are virtual and identical, so a subclass can extend either
 * path on its own.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	public class PageStrategyRest : IPageStrategy
	{
		public Security Security { get; set; }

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
			// Change is measured against the absolute previous close, e.g. prev 8 and close 8.2
			// give 2.5. No amplitude is written for this strategy.
			Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / priceBase * 100;
		}

		public virtual void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
		{
			Trend_dic.Clear();
			// tradingTime must exist in PointDatas. preTime is never read here, because no amount
			// is derived.
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			// This is rounded to decimalDigit places with Math.Round's default to-even midpoint
			// rule, so 0.25 with 1 digit becomes 0.2.
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
		}

		public virtual void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
		{
			Trend_dic.Clear();
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
		}

		public List<QuoteField> GetFloatFields()
		{
			// A new list is built on each call, so callers can modify it freely.
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage
			};
		}
	}
}
