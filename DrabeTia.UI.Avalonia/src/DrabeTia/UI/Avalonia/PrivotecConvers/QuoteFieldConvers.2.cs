/*
 * Turns raw quote values into display text and colour keys for a quote screen. Two static
 * dictionaries give each quote field a number format and a colour rule, and GetBrushKey turns the
 * fixed colour rules into theme brush keys. Helper methods shorten large amounts with 亿 or 万
 * suffixes and turn packed integer codes for limit-up streaks and board types into labels,
 * returning "--" when there is nothing to show. GenePercentConverter is a binding converter that
 * picks a rise, fall or neutral brush from the sign in already formatted percent text. No mutable
 * state is kept; the maps are built once, when the class is first used.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Privotec;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Common;
using DrabeTia.Glue;
using DrabeTia.Glue.Utility;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Media;
using System.Linq;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// Holds the field-to-format and field-to-colour tables and the text helpers. Every member is
    /// static, so callers never need an instance.
    /// </summary>
    public static class QuoteFieldConvers
    {
        /// <summary>
        /// The number format for each quote field. The collection initializer calls Add for every
        /// pair, so a repeated key throws while the static fields are being initialized. The class
        /// then fails on its first use, rather than one entry quietly replacing another. The field
        /// is readonly only as a reference, so code in the same assembly can still change its
        /// contents. The two maps are separate dictionaries: a field added here gets no colour rule
        /// until it is also listed in ColorMap.
        /// </summary>
        internal static readonly Dictionary<QuoteField, FieldValueFormat> TextMap = new Dictionary<QuoteField, FieldValueFormat>()
        {
           { QuoteFields.full_code,FieldValueFormat.Code },
           { QuoteFields.security_name,FieldValueFormat.Text },
           { QuoteFields.high,FieldValueFormat.MarketPrice },
           { QuoteFields.open,FieldValueFormat.MarketPrice },
           { QuoteFields.low,FieldValueFormat.MarketPrice },
           { QuoteFields.prev_close,FieldValueFormat.MarketPrice },
           { QuoteFields.transaction_volume,FieldValueFormat.MarketVolume },
           { QuoteFields.transaction_amount,FieldValueFormat.Number },
           { QuoteFields.lowerlim,FieldValueFormat.MarketPrice },
           { QuoteFields.upperlim,FieldValueFormat.MarketPrice },
           { QuoteFields.latest,FieldValueFormat.MarketPrice },
           { QuoteFields.rise_percentage,FieldValueFormat.PlusPercentage },
           { QuoteFields.rise_amount,FieldValueFormat.MarketPrice },
           { QuoteFields.DDE_MONEY,FieldValueFormat.PlusNumber },
           { QuoteFields.DDE,FieldValueFormat.MarketPrice },
           { QuoteFields.volume_ratio,FieldValueFormat.Precise },
           { QuoteFields.rise_per_five_minutes,FieldValueFormat.Percentage },
           { QuoteFields.market_capitalization,FieldValueFormat.Number },
           { QuoteFields.LTSZ,FieldValueFormat.Number },
           { QuoteFields.turnover_rate,FieldValueFormat.Percentage },
           { QuoteFields.amplitude,FieldValueFormat.Percentage },
           { QuoteFields.price_to_earning_ratio_new,FieldValueFormat.EarningRatio },
           { QuoteFields.out_volume,FieldValueFormat.MarketVolume },
           { QuoteFields.in_volume,FieldValueFormat.MarketVolume },
           { QuoteFields.ZHANGDIFU_5D,FieldValueFormat.Percentage },
           { QuoteFields.ZHANGDIFU_10D,FieldValueFormat.Percentage },
           { QuoteFields.ZHANGDIFU_20D,FieldValueFormat.Percentage },
           { QuoteFields.ZGB,FieldValueFormat.Number },
           { QuoteFields.outstanding_shares,FieldValueFormat.Number },
           { QuoteFields.price_earnings_ttm,FieldValueFormat.EarningRatio },
           { QuoteFields.static_price_earnings,FieldValueFormat.EarningRatio },
           { QuoteFields.real_turnover_rate,FieldValueFormat.Percentage },
           { QuoteFields.average_price,FieldValueFormat.MarketPrice },
           { QuoteFields.date_time,FieldValueFormat.Text },
           { QuoteFields.close,FieldValueFormat.MarketPrice },
           { QuoteFields.transactionLatestVolume,FieldValueFormat.Number },
           { QuoteFields.data,FieldValueFormat.Text },
           { QuoteFields.amplitudeplus,FieldValueFormat.PlusPercentage2 },
           { QuoteFields.rise_amountplus,FieldValueFormat.PlusMarketPrice },
           { QuoteFields.rise_limit_count,FieldValueFormat.Count },
           { QuoteFields.rise_count,FieldValueFormat.Count },
           { QuoteFields.fall_count,FieldValueFormat.Count },
           { QuoteFields.BLOCK_DDE,FieldValueFormat.MarketPrice },
           { QuoteFields.NCZJ,FieldValueFormat.PlusPercentage },
           { QuoteFields.shared_capitalization,FieldValueFormat.Number },
           { QuoteFields.industry,FieldValueFormat.Text },
           { QuoteFields.latest_transaction_volume_shou,FieldValueFormat.MarketVolume},
           { QuoteFields.bid_price_1,FieldValueFormat.MarketPrice },
           { QuoteFields.ask_price_1,FieldValueFormat.MarketPrice },
           { QuoteFields.bid_count_1,FieldValueFormat.Number },
           { QuoteFields.ask_count_1,FieldValueFormat.Number },
           { QuoteFields.commission_ratio,FieldValueFormat.MarketPrice },
           { QuoteFields.transaction_count,FieldValueFormat.Count },
           { QuoteFields.new_in_volume,FieldValueFormat.MarketVolume },
           { QuoteFields.all_day_contribution,FieldValueFormat.PlusMarketPrice },
           { QuoteFields.MEIBISHOU,FieldValueFormat.Count },
           { QuoteFields.price_to_book_ratio,FieldValueFormat.Brand127Price },
           { QuoteFields.BLOCK_ACCER,FieldValueFormat.PlusPercentage },
           { QuoteFields.YYZSR,FieldValueFormat.Number },
           { QuoteFields.ZYZZL,FieldValueFormat.Percentage },
           { QuoteFields.zxjlr,FieldValueFormat.Number },
           { QuoteFields.JLRZZL,FieldValueFormat.Percentage2 },
           { QuoteFields.KFJLR,FieldValueFormat.Number },
           { QuoteFields.ZCZJ,FieldValueFormat.Number },
           { QuoteFields.FZHJ,FieldValueFormat.Number },
           { QuoteFields.total_shareholders_equity,FieldValueFormat.Number },
           { QuoteFields.JYJE,FieldValueFormat.Number },
           { QuoteFields.TZXJLJE,FieldValueFormat.Number },
           { QuoteFields.CZXJLJE,FieldValueFormat.Number },
           { QuoteFields.KFJLRTB,FieldValueFormat.Percentage2 },
           { QuoteFields.MGSY,FieldValueFormat.UnitYuan3 },
           { QuoteFields.JZCMG,FieldValueFormat.UnitYuan3 },
           { QuoteFields.MLL,FieldValueFormat.Percentage2 },
           { QuoteFields.JLL,FieldValueFormat.Percentage2 },
           { QuoteFields.ROE,FieldValueFormat.Percentage2 },
           { QuoteFields.ZCFZL,FieldValueFormat.Percentage2 },
           { QuoteFields.SYJZCB,FieldValueFormat.Percentage2 },
           { QuoteFields.ZYZGBB,FieldValueFormat.Percentage2 },
           { QuoteFields.CDKBL,FieldValueFormat.Percentage },
           { QuoteFields.SXFJYJ,FieldValueFormat.Number },
           { QuoteFields.LXJSR,FieldValueFormat.Number },
           { QuoteFields.YZBF,FieldValueFormat.Number },
           { QuoteFields.TBL,FieldValueFormat.Percentage },
           { QuoteFields.YFFYL,FieldValueFormat.Percentage },
           { QuoteFields.XJDZB,FieldValueFormat.Percentage },
           { QuoteFields.TCYSKHZCFZL,FieldValueFormat.Percentage },
           { QuoteFields.BLDKL,FieldValueFormat.Percentage },
           { QuoteFields.TZSY,FieldValueFormat.Number },
           { QuoteFields.RCZJ,FieldValueFormat.Number },
           { QuoteFields.CFCZL,FieldValueFormat.Percentage },
           { QuoteFields.XSFYL,FieldValueFormat.Percentage },
           { QuoteFields.JFZL,FieldValueFormat.Percentage },
           { QuoteFields.buy_in,FieldValueFormat.MarketPrice },
           { QuoteFields.buy_out,FieldValueFormat.MarketPrice },
           { QuoteFields.trading_unit,FieldValueFormat.Text },
           { QuoteFields.lower_spread,FieldValueFormat.MarketPrice },
           { QuoteFields.trading_count,FieldValueFormat.Text },
           { QuoteFields.ZGJ52Z,FieldValueFormat.MarketPrice },
           { QuoteFields.ZDJ52Z,FieldValueFormat.MarketPrice },
           { QuoteFields.CYSSJJJY,FieldValueFormat.Text },
           { QuoteFields.CYSCBDTJJZ,FieldValueFormat.Text },
           { QuoteFields.JLR,FieldValueFormat.Number },
           { QuoteFields.MGYL,FieldValueFormat.MarketPrice },
           { QuoteFields.net_assets_per_share,FieldValueFormat.MarketPrice },
           { QuoteFields.zylrl,FieldValueFormat.PlusPercentage },
           { QuoteFields.ZCFZBL,FieldValueFormat.PlusPercentage },
           { QuoteFields.DadanJingE,FieldValueFormat.PlusNumber },
           { QuoteFields.ZLLR,FieldValueFormat.Text },
           { QuoteFields.ZLLC,FieldValueFormat.Text },
           { QuoteFields.ZLJLR,FieldValueFormat.Text },
           { QuoteFields.total_capitalization,FieldValueFormat.Number },
           { QuoteFields.bid_count,FieldValueFormat.MarketVolume },
           { QuoteFields.ask_count,FieldValueFormat.MarketVolume },
           { QuoteFields.PPJS,FieldValueFormat.Number },
           { QuoteFields.BUYMONEY5,FieldValueFormat.Number },
           { QuoteFields.SELLMONEY5,FieldValueFormat.Number },
           { QuoteFields.LX,FieldValueFormat.MarketPrice },
           { QuoteFields.CJL,FieldValueFormat.MarketVolume },
           { QuoteFields.RiseLimitType,FieldValueFormat.RiseUpLimitType },
           { QuoteFields.RiseLimitState,FieldValueFormat.RiseUpLimitState },
           { QuoteFields.GM,FieldValueFormat.Number },
           { QuoteFields.SYGM,FieldValueFormat.Number },
           { QuoteFields.ZGDM,FieldValueFormat.Text },
           { QuoteFields.ZGJC,FieldValueFormat.Text },
           { QuoteFields.ZGJG,FieldValueFormat.Precise },
           { QuoteFields.GZJG,FieldValueFormat.MarketPrice },
           { QuoteFields.ZGJZ,FieldValueFormat.MarketPrice },
           { QuoteFields.ZGYJ,FieldValueFormat.PlusPercentage },
           { QuoteFields.CZJZ,FieldValueFormat.MarketPrice },
           { QuoteFields.QQJZ,FieldValueFormat.MarketPrice },
           { QuoteFields.FullPrice,FieldValueFormat.Number },
           { QuoteFields.YJLX,FieldValueFormat.MarketPrice },
           { QuoteFields.Interest,FieldValueFormat.Precise },
           { QuoteFields.ZGZF,FieldValueFormat.PlusPercentage },
           { QuoteFields.ZGIndustry,FieldValueFormat.Text },
           { QuoteFields.futures_rise_one_minutes, FieldValueFormat.PlusPercentage},
           { QuoteFields.TLKJ, FieldValueFormat.Number3 },
           { QuoteFields.PZ, FieldValueFormat.Text },
           { QuoteFields.ZQYE, FieldValueFormat.Number },
           { QuoteFields.ZGQSR, FieldValueFormat.Text },
           { QuoteFields.HQSYL, FieldValueFormat.Precise4 },
           { QuoteFields.ETFJZZD, FieldValueFormat.Precise4 },
           { QuoteFields.ETFJZZDF, FieldValueFormat.PlusPercentage },
           { QuoteFields.ETFYJ, FieldValueFormat.Precise3 },
           { QuoteFields.ETFYJL, FieldValueFormat.PlusPercentage },
           { QuoteFields.JJJZ, FieldValueFormat.MarketPrice },
           { QuoteFields.DefineVoteRightDiff, FieldValueFormat.Text },
           { QuoteFields.NotYepEarning, FieldValueFormat.Text },
           { QuoteFields.IsReg, FieldValueFormat.Text },
           { QuoteFields.DefineIsReg, FieldValueFormat.Text },
           { QuoteFields.IsXieYi, FieldValueFormat.Text }

        };

        /// <summary>
        /// The colour rule for each quote field, built under the same duplicate-key rule as
        /// TextMap. Fixed rules such as Rise, Fall, Unchanged and Macro colour a field the same way
        /// whatever its value. That is how bid counts always show as Rise and ask counts as Fall.
        /// RiseFallByPreClose and RiseFallByZero can only be settled by comparing the value with
        /// something, so GetBrushKey on its own cannot resolve them.
        /// </summary>
        internal static readonly Dictionary<QuoteField, FieldValueColor> ColorMap = new Dictionary<QuoteField, FieldValueColor>()
        {
           { QuoteFields.full_code,FieldValueColor.SelfStockName },
           { QuoteFields.security_name,FieldValueColor.SelfStockName },
           { QuoteFields.high,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.open,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.low,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.prev_close,FieldValueColor.Unchanged },
           { QuoteFields.transaction_volume,FieldValueColor.Macro },
           { QuoteFields.transaction_amount,FieldValueColor.Macro },
           { QuoteFields.lowerlim,FieldValueColor.Fall },
           { QuoteFields.upperlim,FieldValueColor.Rise },
           { QuoteFields.latest,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.rise_percentage,FieldValueColor.RiseFallByZero },
           { QuoteFields.rise_amount,FieldValueColor.RiseFallByZero },
           { QuoteFields.DDE_MONEY,FieldValueColor.RiseFallByZero },
           { QuoteFields.DDE,FieldValueColor.RiseFallByZero },
           { QuoteFields.volume_ratio,FieldValueColor.Macro },
           { QuoteFields.rise_per_five_minutes,FieldValueColor.RiseFallByZero },
           { QuoteFields.market_capitalization,FieldValueColor.Macro },
           { QuoteFields.LTSZ,FieldValueColor.Macro },
           { QuoteFields.turnover_rate,FieldValueColor.Macro },
           { QuoteFields.amplitude,FieldValueColor.Macro },
           { QuoteFields.price_to_earning_ratio_new,FieldValueColor.Macro },
           { QuoteFields.out_volume,FieldValueColor.Rise },
           { QuoteFields.in_volume,FieldValueColor.Fall },
           { QuoteFields.ZHANGDIFU_5D,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZHANGDIFU_10D,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZHANGDIFU_20D,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZGB,FieldValueColor.Macro },
           { QuoteFields.outstanding_shares,FieldValueColor.Macro },
           { QuoteFields.price_earnings_ttm,FieldValueColor.Macro },
           { QuoteFields.static_price_earnings,FieldValueColor.Macro },
           { QuoteFields.real_turnover_rate,FieldValueColor.Macro },
           { QuoteFields.average_price,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.date_time,FieldValueColor.Unchanged },
           { QuoteFields.close,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.transactionLatestVolume,FieldValueColor.Macro },
           { QuoteFields.data,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.amplitudeplus,FieldValueColor.Macro },
           { QuoteFields.rise_amountplus,FieldValueColor.RiseFallByZero },
           { QuoteFields.rise_limit_count,FieldValueColor.Macro },
           { QuoteFields.rise_count,FieldValueColor.Rise },
           { QuoteFields.fall_count,FieldValueColor.Fall },
           { QuoteFields.BLOCK_DDE,FieldValueColor.RiseFallByZero },
           { QuoteFields.NCZJ,FieldValueColor.RiseFallByZero },
           { QuoteFields.shared_capitalization,FieldValueColor.Macro },
           { QuoteFields.industry,FieldValueColor.Macro },
           { QuoteFields.latest_transaction_volume_shou,FieldValueColor.Macro },
           { QuoteFields.bid_price_1,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.ask_price_1,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.bid_count_1,FieldValueColor.Rise },
           { QuoteFields.ask_count_1,FieldValueColor.Fall },
           { QuoteFields.commission_ratio,FieldValueColor.RiseFallByZero },
           { QuoteFields.transaction_count,FieldValueColor.Macro },
           { QuoteFields.new_in_volume,FieldValueColor.Fall },
           { QuoteFields.all_day_contribution,FieldValueColor.RiseFallByZero },
           { QuoteFields.MEIBISHOU,FieldValueColor.Macro },
           { QuoteFields.price_to_book_ratio,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.BLOCK_ACCER,FieldValueColor.RiseFallByZero },
           { QuoteFields.YYZSR,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZYZZL,FieldValueColor.RiseFallByZero },
           { QuoteFields.zxjlr,FieldValueColor.RiseFallByZero },
           { QuoteFields.JLRZZL,FieldValueColor.RiseFallByZero },
           { QuoteFields.KFJLR,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZCZJ,FieldValueColor.Macro },
           { QuoteFields.FZHJ,FieldValueColor.Macro },
           { QuoteFields.total_shareholders_equity,FieldValueColor.Macro },
           { QuoteFields.JYJE,FieldValueColor.RiseFallByZero },
           { QuoteFields.TZXJLJE,FieldValueColor.RiseFallByZero },
           { QuoteFields.CZXJLJE,FieldValueColor.RiseFallByZero },
           { QuoteFields.KFJLRTB,FieldValueColor.RiseFallByZero },
           { QuoteFields.MGSY,FieldValueColor.RiseFallByZero },
           { QuoteFields.JZCMG,FieldValueColor.RiseFallByZero },
           { QuoteFields.MLL,FieldValueColor.RiseFallByZero },
           { QuoteFields.JLL,FieldValueColor.RiseFallByZero },
           { QuoteFields.ROE,FieldValueColor.Macro },
           { QuoteFields.ZCFZL,FieldValueColor.Macro },
           { QuoteFields.SYJZCB,FieldValueColor.Macro },
           { QuoteFields.ZYZGBB,FieldValueColor.Macro },
           { QuoteFields.CDKBL,FieldValueColor.RiseFallByZero },
           { QuoteFields.SXFJYJ,FieldValueColor.Macro },
           { QuoteFields.LXJSR,FieldValueColor.RiseFallByZero },
           { QuoteFields.YZBF,FieldValueColor.Macro },
           { QuoteFields.TBL,FieldValueColor.Macro },
           { QuoteFields.YFFYL,FieldValueColor.Macro },
           { QuoteFields.XJDZB,FieldValueColor.Macro },
           { QuoteFields.TCYSKHZCFZL,FieldValueColor.Macro },
           { QuoteFields.BLDKL,FieldValueColor.Macro },
           { QuoteFields.TZSY,FieldValueColor.RiseFallByZero },
           { QuoteFields.RCZJ,FieldValueColor.Macro },
           { QuoteFields.CFCZL,FieldValueColor.Macro },
           { QuoteFields.XSFYL,FieldValueColor.Macro },
           { QuoteFields.JFZL,FieldValueColor.Macro },
           { QuoteFields.buy_in,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.buy_out,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.trading_unit,FieldValueColor.Macro },
           { QuoteFields.lower_spread,FieldValueColor.RiseFallByZero },
           { QuoteFields.trading_count,FieldValueColor.Macro },
           { QuoteFields.ZGJ52Z,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.ZDJ52Z,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.CYSSJJJY,FieldValueColor.Macro },
           { QuoteFields.CYSCBDTJJZ,FieldValueColor.Macro },
           { QuoteFields.JLR,FieldValueColor.RiseFallByZero },
           { QuoteFields.MGYL,FieldValueColor.Unchanged },
           { QuoteFields.net_assets_per_share,FieldValueColor.RiseFallByZero },
           { QuoteFields.zylrl,FieldValueColor.Macro },
           { QuoteFields.ZCFZBL,FieldValueColor.Macro },
           { QuoteFields.DadanJingE,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZLLR,FieldValueColor.Rise },
           { QuoteFields.ZLLC,FieldValueColor.Fall },
           { QuoteFields.ZLJLR,FieldValueColor.RiseFallByZero },
           { QuoteFields.total_capitalization,FieldValueColor.Macro },
           { QuoteFields.bid_count,FieldValueColor.Rise },
           { QuoteFields.ask_count,FieldValueColor.Fall },
           { QuoteFields.PPJS,FieldValueColor.Unchanged },
           { QuoteFields.BUYMONEY5,FieldValueColor.Rise },
           { QuoteFields.SELLMONEY5,FieldValueColor.Fall },
           { QuoteFields.LX,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.CJL,FieldValueColor.Macro },
           { QuoteFields.RiseLimitState,FieldValueColor.Macro },
           { QuoteFields.RiseLimitType,FieldValueColor.Macro },
           { QuoteFields.GM,FieldValueColor.Macro },
           { QuoteFields.SYGM,FieldValueColor.Macro },
           { QuoteFields.ZGDM,FieldValueColor.Macro },
           { QuoteFields.ZGJC,FieldValueColor.SecurityName },
           { QuoteFields.ZGJG,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.GZJG,FieldValueColor.Macro },
           { QuoteFields.ZGJZ,FieldValueColor.Macro },
           { QuoteFields.ZGYJ,FieldValueColor.RiseFallByZero },
           { QuoteFields.CZJZ,FieldValueColor.Macro },
           { QuoteFields.QQJZ,FieldValueColor.Macro },
           { QuoteFields.FullPrice,FieldValueColor.Macro },
           { QuoteFields.YJLX,FieldValueColor.RiseFallByPreClose },
           { QuoteFields.Interest,FieldValueColor.Unchanged },
           { QuoteFields.ZGZF,FieldValueColor.RiseFallByZero },
           { QuoteFields.ZGIndustry,FieldValueColor.Macro},
           { QuoteFields.futures_rise_one_minutes, FieldValueColor.RiseFallByZero},
           { QuoteFields.TLKJ, FieldValueColor.RiseFallByZero },
           { QuoteFields.PZ, FieldValueColor.Macro },
           { QuoteFields.ZQYE, FieldValueColor.Macro },
           { QuoteFields.ZGQSR, FieldValueColor.Macro },
           { QuoteFields.HQSYL, FieldValueColor.RiseFallByPreClose },
           { QuoteFields.ETFJZZD, FieldValueColor.RiseFallByZero },
           { QuoteFields.ETFJZZDF, FieldValueColor.RiseFallByZero },
           { QuoteFields.ETFYJ, FieldValueColor.RiseFallByZero },
           { QuoteFields.ETFYJL, FieldValueColor.RiseFallByZero },
           { QuoteFields.JJJZ, FieldValueColor.RiseFallByPreClose },
           { QuoteFields.DefineVoteRightDiff, FieldValueColor.Macro },
           { QuoteFields.NotYepEarning, FieldValueColor.Macro },
           { QuoteFields.IsReg, FieldValueColor.Macro },
           { QuoteFields.DefineIsReg, FieldValueColor.Macro },
           { QuoteFields.IsXieYi, FieldValueColor.Macro }
        };

        /// <summary>
        /// Maps a colour rule to a theme brush key. Only the six fixed rules have cases, so any
        /// other value, including RiseFallByPreClose and RiseFallByZero from ColorMap, keeps the
        /// default C1 key. For example, Fall gives DataFall and RiseFallByZero gives C1.
        /// </summary>
        public static string GetBrushKey(FieldValueColor colorforamt)
        {
            // This default is returned for any rule the switch does not match, so the method
            // always returns a key and never throws.
            var brushKey = BrushKeys.C1;

            // Each case only swaps the key. There is no fall-through between cases, and no case
            // reads the field value.
            switch (colorforamt)
            {
                case FieldValueColor.Rise:
                    brushKey = BrushKeys.DataRise;
                    break;
                case FieldValueColor.Fall:
                    brushKey = BrushKeys.DataFall;
                    break;
                case FieldValueColor.Unchanged:
                    brushKey = BrushKeys.DataUnchanged;
                    break;
                // ColorMap uses Macro for neutral figures such as volumes, capitalizations and
                // ratios, and they all share the general field-value brush.
                case FieldValueColor.Macro:
                    brushKey = BrushKeys.DataFieldValue;
                    break;
                case FieldValueColor.SelfStockName:
                    brushKey = BrushKeys.SelfSecurityName;
                    break;
                case FieldValueColor.SecurityName:
                    brushKey = BrushKeys.SecurityName;
                    break;
            }
            return brushKey;
        }

        /// <summary>
        /// Shortens an amount to 亿 by dividing by 100000000, or to 万 by dividing by 10000, with
        /// decim digits after the point from the "F" format. Both checks use a strict greater-than,
        /// so a value exactly at a unit boundary drops to the smaller unit. With decim 2, 100000000
        /// gives "10000.00万" and 250000000 gives "2.50亿". Negative values are checked by their
        /// magnitude. The digits follow the current culture, because no format provider is
        /// passed.
        /// </summary>
        public static string GetDoubleValueText(double value, int decim)
        {
            var d = value / 100000000;
            // The largest unit is checked first so it wins: with decim 2, 5000000000 shows as
            // "50.00亿" and never reaches the 万 branch.
            if (Math.Abs(d) > 1)
            {
                // "F" is joined with decim to build a fixed-point format such as "F2", which
                // rounds the scaled value to that many decimals.
                return d.ToString(string.Format("F{0}", decim)) + "亿";
            }
            d = value / 10000;
            // This check is also strict, so exactly 10000 is not shortened and prints as
            // "10000.00" with decim 2.
            if (Math.Abs(d) > 1)
            {
                return d.ToString(string.Format("F{0}", decim)) + "万";
            }
            // Values of 10000 or less keep their own scale, for example 9876.5 with decim 1 gives
            // "9876.5".
            return value.ToString(string.Format("F{0}", decim));
        }

        /// <summary>
        /// Shortens volumes with the same units as GetDoubleValueText, but the 万 check uses
        /// greater-or-equal, so exactly 10000 becomes "1.00万" with decim 2. The 亿 check is still
        /// strict, so 100000000 gives "10000.00万". Values under 10000 ignore decim entirely and use
        /// a general format instead.
        /// </summary>
        public static string GetVolumeValueText(double value, int decim)
        {
            var d = value / 100000000;
            if (d > 1)
            {
                return d.ToString(string.Format("F{0}", decim)) + "亿";
            }
            d = value / 10000;
            // Because this check is greater-or-equal, a volume of 10000 is shown as one 万 here,
            // while GetDoubleValueText prints the same number in full.
            if (d >= 1)
            {
                return d.ToString(string.Format("F{0}", decim)) + "万";
            }
            // "G4" keeps at most four significant digits and drops trailing zeros, so 9876.4 gives
            // "9876" and 0.5 gives "0.5".
            return value.ToString("G4");
        }

        /// <summary>
        /// Decodes a packed streak code. Bits 16 to 23 give closeCount and bits 0 to 7 give
        /// continueCount; bits 8 to 15 and everything above bit 23 are masked away. Zero gives
        /// "--". Equal counts of 1 give "首板", equal larger counts give "{n}连板", and unequal counts
        /// give "{continueCount}天{closeCount}板".
        /// </summary>
        public static string GetRiseUpLimitState(int value)
        {
            // Only an exact zero takes this branch. A non-zero value whose two masked bytes are
            // both zero, such as 256, gets past it with both counts at 0 and gives "0连板".
            if (value == 0)
            {
                return "--";
            }
            // Shifting right by 16 and masking with 0xff isolates bits 16 to 23. For example,
            // 131077 (2 << 16 | 5) gives closeCount 2.
            var closeCount = (value >> 16) & 0xff;
            // Masking without a shift keeps bits 0 to 7. The same 131077 gives continueCount 5, so
            // the method returns "5天2板".
            var continueCount = (value) & 0xff;
            // Equal counts take the streak labels. For example, 196611 (3 << 16 | 3) gives "3连板",
            // and 65537 (1 << 16 | 1) gives "首板".
            if (closeCount == continueCount)
            {
                if (closeCount == 1)
                {
                    return $"首板";
                }
                // Reached only when both counts are equal and not 1, so the number shown is the
                // shared count.
                return $"{continueCount}连板";
            }
            // The counts differ here, so continueCount comes first as the span and closeCount
            // follows as the board count.
            return $"{continueCount}天{closeCount}板";
        }

        /// <summary>
        /// Maps board-type codes to labels. Only 30, 20 and 10 have a label; every other value,
        /// including 0 and negatives, gives "--".
        /// </summary>
        public static string GetRiseUpLimitType(int value)
        {
            if (value == 30)
            {
                return "一字板";
            }
            if (value == 20)
            {
                return "T字板";
            }
            if (value == 10)
            {
                return "换手板";
            }
            // This "--" matches the placeholder that GetRiseUpLimitState returns for zero, so an
            // unknown type and a missing streak look the same on screen.
            return "--";
        }

        /// <summary>
        /// Uses the same steps and strict thresholds as GetDoubleValueText. For example, 30000 with
        /// decim 2 gives "3.00万", and 10000 stays "10000.00".
        /// </summary>
        public static string GetMaValueText(double value, int decim)
        {
            var d = value / 100000000;
            if (d > 1)
            {
                return d.ToString(string.Format("F{0}", decim)) + "亿";
            }
            d = value / 10000;
            if (d > 1)
            {
                return d.ToString(string.Format("F{0}", decim)) + "万";
            }
            return value.ToString(string.Format("F{0}", decim));
        }
    }

    /// <summary>
    /// A binding converter that colours a percent string from its text alone, without parsing a
    /// number. "--" gets the neutral field-value brush. Any other text with a minus sign anywhere
    /// gets the fall brush, and everything else, including "0.00%" and an empty string, gets the
    /// rise brush.
    /// </summary>
    public class GenePercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because of the direct cast, a non-string value throws InvalidCastException here. A
            // null value passes the cast but throws NullReferenceException at the Equals call
            // below, so the bound property must be a non-null string.
            var strplt = (string)value;
            var key = "";
            // "--" is the same placeholder the label helpers return for missing data, so such
            // cells stay neutral instead of showing as a rise.
            if (strplt.Equals("--"))
            {
                key = BrushKeys.DataFieldValue;
            }
            else
            { 
                // Contains searches the whole string, not just its first character, so "-2.31%"
                // gives DataFall and "+0.50%" gives DataRise.
                key = strplt.Contains("-")? BrushKeys.DataFall: BrushKeys.DataRise;
            }
            // Returns the brush object looked up from the theme with the chosen key, not the key
            // itself.
            return Theme.Brushes[key];

        }

        /// <summary>
        /// Always returns null, so a target-side edit is never turned back into a source value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
