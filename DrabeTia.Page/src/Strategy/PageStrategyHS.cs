/*
 * Supplies the floating-panel values for A-share securities. For a K-line bar these are prices,
 * change, amplitude, volume, amount and, outside bond markets, turnover rate; for an intraday
 * trend point they are latest price, change, average, volume and amount. Every Cal call empties
 * the dictionary passed in and refills it, so keys from an earlier bar or point never survive.
 * Security is the only state, and only the K-line method reads it.
 */
using Privotec.Core;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
	/// <summary>
	/// 沪深市场页面数量策略
	/// </summary>
	internal class PageStrategyHS : IPageStrategy
	{
		public Security Security { get; set; }

		public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item, string leftSliderText, string bottomSliderText, bool isHK)
		{
			// Without this, keys left by an earlier call, such as turnover_rate, would carry over
			// into this bar's panel.
			Kline_dic.Clear();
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
			Kline_dic[QuoteFields.transaction_amount] = item.TradingVolumeAmount;
			// 债券不显示换手率, 其他显示
			if (!Security.Market.IsOneofBonds())
			{
				Kline_dic[QuoteFields.turnover_rate] = item.TradingTurnoverRate;
			}
		}

		public void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic, TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, int pointerIndex, bool isHK)
		{
			Trend_dic.Clear();
			var point = tradingTrendDatas.PointDatas[tradingTime];

			Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
			Trend_dic[QuoteFields.date_time] = point.TradingTime.ToString("HH:mm");
			Trend_dic[QuoteFields.latest] = point.TradingLatest;
			// The change is rounded to decimalDigit places, so latest 3.456 against 3.4 with 2
			// digits shows 0.06. The percentage on the next line is not rounded, and it uses the
			// point's own TradingPreClose rather than the series PrevClose shown above.
			Trend_dic[QuoteFields.rise_amountplus] = Math.Round(point.TradingLatest - point.TradingPreClose, decimalDigit);
			Trend_dic[QuoteFields.rise_percentage] = (point.TradingLatest - point.TradingPreClose) / point.TradingPreClose * 100;
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			// On move, the first-point case is decided by the cursor's pointerIndex. For any other
			// index, preTime must be a key of PointDatas, because the amount is the difference of
			// the two running totals.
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
			Trend_dic[QuoteFields.average_price] = point.TradingAverage;
			Trend_dic[QuoteFields.transactionLatestVolume] = point.TradingVolume;
			// On push, the first-point case comes from the point's own Index instead of a cursor
			// position.
			Trend_dic[QuoteFields.transaction_amount] = point.Index == 0 ? point.TradingSumAmount : point.TradingSumAmount - tradingTrendDatas.PointDatas[preTime].TradingSumAmount;
		}

		public List<QuoteField> GetFloatFields()
		{
			// A new list is built on each call, so a caller may change it without affecting later
			// calls.
			return new List<QuoteField>()
			{
				QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus, QuoteFields.rise_percentage, QuoteFields.average_price,
				QuoteFields.transactionLatestVolume, QuoteFields.transaction_amount
			};
		}
	}
}
