/*
 * Fills the hover tooltips of forex charts from the bar or point under the cursor, or from a
 * pushed quote. Each call empties the caller's dictionary and writes values keyed by QuoteField,
 * computing change percent, change amount and amplitude from a previous close. GetFloatFields
 * lists the fields shown in intraday tooltips, which are the same keys the intraday methods write.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.Util;

namespace DrabeTia.Page.Strategy;

/// <summary>
/// 外汇策略
/// </summary>
public class PageStrategyForeignExchange : IPageStrategy  
{
    public Security Security { get; set; }

    /// <summary>
    /// K线中十字坐标移动时的悬浮窗内容计算
    /// </summary>
    /// <param name="Kline_dic"></param>
    /// <param name="item"></param>
    /// <param name="leftSliderText"></param>
    /// <param name="bottomSliderText"></param>
    public void CalKLineFloatWindowItemsOnMove(Dictionary<QuoteField, object> Kline_dic, SecurityKLineData item,
        string leftSliderText, string bottomSliderText, bool isHK)
    {
        // Cleared first so keys from an earlier bar, or from an intraday fill, do not stay in the
        // tooltip.
        Kline_dic.Clear();
        // The absolute previous close is the divisor, so the sign of both ratios follows only the
        // numerator.
        double prevClose = Math.Abs(item.TradingPrevClose);
        // The tooltip shows the raw previous close, not its absolute value.
        Kline_dic[QuoteFields.prev_close] = item.TradingPrevClose;
        Kline_dic[QuoteFields.date_time] = bottomSliderText;
        Kline_dic[QuoteFields.data] = leftSliderText;
        Kline_dic[QuoteFields.open] = item.TradingOpen;
        Kline_dic[QuoteFields.close] = item.TradingClose;
        Kline_dic[QuoteFields.high] = item.TradingHigh;
        Kline_dic[QuoteFields.low] = item.TradingLow;
        // Example: close 1.1050 and previous close 1.1000 give 0.0050 / 1.1000 * 100 ≈ 0.4545.
        Kline_dic[QuoteFields.rise_percentage] = (item.TradingClose - item.TradingPrevClose) / prevClose * 100;
        // Amplitude is the bar's high-low span over the previous close. Example: high 1.1080, low
        // 1.0980 and previous close 1.1000 give 0.0100 / 1.1000 * 100 ≈ 0.909. A previous close of
        // zero makes both ratios infinite or NaN, because double division does not throw.
        Kline_dic[QuoteFields.amplitudeplus] = ((item.TradingHigh - item.TradingLow) / prevClose) * 100;
    }

    /// <summary>
    /// 分时中十字坐标移动时的悬浮窗内容计算
    /// </summary>
    /// <param name="Trend_dic"></param>
    /// <param name="tradingTrendDatas"></param>
    /// <param name="tradingTime"></param>
    /// <param name="preTime"></param>
    /// <param name="decimalDigit"></param>
    public virtual void CalTrendFloatWindowItemsOnMove(Dictionary<QuoteField, object> Trend_dic,
        TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit,int pointerIndex, bool isHK)
    {
        Trend_dic.Clear();
        // The point is looked up by its trading time, so tradingTime must be a time present in
        // PointDatas.
        SecurityPointData item = tradingTrendDatas.PointDatas[tradingTime];
        // The displayed previous close comes from the series, while the change figures below use
        // the point's own TradingPreClose.
        Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
        Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
        Trend_dic[QuoteFields.latest] = item.TradingLatest;
        // Only the change amount is rounded, to decimalDigit places. Example: latest 1.10523 and
        // previous 1.10000 with 4 digits give 0.0052; the percent stays unrounded.
        Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
        Trend_dic[QuoteFields.rise_percentage] =
            (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
    }

    /// <summary>
    /// 分时行情推送时的悬浮窗内容计算
    /// </summary>
    /// <param name="Trend_dic"></param>
    /// <param name="tradingTrendDatas"></param>
    /// <param name="tradingTime"></param>
    /// <param name="preTime"></param>
    /// <param name="decimalDigit"></param>
    public virtual void CalTrendFloatWindowItemsOnPush(Dictionary<QuoteField, object> Trend_dic,
        TradingTrendData tradingTrendDatas, DateTime tradingTime, DateTime preTime, int decimalDigit, bool isHK)
    {
        // Writes the same five keys with the same formulas as the move handler, so a pushed quote
        // and a hovered point show alike.
        Trend_dic.Clear();
        SecurityPointData item = tradingTrendDatas.PointDatas[tradingTime];
        Trend_dic[QuoteFields.prev_close] = tradingTrendDatas.PrevClose;
        Trend_dic[QuoteFields.date_time] = item.TradingTime.ToString("HH:mm");
        Trend_dic[QuoteFields.latest] = item.TradingLatest;
        Trend_dic[QuoteFields.rise_amountplus] = Math.Round(item.TradingLatest - item.TradingPreClose, decimalDigit);
        Trend_dic[QuoteFields.rise_percentage] =
            (item.TradingLatest - item.TradingPreClose) / item.TradingPreClose * 100;
    }


    /// <summary>
    /// 内容悬浮窗中展示的字段
    /// </summary>
    public List<QuoteField> GetFloatFields()
    {
        // A new list is built on every call, so callers may change it without affecting later
        // calls. These five keys match what the intraday methods write. The K-line method writes
        // others, such as open, high, low and amplitude.
        List<QuoteField> fields = new List<QuoteField>
        {
            QuoteFields.prev_close, QuoteFields.date_time, QuoteFields.latest, QuoteFields.rise_amountplus,
            QuoteFields.rise_percentage,
        };
        return fields;
    }
}
