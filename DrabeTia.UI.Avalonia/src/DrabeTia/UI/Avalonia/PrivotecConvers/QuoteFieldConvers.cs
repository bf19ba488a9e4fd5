/*
 * Turns raw quote numbers into display text and tells the UI how each quote field should look.
 * GetDoubleValueText and GetVolumeValueText divide a value by fixed powers of ten and append a
 * unit. They switch to million and thousand steps when the shared m_funIsUseEnglish delegate
 * returns true, and in that mode the unit names go through m_funConvertString. GetMaValueText
 * always uses the 亿 and 万 steps, and the two limit-up helpers turn packed or coded integers into
 * short labels. TextMap and ColorMap tie each QuoteField to a FieldValueFormat and a
 * FieldValueColor, and GetBrushKey turns a fixed colour category into a brush resource key. Both
 * delegates are static and start as null, so until they are assigned every value gets the Chinese
 * units.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Avalonia.Markup.Xaml.MarkupExtensions;
using DrabeTia.Util;
using Privotec.Core;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// Everything here is static and there is no instance state, so the two delegate properties
    /// below act as process-wide settings that every formatting call reads; assigning either one
    /// changes the output of all later calls on every thread.
    /// </summary>
    public static class QuoteFieldConvers
    {
        /// <summary>
        /// Receives a Chinese unit name (百万 or 千) and its result is appended after the number in
        /// English mode. When this is null, ?.Invoke yields null and concatenating a null string
        /// adds nothing. For example, 2500000 with decim 2 then shows as just 2.50, with no unit at
        /// all.
        /// </summary>
        public static ConvertString m_funConvertString { get; set; } = null;
        /// <summary>
        /// Queried afresh on every call of GetDoubleValueText and GetVolumeValueText. Only a result
        /// equal to true selects the English steps. A null delegate makes the comparison false, so
        /// the literal 亿 and 万 units are used instead.
        /// </summary>
        public static IsUseEnglish m_funIsUseEnglish { get; set; } = null;

        /// <summary>
        /// Maps a colour category to a brush resource key through a plain switch. It compares no
        /// prices or values, so it can only return a rise or fall brush when the caller already
        /// passes Rise, Fall or Unchanged.
        /// </summary>
        public static string GetBrushKey(FieldValueColor colorforamt)
        {
            // C1 is the result for every category the switch does not list. For example,
            // RiseFallByZero, RiseFallByPreClose, rise_fall_by_pre_settlement, white and custom
            // are all used in ColorMap, and each of them returns C1 here.
            string key = BrushKeys.C1;
            // Each case only overwrites key and breaks, so the order of the cases has no effect on
            // the result.
            switch (colorforamt)
            {
                // Rise, Fall and Unchanged are the three data brushes. ColorMap uses Rise and Fall
                // directly for fixed-direction fields such as upperlim, out_volume and
                // bid_count_1, and lowerlim, in_volume and ask_count_1.
                case FieldValueColor.Rise:
                    key = BrushKeys.DataRise;
                    break;
                case FieldValueColor.Fall:
                    key = BrushKeys.DataFall;
                    break;
                // Unchanged has its own key rather than sharing C1. In ColorMap it is the fixed
                // colour of prev_close, date_time and the option greeks such as delta and vega.
                case FieldValueColor.Unchanged:
                    key = BrushKeys.DataUnchanged;
                    break;
                // Macro is ColorMap's category for fields with no up or down sense, such as
                // transaction_volume, turnover_rate and market_capitalization. Those fields all
                // get the general field-value brush.
                case FieldValueColor.Macro:
                    key = BrushKeys.DataFieldValue;
                    break;
                // Security names use two separate keys. SelfStockName is used for full_code and
                // security_name in ColorMap, and SecurityName for entries such as ZGJC, JJDWJZ and
                // JJTGL.
                case FieldValueColor.SelfStockName:
                    key = BrushKeys.SelfSecurityName;
                    break;
                case FieldValueColor.SecurityName:
                    key = BrushKeys.SecurityName;
                    break;
                // Reaching default keeps the C1 set at the top, so an unlisted or newly added enum
                // value still yields a usable key rather than null.
                default:
                    break;
            }

            return key;
        }

        /// <summary>
        /// Chooses a unit by testing the quotient for each step from largest to smallest and taking
        /// the first one above 1. It then prints that quotient in F format with decim decimals,
        /// using the current culture because no format provider is passed.
        /// </summary>
        public static string GetDoubleValueText(double value, int decim)
        {
            // English mode replaces 亿 (10^8) and 万 (10^4) with million and thousand steps. The
            // Chinese names 百万 and 千 are handed to m_funConvertString, and whatever it returns is
            // appended.
            if(m_funIsUseEnglish?.Invoke() == true)
            {
                // The test is strict. Exactly 1,000,000 gives yi of 1, which is not above 1, so it
                // drops to the thousands step and prints 1000.00 plus the thousand unit when decim
                // is 2.
                double yi = value / 1000000;
                if(yi > 1)
                {
                    // Example: 2,500,000 with decim 2 gives yi 2.5, which prints as 2.50 followed
                    // by the text m_funConvertString returns for 百万.
                    return yi.ToString($"F{decim}") + m_funConvertString?.Invoke("百万");
                }
                else
                {
                    // Reached only when value/1,000,000 is at most 1, so this step covers values
                    // above 1,000 up to and including 1,000,000. For example, 45,678 with decim 1
                    // gives 45.7 plus the thousand unit.
                    yi = value / 1000;
                    // Also strict: exactly 1,000 gives yi of 1 and is printed unscaled as 1000.00
                    // with decim 2.
                    if (yi > 1)
                    {
                        return yi.ToString($"F{decim}") + m_funConvertString?.Invoke("千");
                    }
                    else
                    {
                        // Values of 1,000 or less, zero and all negative values land here
                        // unscaled, since a negative quotient is never above 1. For example,
                        // -5,000,000 with decim 2 prints as -5000000.00.
                        return value.ToString($"F{decim}");
                    }
                }
            }

            // Chinese mode: 亿 is 10^8 and 万 is 10^4. Both are appended as literal text, so
            // m_funConvertString is never called on this path.
            double ratio = value / 100000000;
            // Example: 123,456,789 with decim 2 gives a ratio of 1.23456789 and prints 1.23亿.
            // Exactly 100,000,000 is not above 1, so it prints as 10000.00万.
            if (ratio > 1)
            {
                return ratio.ToString($"F{decim}") + "亿";
            }
            else
            {
                // Covers values above 10,000 up to 10^8. For example, 56,789 with decim 2 gives
                // 5.6789, which rounds to 5.68万.
                ratio = value / 10000;
                if (ratio > 1)
                {
                    return ratio.ToString($"F{decim}") + "万";
                }
                else
                {
                    // 10,000 itself, smaller values, zero and negatives print in full with decim
                    // decimals. For example, 10000 with decim 2 gives 10000.00.
                    return value.ToString($"F{decim}");
                }
            }
        }

        /// <summary>
        /// Uses the same unit ladder as GetDoubleValueText with two differences. The lower step
        /// (thousand or 万) uses &gt;=, so a value exactly at that step is scaled. Values below it
        /// use G4 instead of F{decim}, so decim affects only scaled results.
        /// </summary>
        public static string GetVolumeValueText(double value, int decim = 2)
        {
            if (m_funIsUseEnglish?.Invoke() == true)
            {
                // The top step stays strict, as in GetDoubleValueText. Exactly 1,000,000 becomes
                // 1000 thousands, which prints as 1000.00 plus the thousand unit when decim is 2.
                double yi = value / 1000000;
                if (yi > 1)
                {
                    // Example: 3,200,000 with decim 2 prints 3.20 followed by the converted
                    // million unit.
                    return yi.ToString($"F{decim}") + m_funConvertString?.Invoke("百万");
                }
                else
                {
                    yi = value / 1000;
                    // Inclusive, unlike GetDoubleValueText: 1,000 with decim 2 prints 1.00 plus
                    // the thousand unit, where GetDoubleValueText would print 1000.00.
                    if (yi >= 1)
                    {
                        return yi.ToString($"F{decim}") + m_funConvertString?.Invoke("千");
                    }
                    else
                    {
                        // G4 keeps at most four significant digits and drops trailing zeros,
                        // whatever decim is. For example, 999 prints 999 and 123.456 prints 123.5.
                        return value.ToString("G4");
                    }
                }
            }

            // Chinese mode appends literal 亿 and 万 as in GetDoubleValueText. The 亿 step is strict,
            // while the 万 step below it is inclusive.
            double ratio = value / 100000000;
            if (ratio > 1)
            {
                // Example: 250,000,000 with decim 1 gives a ratio of 2.5 and prints 2.5亿. Exactly
                // 100,000,000 instead prints 10000.0万.
                return ratio.ToString($"F{decim}") + "亿";
            }
            else
            {
                ratio = value / 10000;
                // Exactly 10,000 gives a ratio of 1 and prints 1.00万 with decim 2. A value of
                // 9,999 falls through to G4 and prints 9999.
                if (ratio >= 1)
                {
                    return ratio.ToString($"F{decim}") + "万";
                }
                else
                {
                    // Below 10,000 the value is printed with G4; for example, zero prints as 0 and
                    // 1234.5 as 1235, with no unit.
                    return value.ToString("G4");
                }
            }
        }

        /// <summary>
        /// Decodes a packed integer into a streak label. Bits 16–23 go into times and bits 0–7 into
        /// state, and bits 8–15 and 24–31 are ignored. The output always starts with state, and
        /// times appears only when the two bytes differ.
        /// </summary>
        public static string GetRiseUpLimitState(int value)
        {
            // Zero shows as --. This test has to come first, because decoding 0 would give two
            // equal zero bytes and fall into the streak wording.
            if (value == 0)
            {
                return "--";
            }
            // Example: 0x00020005 (131077) shifts right by 16 to give times 2, and its low byte
            // gives state 5, so the result is 5天2板.
            int times = (value >> 16) & 0xFF;
            // Masking with 0xFF keeps only the low byte, so 0x0103 (259) gives a state of 3, not
            // 259.
            int state = value & 0xFF;
            // Equal bytes produce the streak wording. For example, 0x00030003 (196611) gives times
            // 3 and state 3, so the result is 3连板.
            if (times == state)
            {
                if (times == 1)
                {
                    // A streak of one gets the 首板 label instead of 1连板, for example for 0x00010001
                    // (65537).
                    return "首板";
                }
                // A nonzero value whose two used bytes are both zero, such as 256, also reaches
                // this line and prints 0连板.
                return $"{state}连板";
            }
            // Unequal bytes print the low byte before 天 and the high byte before 板. For example,
            // 0x00010003 gives 3天1板.
            return $"{state}天{times}板";
        }


        /// <summary>
        /// Maps the exact codes 30, 20 and 10 to three limit-up labels. Any other value, including
        /// 0 and negatives, shows --. In TextMap, QuoteFields.RiseLimitType carries
        /// FieldValueFormat.RiseUpLimitType and RiseLimitState carries RiseUpLimitState.
        /// </summary>
        public static string GetRiseUpLimitType(int value)
        {
            // Each test is an exact match, so the order of the branches does not matter. A new
            // code needs its own branch before the final else, or it shows as --.
            if (value == 30) { return "一字板"; }
            else if (value == 20) { return "T字板"; }
            else if (value == 10) { return "换手板"; }
            else { return "--"; }
        }

        /// <summary>
        /// A Chinese-only counterpart of GetDoubleValueText. It never reads m_funIsUseEnglish or
        /// m_funConvertString, so it shows 亿 and 万 even when English mode is on.
        /// </summary>
        public static string GetMaValueText(double value, int decim)
        {
            // Thresholds are strict, as in GetDoubleValueText. With decim 2, 100,000,000 prints
            // 10000.00万 and 250,000,000 prints 2.50亿.
            double yi = value / 100000000;
            if (yi > 1)
            {
                return yi.ToString($"F{decim}") + "亿";
            }
            else
            {
                // Values above 10,000 up to 10^8 are shown in 万. For example, 35,000 with decim 1
                // gives 3.5万.
                yi = value / 10000;
                if (yi > 1)
                {
                    return yi.ToString($"F{decim}") + "万";
                }
                else
                {
                    // 10,000 or less, zero and negatives print unscaled in F format with decim
                    // decimals; for example, 10000 with decim 0 prints 10000.
                    return value.ToString($"F{decim}");
                }
            }
        }

        #region Macro<->QuoteField
        /// <summary>
        /// Gives each listed QuoteField its FieldValueFormat. The collection initializer calls Add
        /// for every pair, so listing a field twice throws ArgumentException during static
        /// initialization, which surfaces as TypeInitializationException on the first use of
        /// QuoteFieldConvers. The readonly keyword fixes only the reference, so the dictionary
        /// contents can still be changed at run time. The key sets of TextMap and ColorMap differ:
        /// for example, ZD2, HYZL, stop_brand and price_to_earning_ratio have a format here but no
        /// entry in ColorMap, so a new field must be added to each map separately.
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

            { QuoteFields.price_earnings_ttm,FieldValueFormat.EarningRatio},
            { QuoteFields.static_price_earnings,FieldValueFormat.EarningRatio },
            { QuoteFields.real_turnover_rate,FieldValueFormat.Percentage },
            { QuoteFields.average_price,FieldValueFormat.MarketPrice },
            { QuoteFields.date_time,FieldValueFormat.Text },
            { QuoteFields.close, FieldValueFormat.MarketPrice},
        { QuoteFields.transactionLatestVolume,FieldValueFormat.Number },
        { QuoteFields.data,FieldValueFormat.Text },
            { QuoteFields.amplitudeplus,FieldValueFormat.PlusPercentage2 },
            { QuoteFields.rise_amountplus,FieldValueFormat.PlusMarketPrice},
            { QuoteFields.rise_limit_count,FieldValueFormat.Count },
            { QuoteFields.rise_count,FieldValueFormat.Count},
            { QuoteFields.fall_count,FieldValueFormat.Count},

            { QuoteFields.BLOCK_DDE,FieldValueFormat.MarketPrice},
        { QuoteFields.NCZJ,FieldValueFormat.PlusPercentage},
            { QuoteFields.shared_capitalization,FieldValueFormat.Number},
        { QuoteFields.industry,FieldValueFormat.Text},
            { QuoteFields.bid_price_1,FieldValueFormat.MarketPrice},
        { QuoteFields.ask_price_1,FieldValueFormat.MarketPrice},
            { QuoteFields.bid_count_1,FieldValueFormat.Number},
        { QuoteFields.ask_count_1,FieldValueFormat.Number},
        { QuoteFields.commission_ratio,FieldValueFormat.MarketPrice},
        { QuoteFields.transaction_count,FieldValueFormat.Count},
        { QuoteFields.new_in_volume,FieldValueFormat.MarketVolume},
        { QuoteFields.all_day_contribution,FieldValueFormat.PlusMarketPrice},
        { QuoteFields.MEIBISHOU,FieldValueFormat.Count},
        { QuoteFields.price_to_book_ratio,FieldValueFormat.Brand127Price},
        { QuoteFields.BLOCK_ACCER,FieldValueFormat.PlusPercentage},
        { QuoteFields.SSRQ,FieldValueFormat.Text},
        { QuoteFields.YYZSR,FieldValueFormat.Number},
        { QuoteFields.ZYZZL,FieldValueFormat.Percentage},
        { QuoteFields.zxjlr,FieldValueFormat.Number},
        { QuoteFields.JLRZZL,FieldValueFormat.Percentage2},
        { QuoteFields.KFJLR,FieldValueFormat.Number},
        { QuoteFields.ZCZJ,FieldValueFormat.Number},
        { QuoteFields.FZHJ,FieldValueFormat.Number},
        { QuoteFields.total_shareholders_equity,FieldValueFormat.Number},
        { QuoteFields.JYJE,FieldValueFormat.Number},
        { QuoteFields.TZXJLJE,FieldValueFormat.Number},
        { QuoteFields.CZXJLJE,FieldValueFormat.Number},
        { QuoteFields.KFJLRTB,FieldValueFormat.Percentage2},
        { QuoteFields.MGSY,FieldValueFormat.UnitYuan3},
        { QuoteFields.JZCMG,FieldValueFormat.UnitYuan3},

        { QuoteFields.MLL,FieldValueFormat.Percentage2},
        { QuoteFields.JLL,FieldValueFormat.Percentage2},
        { QuoteFields.ROE,FieldValueFormat.Percentage2},
        { QuoteFields.ZCFZL,FieldValueFormat.Percentage2},
        { QuoteFields.SYJZCB,FieldValueFormat.Percentage2},
        { QuoteFields.ZYZGBB,FieldValueFormat.Percentage2},
        { QuoteFields.CDKBL,FieldValueFormat.Percentage},
        { QuoteFields.SXFJYJ,FieldValueFormat.Number},
        { QuoteFields.LXJSR,FieldValueFormat.Number},
        { QuoteFields.YZBF,FieldValueFormat.Number},
        { QuoteFields.TBL,FieldValueFormat.Percentage},
        { QuoteFields.YFFYL,FieldValueFormat.Percentage},
        { QuoteFields.XJDZB,FieldValueFormat.Percentage},
        { QuoteFields.TCYSKHZCFZL,FieldValueFormat.Percentage},
        { QuoteFields.BLDKL,FieldValueFormat.Percentage},
        { QuoteFields.TZSY,FieldValueFormat.Number},
        { QuoteFields.RCZJ,FieldValueFormat.Number},
        { QuoteFields.CFCZL,FieldValueFormat.Percentage},
        { QuoteFields.XSFYL,FieldValueFormat.Percentage},
        { QuoteFields.JFZL,FieldValueFormat.Percentage},


        { QuoteFields.buy_in,FieldValueFormat.MarketPrice},
        { QuoteFields.buy_out,FieldValueFormat.MarketPrice},
        { QuoteFields.trading_unit,FieldValueFormat.Text},
        { QuoteFields.lower_spread,FieldValueFormat.MarketPrice},
        { QuoteFields.trading_count,FieldValueFormat.Text},

        { QuoteFields.ZGJ52Z,FieldValueFormat.MarketPrice},
        { QuoteFields.ZDJ52Z,FieldValueFormat.MarketPrice},
        { QuoteFields.CYSSJJJY,FieldValueFormat.Text},
            { QuoteFields.CYSCBDTJJZ,FieldValueFormat.Text},
            { QuoteFields.JLR,FieldValueFormat.Number},
        { QuoteFields.MGYL,FieldValueFormat.MarketPrice},
        { QuoteFields.net_assets_per_share,FieldValueFormat.MarketPrice},
            { QuoteFields.zylrl,FieldValueFormat.PlusPercentage},
            { QuoteFields.ZCFZBL,FieldValueFormat.PlusPercentage},
            { QuoteFields.DadanJingE,FieldValueFormat.PlusNumber},
            { QuoteFields.ZLLR,FieldValueFormat.Text},
            { QuoteFields.ZLLC,FieldValueFormat.Text},
            { QuoteFields.ZLJLR,FieldValueFormat.Text},
        { QuoteFields.total_capitalization,FieldValueFormat.Number},
        {QuoteFields.bid_count,FieldValueFormat.MarketVolume },
        {QuoteFields.ask_count,FieldValueFormat.MarketVolume },
        {QuoteFields.PPJS,FieldValueFormat.Number },
        {QuoteFields.BUYMONEY5,FieldValueFormat.Number },
        {QuoteFields.SELLMONEY5,FieldValueFormat.Number },

        {QuoteFields.LX,FieldValueFormat.MarketPrice },
        {QuoteFields.CJL,FieldValueFormat.MarketVolume },
        {QuoteFields.RiseLimitType,FieldValueFormat.RiseUpLimitType },
        {QuoteFields.RiseLimitState,FieldValueFormat.RiseUpLimitState },
        {QuoteFields.GM,FieldValueFormat.Number },
        {QuoteFields.SYGM,FieldValueFormat.Number },

        {QuoteFields.ZGDM,FieldValueFormat.Text},
        {QuoteFields.ZGJC,FieldValueFormat.Text},
        {QuoteFields.ZGJG,FieldValueFormat.Precise},
        {QuoteFields.GZJG,FieldValueFormat.MarketPrice},
        {QuoteFields.ZGJZ,FieldValueFormat.MarketPrice},
        {QuoteFields.ZGYJ,FieldValueFormat.PlusPercentage},
        {QuoteFields.CZJZ,FieldValueFormat.MarketPrice},
        {QuoteFields.QQJZ,FieldValueFormat.MarketPrice},
        {QuoteFields.FullPrice,FieldValueFormat.Number},
        {QuoteFields.YJLX,FieldValueFormat.MarketPrice},
        {QuoteFields.Interest,FieldValueFormat.Precise},
        {QuoteFields.ZGZF,FieldValueFormat.PlusPercentage},
        {QuoteFields.ZGIndustry,FieldValueFormat.Text},
        {QuoteFields.futures_rise_one_minutes,FieldValueFormat.PlusPercentage},
        {QuoteFields.TLKJ,FieldValueFormat.Number3},
        {QuoteFields.PZ,FieldValueFormat.Text},
        {QuoteFields.ZQYE,FieldValueFormat.Number},
        {QuoteFields.ZGQSR,FieldValueFormat.Text},
        {QuoteFields.HQSYL,FieldValueFormat.Precise4},
        {QuoteFields.ETFJZZD,FieldValueFormat.Precise4},
        {QuoteFields.ETFJZZDF,FieldValueFormat.PlusPercentage},
        {QuoteFields.ETFYJ,FieldValueFormat.Precise3},
        {QuoteFields.ETFYJL,FieldValueFormat.PlusPercentage},
        {QuoteFields.JJJZ,FieldValueFormat.MarketPrice},

        {QuoteFields.DefineVoteRightDiff,FieldValueFormat.Text},
        {QuoteFields.NotYepEarning,FieldValueFormat.Text},
        {QuoteFields.IsReg,FieldValueFormat.Text},
        {QuoteFields.DefineIsReg,FieldValueFormat.Text},
        {QuoteFields.IsXieYi,FieldValueFormat.Text},

        {QuoteFields.option_exercise_day,FieldValueFormat.Text},
        {QuoteFields.maturity_premia,FieldValueFormat.PlusPercentage},
        {QuoteFields.lever_ratio,FieldValueFormat.MarketPrice},
        {QuoteFields.implied_volatility,FieldValueFormat.ratio_to_percentage},
        {QuoteFields.history_volatility,FieldValueFormat.ratio_to_percentage},
        {QuoteFields.real_lever_ratio,FieldValueFormat.MarketPrice},
        {QuoteFields.theory_price,FieldValueFormat.MarketPrice},
        {QuoteFields.delta,FieldValueFormat.MarketPrice},
        {QuoteFields.gamma,FieldValueFormat.MarketPrice},
        {QuoteFields.rho,FieldValueFormat.MarketPrice},
        {QuoteFields.theta,FieldValueFormat.MarketPrice},
        {QuoteFields.vega,FieldValueFormat.MarketPrice},
        {QuoteFields.inner_value,FieldValueFormat.MarketPrice},
        {QuoteFields.time_value,FieldValueFormat.MarketPrice},
        {QuoteFields.exerciseprice,FieldValueFormat.Text},
        {QuoteFields.futures_rise_amount,FieldValueFormat.MarketPrice},
        {QuoteFields.futures_rise_percentage,FieldValueFormat.PlusPercentage},
        { QuoteFields.YinShenBoFu,FieldValueFormat.PlusPercentage},
        { QuoteFields.DuiChongZhi,FieldValueFormat.PlusPercentage},

        {QuoteFields.commission_difference,FieldValueFormat.plus_market_volume},
            {QuoteFields.JieHuoLiang,FieldValueFormat.MarketVolume},
            {QuoteFields.XingShiJia,FieldValueFormat.MarketPrice},
            {QuoteFields.HuiShouJia,FieldValueFormat.MarketPrice},
        {QuoteFields.latest_transaction_volume,FieldValueFormat.MarketVolume},
            {QuoteFields.dynamic_price_earning_ratio,FieldValueFormat.Precise},
            { QuoteFields.DPHSL,FieldValueFormat.PlusPercentage},
            {QuoteFields.JieHuoBi,FieldValueFormat.percentage_no_plus},
            {QuoteFields.turnover_NewYestodayrate,FieldValueFormat.percentage_no_plus},

        {QuoteFields.ask_price_5,FieldValueFormat.MarketPrice},
        {QuoteFields.ask_price_4,FieldValueFormat.MarketPrice},
        {QuoteFields.ask_price_3,FieldValueFormat.MarketPrice},
        {QuoteFields.ask_price_2,FieldValueFormat.MarketPrice},
        {QuoteFields.ask_count_5,FieldValueFormat.MarketVolume},
        {QuoteFields.ask_count_4,FieldValueFormat.MarketVolume},
        {QuoteFields.ask_count_3,FieldValueFormat.MarketVolume},
        {QuoteFields.ask_count_2,FieldValueFormat.MarketVolume},

        {QuoteFields.bid_price_5,FieldValueFormat.MarketPrice},
        {QuoteFields.bid_price_4,FieldValueFormat.MarketPrice},
        {QuoteFields.bid_price_3,FieldValueFormat.MarketPrice},
        {QuoteFields.bid_price_2,FieldValueFormat.MarketPrice},
        {QuoteFields.bid_count_5,FieldValueFormat.MarketVolume},
        {QuoteFields.bid_count_4,FieldValueFormat.MarketVolume},
        {QuoteFields.bid_count_3,FieldValueFormat.MarketVolume},
        {QuoteFields.bid_count_2,FieldValueFormat.MarketVolume},
            {QuoteFields.year_high, FieldValueFormat.MarketPrice},
            {QuoteFields.year_low, FieldValueFormat.MarketPrice},
            {QuoteFields.price_to_earning_ratio, FieldValueFormat.EarningRatio},
        {QuoteFields.ZD2, FieldValueFormat.Precise},
        {QuoteFields.HYZL, FieldValueFormat.Text},

        {QuoteFields.stop_brand,FieldValueFormat.Text},
        { QuoteFields.business_volume,FieldValueFormat.Number},

        { QuoteFields.ZYLTGB,FieldValueFormat.Number},
        { QuoteFields.WFPLR,FieldValueFormat.Precise},
        { QuoteFields.GJJ,FieldValueFormat.Precise},
        { QuoteFields.ZYYWSR,FieldValueFormat.Number},
        { QuoteFields.ZYYWLR,FieldValueFormat.Number},
        { QuoteFields.GDZS,FieldValueFormat.Number},
        { QuoteFields.MGWFPLR,FieldValueFormat.Precise},
        { QuoteFields.MGGJJ,FieldValueFormat.Precise},
        { QuoteFields.JTPE,FieldValueFormat.EarningRatio},
        { QuoteFields.CWGXSJ,FieldValueFormat.annual_seasons_report},
            {QuoteFields.MGXJL,FieldValueFormat.Precise},
            {QuoteFields.RJCGS,FieldValueFormat.Number},
        
        {QuoteFields.futures_commission_ratio,FieldValueFormat.PlusPercentage},
        {QuoteFields.futures_commission_difference,FieldValueFormat.plus_int},
        {QuoteFields.pre_settlement,FieldValueFormat.MarketPrice},
        {QuoteFields.settlement_price,FieldValueFormat.MarketPrice},
        {QuoteFields.position,FieldValueFormat.market_volume_no_unit},
        {QuoteFields.index_futures_average,FieldValueFormat.MarketPrice},
        {QuoteFields.position_increase,FieldValueFormat.plus_int},
        {QuoteFields.pre_posistion,FieldValueFormat.market_volume_no_unit},
        {QuoteFields.position_increase_daily,FieldValueFormat.plus_int},
        {QuoteFields.futures_price_diff,FieldValueFormat.MarketPrice},
        {QuoteFields.open_close_position,FieldValueFormat.Text},

            {QuoteFields.MBJE,FieldValueFormat.Number},
            {QuoteFields.futures_rise_three_minutes,FieldValueFormat.Precise},
            {QuoteFields.futures_rise_ten_minutes,FieldValueFormat.Precise},
            {QuoteFields.futures_rise_fifteen_minutes,FieldValueFormat.Precise},
            {QuoteFields.HQSYL2,FieldValueFormat.MarketPrice},
            {QuoteFields.GDRSBHL,FieldValueFormat.PlusPercentage},
            { QuoteFields.YYLRZZL,FieldValueFormat.PlusPercentage},
            { QuoteFields.FXSGB,FieldValueFormat.Number},
            {QuoteFields.PMGXL,FieldValueFormat.PlusPercentage},
            {QuoteFields.SNMGSY,FieldValueFormat.PlusPercentage},
            { QuoteFields.CDR_LTG,FieldValueFormat.Number},
            { QuoteFields.CDR_LTBH,FieldValueFormat.Number},
            { QuoteFields.CDR_HGBL,FieldValueFormat.Precise},
            { QuoteFields.CDR_YJL,FieldValueFormat.PlusPercentage},
        
        {QuoteFields.futures_base_diff,FieldValueFormat.Precise},
        {QuoteFields.spot_price,FieldValueFormat.Precise},

        {QuoteFields.QZXCCBHL,FieldValueFormat.Text},
        {QuoteFields.JYHBDW,FieldValueFormat.Text},
        { QuoteFields.ZXDW,FieldValueFormat.Number},

        {QuoteFields.TGTQ,FieldValueFormat.Text},

            {QuoteFields.AfterVolume,FieldValueFormat.MarketVolume},
            {QuoteFields.AfterMoney,FieldValueFormat.Number},
            {QuoteFields.krise_percent,FieldValueFormat.PlusPercentage},
            { QuoteFields.JJDWJZ,FieldValueFormat.MarketPrice},//基金单位净值

            { QuoteFields.JJLJJZ,FieldValueFormat.MarketPrice},
            { QuoteFields.WFDWSY,FieldValueFormat.MarketPrice},
            { QuoteFields.QRNHSY,FieldValueFormat.MarketPrice},
        { QuoteFields.JJTGL,FieldValueFormat.Text},
        { QuoteFields.JJGLR,FieldValueFormat.Text},
            {QuoteFields.JJZF,FieldValueFormat.PlusPercentage},//基金涨幅


            { QuoteFields.PPJ,FieldValueFormat.MarketPrice},
            { QuoteFields.ZPJJL,FieldValueFormat.MarketVolume},
            { QuoteFields.ZPJJJE,FieldValueFormat.Number},
            { QuoteFields.ZPWPPL,FieldValueFormat.market_volume_no_plus},
            { QuoteFields.ZPWPPJE,FieldValueFormat.number_no_plus},
            { QuoteFields.WPJJL,FieldValueFormat.MarketVolume},
            { QuoteFields.WPJJJE,FieldValueFormat.Number},
            { QuoteFields.WPWPPL,FieldValueFormat.market_volume_no_plus},
            { QuoteFields.WPWPPJE,FieldValueFormat.number_no_plus},
            { QuoteFields.JZZPJJLBZ,FieldValueFormat.Precise},

        {QuoteFields.SCZTTIME,FieldValueFormat.timestamp_to_normaltime},
        {QuoteFields.ZZZTTIME,FieldValueFormat.timestamp_to_normaltime},
        { QuoteFields.SQSY,FieldValueFormat.MarketPrice},

        { QuoteFields.JingLiuRu,FieldValueFormat.money},

        {QuoteFields.DadanLiuRu,FieldValueFormat.money},
        {QuoteFields.DadanLiuChu,FieldValueFormat.money},
        {QuoteFields.DadanJingEZhanbi,FieldValueFormat.Precise},
        {QuoteFields.DadanZongE,FieldValueFormat.money},
        {QuoteFields.DadanZongEZhanbi,FieldValueFormat.Precise},

        {QuoteFields.ZhongdanLiuchu,FieldValueFormat.money},
        {QuoteFields.ZhongdanLiuru,FieldValueFormat.money},
        {QuoteFields.ZhongdanJingE,FieldValueFormat.money},
        {QuoteFields.ZhongdanJingEZhanbi,FieldValueFormat.Precise},
        {QuoteFields.ZhongdanZongE,FieldValueFormat.money},
        {QuoteFields.ZhongdanZongEZhanbi,FieldValueFormat.Precise},

        {QuoteFields.XiaodanLiuchu,FieldValueFormat.money},
        {QuoteFields.XiaodanJingE,FieldValueFormat.money},
        {QuoteFields.XiaodanLiuru,FieldValueFormat.money},
        {QuoteFields.XiaodanJingEZhanbi,FieldValueFormat.Precise},
        {QuoteFields.XiaodanZongE,FieldValueFormat.money},
        {QuoteFields.XiaodanZongEZhanbi,FieldValueFormat.Precise},
        { QuoteFields.JRZCZB,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.JRPM,FieldValueFormat.Number},
            { QuoteFields.RZCZB2,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RPM2,FieldValueFormat.Number},
            { QuoteFields.RZF2,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RZCZB3,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RPM3,FieldValueFormat.Number},
            { QuoteFields.RZF3,FieldValueFormat.MarketPrice},
            { QuoteFields.RZCZB5,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RPM5,FieldValueFormat.Number},
            { QuoteFields.RZF5,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RZCZB10,FieldValueFormat.ratio_to_percentage},
            { QuoteFields.RPM10,FieldValueFormat.Number},
            { QuoteFields.RZF10,FieldValueFormat.MarketPrice},
        {QuoteFields.TodayHighestPercentage,FieldValueFormat.PlusPercentage},
        {QuoteFields.TodayHighestPercentageDifference,FieldValueFormat.PlusPercentage},
            { QuoteFields.HuanGuBiLv,FieldValueFormat.precise2EndWithX},
        {QuoteFields.GangGanBiLi,FieldValueFormat.precise2EndWithX},
        {QuoteFields.PriceCageUpLimit,FieldValueFormat.MarketPrice},
        {QuoteFields.PriceCageDownLimit,FieldValueFormat.MarketPrice},
        };


        /// <summary>
        /// Gives each listed QuoteField a FieldValueColor, with the same rule that a duplicate key
        /// fails static initialization. Fixed categories such as Rise, Fall, Unchanged, Macro,
        /// SelfStockName and SecurityName resolve directly in GetBrushKey. The other categories
        /// used here resolve to C1 there, including RiseFallByZero, RiseFallByPreClose,
        /// rise_fall_by_pre_settlement, white and custom. Only level one of the order book counts
        /// gets fixed colours, with bid_count_1 as Rise and ask_count_1 as Fall; bid_count_2 to 5
        /// and ask_count_2 to 5 use Macro.
        /// </summary>
        internal static readonly Dictionary<QuoteField, FieldValueColor> ColorMap = new Dictionary<QuoteField, FieldValueColor>()
        {
            { QuoteFields.full_code,FieldValueColor.SelfStockName },
            { QuoteFields.security_name,FieldValueColor.SelfStockName },
            { QuoteFields.high,FieldValueColor.RiseFallByPreClose},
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

            { QuoteFields.price_earnings_ttm,FieldValueColor.Macro},
            { QuoteFields.static_price_earnings,FieldValueColor.Macro },
            { QuoteFields.real_turnover_rate,FieldValueColor.Macro },
            { QuoteFields.average_price,FieldValueColor.RiseFallByPreClose },
            { QuoteFields.date_time,FieldValueColor.Unchanged },
            { QuoteFields.close, FieldValueColor.RiseFallByPreClose},
            { QuoteFields.transactionLatestVolume,FieldValueColor.Macro },
            { QuoteFields.data,FieldValueColor.RiseFallByPreClose },
            { QuoteFields.amplitudeplus,FieldValueColor.Macro },
            { QuoteFields.rise_amountplus,FieldValueColor.RiseFallByZero},
            { QuoteFields.rise_limit_count,FieldValueColor.Macro },
            { QuoteFields.rise_count,FieldValueColor.Rise},
            { QuoteFields.fall_count,FieldValueColor.Fall},
            { QuoteFields.BLOCK_DDE,FieldValueColor.RiseFallByZero},
            { QuoteFields.NCZJ,FieldValueColor.RiseFallByZero},
            { QuoteFields.shared_capitalization,FieldValueColor.Macro},
            { QuoteFields.industry,FieldValueColor.Macro},
            { QuoteFields.bid_price_1,FieldValueColor.RiseFallByPreClose },
            { QuoteFields.ask_price_1,FieldValueColor.RiseFallByPreClose },
            { QuoteFields.bid_count_1,FieldValueColor.Rise},
            { QuoteFields.ask_count_1,FieldValueColor.Fall},
            { QuoteFields.commission_ratio,FieldValueColor.RiseFallByZero},
            { QuoteFields.transaction_count,FieldValueColor.Macro},
            { QuoteFields.new_in_volume,FieldValueColor.Fall},
            { QuoteFields.all_day_contribution,FieldValueColor.RiseFallByZero},
            { QuoteFields.MEIBISHOU,FieldValueColor.Macro},
            { QuoteFields.price_to_book_ratio,FieldValueColor.RiseFallByPreClose},
            { QuoteFields.BLOCK_ACCER,FieldValueColor.RiseFallByZero},
            { QuoteFields.YYZSR,FieldValueColor.RiseFallByZero},
            { QuoteFields.ZYZZL,FieldValueColor.RiseFallByZero},
            { QuoteFields.zxjlr,FieldValueColor.RiseFallByZero},
            { QuoteFields.JLRZZL,FieldValueColor.RiseFallByZero},
            { QuoteFields.KFJLR,FieldValueColor.RiseFallByZero},
            { QuoteFields.ZCZJ,FieldValueColor.Macro},
            { QuoteFields.FZHJ,FieldValueColor.Macro},
            { QuoteFields.total_shareholders_equity,FieldValueColor.Macro},
            { QuoteFields.JYJE,FieldValueColor.RiseFallByZero},
            { QuoteFields.TZXJLJE,FieldValueColor.RiseFallByZero},
            { QuoteFields.CZXJLJE,FieldValueColor.RiseFallByZero},
            { QuoteFields.KFJLRTB,FieldValueColor.RiseFallByZero},
            { QuoteFields.MGSY,FieldValueColor.RiseFallByZero},
            { QuoteFields.JZCMG,FieldValueColor.RiseFallByZero},
            { QuoteFields.MLL,FieldValueColor.RiseFallByZero},
            { QuoteFields.JLL,FieldValueColor.RiseFallByZero},
            { QuoteFields.ROE,FieldValueColor.Macro},
            { QuoteFields.ZCFZL,FieldValueColor.Macro},
            { QuoteFields.SYJZCB,FieldValueColor.Macro},
            { QuoteFields.ZYZGBB,FieldValueColor.Macro},
            { QuoteFields.CDKBL,FieldValueColor.RiseFallByZero},
            { QuoteFields.SXFJYJ,FieldValueColor.Macro},
            { QuoteFields.LXJSR,FieldValueColor.RiseFallByZero},
            { QuoteFields.YZBF,FieldValueColor.Macro},
            { QuoteFields.TBL,FieldValueColor.Macro},
            { QuoteFields.YFFYL,FieldValueColor.Macro},
            { QuoteFields.XJDZB,FieldValueColor.Macro},
            { QuoteFields.TCYSKHZCFZL,FieldValueColor.Macro},
            { QuoteFields.BLDKL,FieldValueColor.Macro},
            { QuoteFields.TZSY,FieldValueColor.RiseFallByZero},
            { QuoteFields.RCZJ,FieldValueColor.Macro},
            { QuoteFields.CFCZL,FieldValueColor.Macro},
            { QuoteFields.XSFYL,FieldValueColor.Macro},
            { QuoteFields.JFZL,FieldValueColor.Macro},

            { QuoteFields.buy_in,FieldValueColor.RiseFallByPreClose},
            { QuoteFields.buy_out,FieldValueColor.RiseFallByPreClose},
            { QuoteFields.trading_unit,FieldValueColor.Macro},
            { QuoteFields.lower_spread,FieldValueColor.RiseFallByZero},
            { QuoteFields.trading_count,FieldValueColor.Macro},

            { QuoteFields.ZGJ52Z,FieldValueColor.RiseFallByPreClose},
            { QuoteFields.ZDJ52Z,FieldValueColor.RiseFallByPreClose},
            { QuoteFields.CYSSJJJY,FieldValueColor.Macro},
            { QuoteFields.CYSCBDTJJZ,FieldValueColor.Macro},
            { QuoteFields.JLR,FieldValueColor.RiseFallByZero},
            { QuoteFields.MGYL,FieldValueColor.Unchanged},
            { QuoteFields.net_assets_per_share,FieldValueColor.RiseFallByZero},
            { QuoteFields.zylrl,FieldValueColor.Macro},
            { QuoteFields.ZCFZBL,FieldValueColor.Macro},
            { QuoteFields.DadanJingE,FieldValueColor.RiseFallByZero},
            { QuoteFields.ZLLR,FieldValueColor.Rise},
            { QuoteFields.ZLLC,FieldValueColor.Fall},
            { QuoteFields.ZLJLR,FieldValueColor.RiseFallByZero},
            { QuoteFields.total_capitalization,FieldValueColor.Macro},
            {QuoteFields.bid_count,FieldValueColor.Rise },
        {QuoteFields.ask_count,FieldValueColor.Fall },
        {QuoteFields.PPJS,FieldValueColor.Unchanged },
        {QuoteFields.BUYMONEY5,FieldValueColor.Rise },
        {QuoteFields.SELLMONEY5,FieldValueColor.Fall },

        {QuoteFields.LX,FieldValueColor.RiseFallByPreClose },
        {QuoteFields.CJL,FieldValueColor.Macro },
        {QuoteFields.RiseLimitState,FieldValueColor.Macro },
        {QuoteFields.RiseLimitType,FieldValueColor.Macro },
        {QuoteFields.GM,FieldValueColor.Macro },
        {QuoteFields.SYGM,FieldValueColor.Macro },

        {QuoteFields.ZGDM,FieldValueColor.Macro},
        {QuoteFields.ZGJC,FieldValueColor.SecurityName},
        {QuoteFields.ZGJG,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.GZJG,FieldValueColor.Macro},
        {QuoteFields.ZGJZ,FieldValueColor.Macro},
        {QuoteFields.ZGYJ,FieldValueColor.RiseFallByZero},
        {QuoteFields.CZJZ,FieldValueColor.Macro},
        {QuoteFields.QQJZ,FieldValueColor.Macro},
        {QuoteFields.FullPrice,FieldValueColor.Macro},
        {QuoteFields.YJLX,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.Interest,FieldValueColor.Unchanged},
        {QuoteFields.ZGZF,FieldValueColor.RiseFallByZero},
        {QuoteFields.ZGIndustry,FieldValueColor.Macro},
        {QuoteFields.futures_rise_one_minutes,FieldValueColor.RiseFallByZero},
        {QuoteFields.TLKJ,FieldValueColor.RiseFallByZero},
        {QuoteFields.PZ,FieldValueColor.Macro},
        {QuoteFields.ZQYE,FieldValueColor.Macro},
        {QuoteFields.ZGQSR,FieldValueColor.Macro},
        {QuoteFields.HQSYL,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.ETFJZZD,FieldValueColor.RiseFallByZero},
        {QuoteFields.ETFJZZDF,FieldValueColor.RiseFallByZero},
        {QuoteFields.ETFYJ,FieldValueColor.RiseFallByZero},
        {QuoteFields.ETFYJL,FieldValueColor.RiseFallByZero},
        {QuoteFields.JJJZ,FieldValueColor.RiseFallByPreClose},

        {QuoteFields.DefineVoteRightDiff,FieldValueColor.Macro},
        {QuoteFields.NotYepEarning,FieldValueColor.Macro},
        {QuoteFields.IsReg,FieldValueColor.Macro},
        {QuoteFields.DefineIsReg,FieldValueColor.Macro},
        {QuoteFields.IsXieYi,FieldValueColor.Macro},

        {QuoteFields.option_exercise_day,FieldValueColor.custom},
        {QuoteFields.maturity_premia,FieldValueColor.Unchanged},
        {QuoteFields.lever_ratio,FieldValueColor.Unchanged},
        {QuoteFields.implied_volatility,FieldValueColor.Unchanged},
        {QuoteFields.history_volatility,FieldValueColor.Unchanged},
        {QuoteFields.real_lever_ratio,FieldValueColor.Unchanged},
        {QuoteFields.theory_price,FieldValueColor.Unchanged},
        {QuoteFields.delta,FieldValueColor.Unchanged},
        {QuoteFields.gamma,FieldValueColor.Unchanged},
        {QuoteFields.rho,FieldValueColor.Unchanged},
        {QuoteFields.theta,FieldValueColor.Unchanged},
        {QuoteFields.vega,FieldValueColor.Unchanged},
        {QuoteFields.inner_value,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.time_value,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.exerciseprice,FieldValueColor.custom},
        {QuoteFields.futures_rise_percentage,FieldValueColor.RiseFallByZero},

        {QuoteFields.commission_difference,FieldValueColor.RiseFallByZero},
        {QuoteFields.latest_transaction_volume,FieldValueColor.RiseFallByZero},
        {QuoteFields.dynamic_price_earning_ratio,FieldValueColor.Macro},
        {QuoteFields.DPHSL,FieldValueColor.Macro},
        {QuoteFields.turnover_NewYestodayrate,FieldValueColor.Macro},

        {QuoteFields.ask_price_5,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.ask_price_4,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.ask_price_3,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.ask_price_2,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.ask_count_5,FieldValueColor.Macro},
        {QuoteFields.ask_count_4,FieldValueColor.Macro},
        {QuoteFields.ask_count_3,FieldValueColor.Macro},
        {QuoteFields.ask_count_2,FieldValueColor.Macro},

        {QuoteFields.bid_price_5,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.bid_price_4,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.bid_price_3,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.bid_price_2,FieldValueColor.RiseFallByPreClose},
        {QuoteFields.bid_count_5,FieldValueColor.Macro},
        {QuoteFields.bid_count_4,FieldValueColor.Macro},
        {QuoteFields.bid_count_3,FieldValueColor.Macro},
        {QuoteFields.bid_count_2,FieldValueColor.Macro},
                {QuoteFields.year_high, FieldValueColor.RiseFallByPreClose},
                {QuoteFields.year_low, FieldValueColor.RiseFallByPreClose},
            {QuoteFields.ZYLTGB,FieldValueColor.Macro},
            {QuoteFields.WFPLR, FieldValueColor.Macro},
            {QuoteFields.GJJ,FieldValueColor.Macro},
            {QuoteFields.ZYYWSR, FieldValueColor.RiseFallByZero},
            {QuoteFields.ZYYWLR, FieldValueColor.RiseFallByZero},
            {QuoteFields.GDZS,FieldValueColor.Macro},

            {QuoteFields.MGWFPLR, FieldValueColor.Macro},
            {QuoteFields.MGXJL,FieldValueColor.RiseFallByZero},
            {QuoteFields.MGGJJ, FieldValueColor.Macro},
            {QuoteFields.JTPE,FieldValueColor.Macro},
            { QuoteFields.CWGXSJ,FieldValueColor.Macro},

        {QuoteFields.futures_commission_ratio,FieldValueColor.RiseFallByZero},
        {QuoteFields.futures_commission_difference,FieldValueColor.RiseFallByZero},
        {QuoteFields.pre_settlement,FieldValueColor.white},
        {QuoteFields.settlement_price,FieldValueColor.Macro},
        {QuoteFields.position,FieldValueColor.Macro},
        {QuoteFields.index_futures_average,FieldValueColor.rise_fall_by_pre_settlement},
        {QuoteFields.position_increase,FieldValueColor.Macro},
        {QuoteFields.pre_posistion,FieldValueColor.Macro},
        {QuoteFields.position_increase_daily,FieldValueColor.RiseFallByZero},
        {QuoteFields.futures_price_diff,FieldValueColor.RiseFallByZero},
        {QuoteFields.open_close_position,FieldValueColor.custom},

            
            { QuoteFields.futures_rise_three_minutes,FieldValueColor.RiseFallByZero},
            { QuoteFields.futures_rise_ten_minutes,FieldValueColor.RiseFallByZero},
            { QuoteFields.futures_rise_fifteen_minutes,FieldValueColor.RiseFallByZero},
            {QuoteFields.HQSYL2,FieldValueColor.RiseFallByPreClose},
            {QuoteFields.GDRSBHL,FieldValueColor.RiseFallByZero},
            { QuoteFields.YYLRZZL,FieldValueColor.RiseFallByZero},
            { QuoteFields.CDR_LTG,FieldValueColor.Macro},
            { QuoteFields.CDR_LTBH,FieldValueColor.Macro},
            { QuoteFields.CDR_HGBL,FieldValueColor.Macro},
            { QuoteFields.CDR_YJL,FieldValueColor.RiseFallByZero},

            { QuoteFields.AfterVolume,FieldValueColor.Macro},
            { QuoteFields.AfterMoney,FieldValueColor.Macro},
            { QuoteFields.krise_percent,FieldValueColor.RiseFallByZero},
            {QuoteFields.JJDWJZ,FieldValueColor.SecurityName},
            {QuoteFields.JJLJJZ,FieldValueColor.SecurityName },
            {QuoteFields.WFDWSY,FieldValueColor.Macro},
            {QuoteFields.QRNHSY,FieldValueColor.Macro},
        
        {QuoteFields.JJTGL,FieldValueColor.SecurityName},
        {QuoteFields.JJGLR,FieldValueColor.SecurityName},
            {QuoteFields.JJZF,FieldValueColor.RiseFallByZero},
            {QuoteFields.PPJ,FieldValueColor.RiseFallByPreClose},
            {QuoteFields.ZPJJL,FieldValueColor.Macro},
            {QuoteFields.ZPJJJE,FieldValueColor.Macro},
            {QuoteFields.ZPWPPL,FieldValueColor.RiseFallByZero},
            {QuoteFields.ZPWPPJE,FieldValueColor.RiseFallByZero},
            {QuoteFields.WPJJL,FieldValueColor.Macro},
            {QuoteFields.WPJJJE,FieldValueColor.Macro},
            {QuoteFields.WPWPPL,FieldValueColor.RiseFallByZero},
            {QuoteFields.WPWPPJE,FieldValueColor.RiseFallByZero },
            {QuoteFields.JZZPJJLBZ,FieldValueColor.Macro },

        {QuoteFields.SCZTTIME,FieldValueColor.Macro },
        {QuoteFields.ZZZTTIME,FieldValueColor.Macro },
        {QuoteFields.SQSY,FieldValueColor.RiseFallByZero },

        {QuoteFields.futures_base_diff,FieldValueColor.RiseFallByZero },
        {QuoteFields.spot_price,FieldValueColor.Macro },
        {QuoteFields.QZXCCBHL,FieldValueColor.Macro },
        {QuoteFields.JYHBDW,FieldValueColor.Macro },
        {QuoteFields.ZXDW,FieldValueColor.Macro },
        {QuoteFields.TGTQ,FieldValueColor.Macro },

        {QuoteFields.JingLiuRu,FieldValueColor.RiseFallByZero },
        {QuoteFields.DadanLiuRu,FieldValueColor.Rise },
        {QuoteFields.DadanLiuChu,FieldValueColor.Fall },
        {QuoteFields.DadanJingEZhanbi,FieldValueColor.RiseFallByZero },
        {QuoteFields.DadanZongE,FieldValueColor.Macro },
        {QuoteFields.DadanZongEZhanbi,FieldValueColor.RiseFallByZero },

        {QuoteFields.ZhongdanLiuru,FieldValueColor.Rise },
        {QuoteFields.ZhongdanLiuchu,FieldValueColor.Fall },
        {QuoteFields.ZhongdanJingE,FieldValueColor.RiseFallByZero },
        {QuoteFields.ZhongdanJingEZhanbi,FieldValueColor.RiseFallByZero },
        {QuoteFields.ZhongdanZongE,FieldValueColor.Macro },
        {QuoteFields.ZhongdanZongEZhanbi,FieldValueColor.RiseFallByZero },

        {QuoteFields.XiaodanJingE,FieldValueColor.RiseFallByZero },
        {QuoteFields.XiaodanJingEZhanbi,FieldValueColor.RiseFallByZero },
        {QuoteFields.XiaodanZongE,FieldValueColor.Macro },
        {QuoteFields.XiaodanZongEZhanbi,FieldValueColor.RiseFallByZero },
        {QuoteFields.XiaodanLiuru,FieldValueColor.Rise },
        {QuoteFields.XiaodanLiuchu,FieldValueColor.Fall },
        { QuoteFields.JRZCZB,FieldValueColor.RiseFallByZero},
            { QuoteFields.JRPM,FieldValueColor.Macro},

            { QuoteFields.RZCZB2,FieldValueColor.RiseFallByZero},
            { QuoteFields.RPM2,FieldValueColor.Macro},
            { QuoteFields.RZF2,FieldValueColor.RiseFallByZero},
            { QuoteFields.RZCZB3,FieldValueColor.RiseFallByZero},
            { QuoteFields.RPM3,FieldValueColor.Macro},
            { QuoteFields.RZF3,FieldValueColor.RiseFallByZero},
            { QuoteFields.RZCZB5,FieldValueColor.RiseFallByZero},
            { QuoteFields.RPM5,FieldValueColor.Macro},
            { QuoteFields.RZF5,FieldValueColor.RiseFallByZero },
            { QuoteFields.RZCZB10,FieldValueColor.RiseFallByZero},
            { QuoteFields.RPM10,FieldValueColor.Macro},
            { QuoteFields.RZF10,FieldValueColor.Macro},

        {QuoteFields.TodayHighestPercentage,FieldValueColor.RiseFallByZero},
        {QuoteFields.TodayHighestPercentageDifference,FieldValueColor.RiseFallByZero},
            { QuoteFields.futures_rise_amount,FieldValueColor.RiseFallByZero},
        };
        #endregion
    }

    /// <summary>Translates a unit name for the English number formats.</summary>
    public delegate string ConvertString(string text);

    /// <summary>Tells whether numbers are formatted with English units.</summary>
    public delegate bool IsUseEnglish();
}
