/*
 * Turns a quote value into display text. Convert first normalises its input (a SecurityWatchData,
 * a bare int or double, or a Price) into a field, a number, the raw field value, a security and a
 * FieldValueFormat. It then splits the number into magnitude and direction and formats the
 * magnitude per format, putting a sign back only where a format asks for one. The money formats
 * call Convert again on the same input to get the number before adding a currency prefix. The
 * static Convert overload and GetVolume produce market-specific volume text.
 */
using Avalonia.Data.Converters;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using DrabeTia.Glue;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    public class FieldValueTextConver : IValueConverter
    {
        /// <summary>
        /// Bid and ask price fields, levels 1 to 10. In the MarketPrice formats, a zero in any of
        /// these fields is left as "--" instead of being printed, so an empty order-book level
        /// shows no number.
        /// </summary>
        public QuoteField[] PriceFileds = new QuoteField[] { QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_price_6,
            QuoteFields.bid_price_7,
            QuoteFields.bid_price_8,
            QuoteFields.bid_price_9,
            QuoteFields.bid_price_10,

            //卖盘报价
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_price_6,
            QuoteFields.ask_price_7,
            QuoteFields.ask_price_8,
            QuoteFields.ask_price_9,
            QuoteFields.ask_price_10
        };
        /// <summary>
        /// Never returns null, because any path that leaves the result unset or null ends as "--".
        /// The parameter is read only as a FieldValueFormat. For a SecurityWatchData it is a
        /// fallback used when TextFormat doesn't parse. For a bare int or double it is cast
        /// directly, so a missing or different parameter throws there.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FieldValueFormat fieldValueFormat = FieldValueFormat.Text;
            Price mPrice = default;
            var result = "--";
            bool? isUp = null;
            // The int, double and Price inputs keep this default field with ID 0, so the FieldID
            // check before IsNeedDataFormat never rescales them.
            QuoteField field = new QuoteField(0, "", FieldDataType.unKnown);
            // NaN stands for "no number". Most formats below then skip formatting and keep the
            // earlier result, while EarningRatio shows one of its labels instead.
            var value1 = double.NaN;
            object dbValue = FieldValue.bad_value;
            var format = FieldValueFormat.Text;
            var security = Security.BadSecurity;

            switch (value)
            {
                case SecurityWatchData swd:
                    field = (QuoteField)swd.FieldInfo;
                    // A field whose value is a whole Security has no number, but it can still be
                    // shown through the TextMap Code lookup below.
                    if (swd.FieldValue is Security)
                    {
                        value1 = double.NaN;
                    }
                    else
                        value1 = swd.FieldValue.ValueAsDouble();
                    dbValue = swd.FieldValue;
                    security = swd.Security;

                    // The item's own TextFormat wins over the parameter when it names a
                    // FieldValueFormat member. The money formats rely on this when they rewrite
                    // TextFormat before calling Convert again.
                    if (Enum.TryParse<FieldValueFormat>(swd.TextFormat, out var tempFormat))
                    {
                        format = tempFormat;
                    }
                    else if (parameter is FieldValueFormat)
                    {
                        fieldValueFormat = (FieldValueFormat)parameter;
                        format = fieldValueFormat;
                    }
                    break;
                case int:
                case double:
                    value1 = System.Convert.ToDouble(value);
                    format = (FieldValueFormat)parameter;
                    break;

                // A Price carries its own decimal count, which the MarketPrice branch uses instead
                // of the security's.
                case Price p:
                    value1 = p.PriceValue;
                    format = FieldValueFormat.MarketPrice;
                    break;
            }

            // Only a real field with Text format is looked up in QuoteFieldConvers.TextMap, and a
            // hit replaces format with the field's registered format. A mapped Text shows the raw
            // value's ToString. A mapped Code shows the code of the raw Security value, else the
            // item's security, else "--".
            if (!field.IsBad() && format == FieldValueFormat.Text)
            {
                if (QuoteFieldConvers.TextMap.TryGetValue(field, out format))
                {
                    if (format.Equals(FieldValueFormat.Text))
                    {
                        result = dbValue?.ToString();
                    }
                    if (format.Equals(FieldValueFormat.Code))
                    {
                        if (dbValue is Security security1)
                            result = security1.Code.ToString();
                        else if (!Security.IsNullOrBad(security))
                            result = security.Code.ToString();
                        else
                            result = "--";
                    }
                }
            }

            // Splits the value into magnitude and direction. isUp becomes false for negatives and
            // true for positives, and stays null for zero and NaN. From here value1 is never
            // negative, so each format prints a sign only where it adds one itself. Example: -1.5
            // becomes 1.5 with isUp false.
            if (!double.IsNaN(value1))
            {
                if (value1 < 0)
                {
                    value1 = Math.Abs(value1);
                    isUp = false;
                }
                else if (value1 > 0)
                {
                    isUp = true;
                }
            }

            switch (format)
            {
                // Converts shares to the market's trading units, rounded to whole units, before
                // building the text. Example: 12,345 shares at 100 per unit gives 123. Without a
                // valid security the value is used as is, and no sign is shown.
                case FieldValueFormat.MarketVolume:
                    if (!double.IsNaN(value1))
                    {
                        double temp1;
                        if (!Security.IsNullOrBad(security))
                        {
                            var unit = security.Market.Info.ShareCountPerUnit;
                            temp1 = Math.Round(value1 / unit, 0);
                        }
                        else
                        {
                            temp1 = value1;
                        }
                        result = QuoteFieldConvers.GetVolumeValueText(temp1);
                    }
                    break;

                // Same unit conversion as MarketVolume, also shown without any sign.
                case FieldValueFormat.market_volume_no_plus:
                    if (!double.IsNaN(value1))
                    {
                        double temp1;
                        if (!Security.IsNullOrBad(security))
                        {
                            var unit = security.Market.Info.ShareCountPerUnit;
                            temp1 = Math.Round(value1 / unit, 0);
                        }
                        else
                        {
                            temp1 = value1;
                        }
                        result = QuoteFieldConvers.GetVolumeValueText(Math.Abs(temp1));
                    }
                    break;

                // Same unit conversion, then '+' for positive and '-' for negative values; zero
                // stays unsigned.
                case FieldValueFormat.plus_market_volume:
                    if (!double.IsNaN(value1))
                    {
                        double temp1;
                        if (!Security.IsNullOrBad(security))
                        {
                            var unit = security.Market.Info.ShareCountPerUnit;
                            temp1 = Math.Round(value1 / unit, 0);
                        }
                        else
                        {
                            temp1 = value1;
                        }
                        result = QuoteFieldConvers.GetVolumeValueText(Math.Abs(temp1));
                        result = isUp == true ? $"+{result}" : isUp == false ? "-" + result : result;
                    }
                    break;
                // Prints the rounded unit count as a plain number with no suffix, so 12,345 shares
                // at 100 per unit gives "123".
                case FieldValueFormat.market_volume_no_unit://无单位
                    if (!double.IsNaN(value1))
                    {
                        double temp1;
                        if (!Security.IsNullOrBad(security))
                        {
                            var unit = security.Market.Info.ShareCountPerUnit;
                            temp1 = Math.Round(value1 / unit);
                        }
                        else
                        {
                            temp1 = value1;
                        }
                        result = $"{(temp1)}";
                    }
                    break;

                // Both formats show the magnitude through GetVolumeValueText, and only Number
                // restores the minus for negatives. Fields with a non-zero ID may first be
                // rescaled by IsNeedDataFormat.
                case FieldValueFormat.Number:
                case FieldValueFormat.number_no_plus:
                    if (!double.IsNaN(value1))
                    {
                        if (field.FieldID != 0)
                        {
                            IsNeedDataFormat(field, ref value1);
                        }
                        result = QuoteFieldConvers.GetVolumeValueText(value1);
                        if (isUp == false && format != FieldValueFormat.number_no_plus) result = "-" + result;
                    }
                    break;
                // Three decimals via GetDoubleValueText, with the minus restored for negatives.
                case FieldValueFormat.Number3:
                    if (!double.IsNaN(value1))
                    {
                        result = QuoteFieldConvers.GetDoubleValueText(value1, 3);
                        if (isUp == false) result = "-" + result;
                    }
                    break;
                // Whole number with thousands separators, no sign: 1234567 gives "1,234,567".
                case FieldValueFormat.WithThusand:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("N0");
                    }
                    break;
                // Two decimals with '+' or '-'. A magnitude under 0.001 gets no sign, so 0.0004 is
                // printed without a '+'.
                case FieldValueFormat.PlusNumber:
                    if (!double.IsNaN(value1))
                    {
                        result = QuoteFieldConvers.GetDoubleValueText(value1, 2);
                        var ChangeHeaderStrTemp = (isUp == true ? "+" : isUp == false ? "-" : string.Empty);
                        if (DirtyIsZero(value1, 3))
                        {
                            ChangeHeaderStrTemp = string.Empty;
                        }
                        result = $@"{ChangeHeaderStrTemp}{result}";
                    }
                    break;
                // For the latest-price field with a bad raw value, the previous close is shown
                // instead. It is read after the sign split, so its sign handling still follows the
                // original value.
                case FieldValueFormat.MarketPrice:
                case FieldValueFormat.PlusMarketPrice:

                    if (field.Equals(QuoteFields.latest) && (dbValue is FieldValue fieldValue ? fieldValue.IsBad() : dbValue.IsBad()))
                    {
                        if (value is SecurityWatchData swp)
                        {
                            value1 = swp.PrevClose;
                        }
                    }
                    if (!double.IsNaN(value1))
                    {
                        // A zero order-book price level keeps "--".
                        if (PriceFileds.Contains(field) && value1 == 0)
                        {
                            break;
                        }
                        // Decimal places come from collection_profile.GetCodeDecimal for a valid
                        // security, else 2. A Price input overrides them with its own
                        // DecimalDigit.
                        var digit = Security.IsNullOrBad(security) ? 2 : collection_profile.GetCodeDecimal(security);

                        if (value is Price)
                        {
                            mPrice = (Price)value;
                            digit = (uint)mPrice.DecimalDigit;
                        }
                        result = value1.ToString($"F{digit}");

                        // For the QZXCCBHL field of a security that IsQzxFuture accepts, the value
                        // is shown with no decimals.
                        if (MarketTypeExtension.IsQzxFuture(security) && field.FieldID == QuoteFields.QZXCCBHL.FieldID)
                        {
                            result = value1.ToString($"F0");
                        }
                        // Both formats get a minus for negatives; only PlusMarketPrice gets '+'
                        // for positives.
                        if (isUp == false)
                        {
                            result = "-" + result;
                        }
                        else if (isUp == true && format == FieldValueFormat.PlusMarketPrice)
                        {
                            result = "+" + result;
                        }
                    }

                    break;

                // Uses the same previous-close fallback, then prints two decimals with no sign.
                case FieldValueFormat.Brand127Price:
                    if (field.Equals(QuoteFields.latest) && (dbValue is FieldValue latestValue ? latestValue.IsBad() : dbValue.IsBad()))
                    {
                        if (value is SecurityWatchData swp)
                        {
                            value1 = swp.PrevClose;
                        }
                    }

                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F2") ?? "";
                    }

                    break;

                // Uses 3 decimals for the amplitude field on ShanghaiStockB, funds or REITs, and
                // for any other field on ShanghaiStockB. Otherwise, or without a valid security,
                // it uses 2. Example: an amplitude of 1.234 on a fund gives "1.234".
                case FieldValueFormat.Percentage:
                    if (!double.IsNaN(value1))
                    {
                        if (!Security.IsNullOrBad(security))
                        {
                            if (QuoteFields.amplitude.Equals(field))
                            {
                                result = (security.Market == Privotec.Core.Markets.ShanghaiStockB || security.Market.IsOneOfFund() || SecurityToBlock.Instance.IsREITs(security)) ? value1.ToString("F3") ?? "" : value1.ToString("F2") ?? "";
                            }
                            else
                                result = security.Market == Privotec.Core.Markets.ShanghaiStockB ? value1.ToString("F3") ?? "" : value1.ToString("F2") ?? "";
                        }
                        else
                            result = value1.ToString("F2") ?? "";
                        if (isUp == false)
                        {
                            result = "-" + result + "%";
                        }
                        else
                        {
                            // For non-negative values '%' is appended, except for the amplitude
                            // field of a valid security that is a fund or REIT. That amplitude is
                            // shown as a bare number.
                            if (!(!Security.IsNullOrBad(security) && QuoteFields.amplitude.Equals(field)) || !(security.Market.IsOneOfFund() || SecurityToBlock.Instance.IsREITs(security)))
                            {
                                result += "%";
                                if (SecurityToBlock.Instance.IsKZZSecurity(security) && isUp == true)
                                {
                                    result = "+" + result;
                                }
                            }
                        }
                    }
                    break;

                // Always two decimals followed by '%', with a minus only for negatives.
                case FieldValueFormat.Percentage2:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F2") ?? "";
                        if (isUp == false)
                        {
                            result = $"-{result}%";
                        }
                        else
                        {
                            result = $"{result}%";
                        }
                    }
                    break;
                // Like Percentage2, but positives get '+' and ShanghaiStockB gets 3 decimals, so
                // 1.5 there gives "+1.500%".
                case FieldValueFormat.PlusPercentage:
                    if (!double.IsNaN(value1))
                    {
                        if (!Security.IsNullOrBad(security))
                            result = security?.Market == Privotec.Core.Markets.ShanghaiStockB ? value1.ToString("F3") ?? "" : value1.ToString("F2") ?? "";
                        else
                            result = value1.ToString("F2") ?? "";
                        if (isUp == true)
                        {
                            result = $"+{result}%";
                        }
                        else if (isUp == false)
                        {
                            result = $"-{result}%";
                        }
                        else
                        {
                            result = $"{result}%";
                        }
                    }
                    break;

                // Two-decimal signed percent: -1.5 gives "-1.50%" and zero gives "0.00%".
                case FieldValueFormat.PlusPercentage2:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F2") ?? "";
                        if (isUp == true)
                        {
                            result = $"+{result}%";
                        }
                        else if (isUp == false)
                        {
                            result = $"-{result}%";
                        }
                        else
                        {
                            result = $"{result}%";
                        }
                    }
                    break;

                // Magnitude only, never signed, so -1.5 gives "1.50%".
                case FieldValueFormat.percentage_no_plus:
                    if (!double.IsNaN(value1))
                    {
                        result = value1 == 0 ? "0.00%" : $"{value1.ToString("F2")}%";
                    }
                    break;

                // Produces the same text as PlusPercentage2.
                case FieldValueFormat.Brand127Percentage:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F2") ?? "";
                        if (isUp == true)
                        {
                            result = $"+{result}%";
                        }
                        else if (isUp == false)
                        {
                            result = $"-{result}%";
                        }
                        else
                        {
                            result = $"{result}%";
                        }
                    }
                    break;
                // Ratio text. NaN or a negative value shows a label instead of a number, with one
                // label for price_to_book_ratio and another for every other field. Zero shows
                // "--", and positive values get 2 decimals, or 3 on ShanghaiStockB.
                case FieldValueFormat.EarningRatio:
                    if (double.IsNaN(value1))
                    {
                        result = field.Equals(QuoteFields.price_to_book_ratio) ? "负资产" : "亏损";
                        break;
                    }

                    if (isUp == false)
                    {
                        if (field.Equals(QuoteFields.price_to_book_ratio))
                        {
                            result = "负资产";
                        }
                        else
                        {
                            result = "亏损";
                        }

                        break;
                    }

                    if (!isUp.HasValue)
                    {
                        result = "--";
                        break;
                    }

                    if (!Security.IsNullOrBad(security))
                    {
                        result = security.Market == Privotec.Core.Markets.ShanghaiStockB ? value1.ToString("F3") ?? "" : value1.ToString("F2") ?? "";
                    }
                    else
                    {
                        result = value1.ToString("F2") ?? "";
                    }

                    break;

                // Convert.ToInt32 rounds the magnitude half to even (2.5 gives 2) and throws
                // OverflowException beyond the int range.
                case FieldValueFormat.Count:
                    if (!double.IsNaN(value1))
                    {
                        result = System.Convert.ToInt32(value1).ToString();
                    }
                    break;

                // Two-decimal magnitude followed by 元, with the prefix chosen from isUp.
                case FieldValueFormat.UnitYuan:
                    if (!double.IsNaN(value1))
                    {
                        string temp = value1.ToString("F2") + "元";
                        result = (isUp == false ? "-" : "") + temp;
                    }
                    break;

                // Same as UnitYuan with three decimals.
                case FieldValueFormat.UnitYuan3:
                    if (!double.IsNaN(value1))
                    {
                        string temp = value1.ToString("F3") + "元";
                        result = (isUp == false ? "-" : "") + temp;
                    }
                    break;

                // The magnitude, rounded to an int, is a code that QuoteFieldConvers turns into
                // limit-state text; RiseUpLimitType below works the same way.
                case FieldValueFormat.RiseUpLimitState:
                    if (!double.IsNaN(value1))
                    {
                        result = QuoteFieldConvers.GetRiseUpLimitState(System.Convert.ToInt32(value1));
                    }
                    break;

                case FieldValueFormat.RiseUpLimitType:
                    if (!double.IsNaN(value1))
                    {
                        result = QuoteFieldConvers.GetRiseUpLimitType(System.Convert.ToInt32(value1));
                    }
                    break;

                // The value gets its sign back first. Without a valid security it prints two
                // decimals. Otherwise it uses 3 digits on ShanghaiStockB and 2 elsewhere, and snaps
                // a value within one unit of the last digit to 0. This keeps rise_percentage from
                // getting a sign: 0.004 with 2 digits prints "0.00", not "+0.00".
                case FieldValueFormat.Precise:
                    if (!double.IsNaN(value1))
                    {
                        if (isUp == false) value1 = -value1;
                        if (Security.IsNullOrBad(security))
                        {
                            result = value1.ToString("F2");
                        }
                        else
                        {
                            var x = security.Market == Privotec.Core.Markets.ShanghaiStockB ? 3 : 2;
                            if (DirtyIsZero(value1, x))
                            {
                                value1 = 0;
                            }
                            if (field.Equals(QuoteFields.rise_percentage))
                            {
                                string str = value1 > 0 ? "+" : "";
                                str += security.Market.Equals(Privotec.Core.Markets.ShanghaiStockB) ? value1.ToString("F3") : value1.ToString("F2");
                                result = str;
                            }
                            else
                            {
                                result = security.Market.Equals(Privotec.Core.Markets.ShanghaiStockB) ? value1.ToString("F3") : value1.ToString("F2");
                            }
                            // These fields get '%' appended; the check runs only when the security
                            // is valid.
                            if (field.Equals(QuoteFields.ZHANGDIFU_5D)
                                || field.Equals(QuoteFields.JieHuoBi)
                                || field.Equals(QuoteFields.ZHANGDIFU_10D)
                                || field.Equals(QuoteFields.ZHANGDIFU_20D)
                                || field.Equals(QuoteFields.turnover_rate)
                                || field.Equals(QuoteFields.amplitude)
                                || field.Equals(QuoteFields.TodayHighestPercentage)
                                || field.Equals(QuoteFields.TodayHighestPercentageDifference))
                            {
                                result += "%";
                            }
                        }
                    }
                    break;

                // Three decimals with the minus restored for negatives.
                case FieldValueFormat.Precise3:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F3");
                        if (isUp == false)
                        {
                            result = "-" + result;
                        }
                    }
                    break;

                // Four decimals with the minus restored for negatives.
                case FieldValueFormat.Precise4:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F4");
                        if (isUp == false)
                        {
                            result = "-" + result;
                        }
                    }
                    break;

                // Prints the magnitude with its default ToString and a sign prefix chosen from
                // isUp.
                case FieldValueFormat.plus_int:
                    if (!double.IsNaN(value1))
                    {
                        result = isUp == true ? "+" + value1.ToString() : isUp == false ? "-" + value1.ToString() : value1.ToString();
                    }
                    break;

                // Gets the number text by calling Convert again. A SecurityWatchData first has its
                // TextFormat set to Precise, which the nested call parses ahead of the Number
                // parameter, so it comes out as Precise. The change stays on the bound item, so
                // later conversions of it also use Precise. Other inputs use Number. US markets
                // get a "$ " prefix and Hong Kong markets, except HK CNY securities, get "HK$ ".
                // Other markets keep the earlier result.
                case FieldValueFormat.money:
                    {
                        object val = null;
                        if (value is SecurityWatchData swd2)
                        {
                            swd2.TextFormat = FieldValueFormat.Precise.ToString();
                            val = Convert(swd2, targetType, FieldValueFormat.Number, culture);
                        }
                        else
                        {
                            val = Convert(value, targetType, FieldValueFormat.Number, culture);
                        }
                        if (security.Market.IsOneOfUsa())
                        {
                            result = $"$ {val}";
                        }
                        else if (security.Market.IsOneOfHongkong() && !SecurityToBlock.Instance.IsHKCNYSecurity(security))
                        {
                            result = $"HK$ {val}";
                        }
                    }
                    break;

                // Same as money, but both paths format the number as Precise.
                case FieldValueFormat.money_precise:
                    {
                        object val = null;
                        if (value is SecurityWatchData swd2)
                        {
                            swd2.TextFormat = FieldValueFormat.Precise.ToString();
                            val = Convert(swd2, targetType, FieldValueFormat.Precise, culture);
                        }
                        else
                        {
                            val = Convert(value, targetType, FieldValueFormat.Precise, culture);
                        }
                        if (security.Market.IsOneOfUsa())
                        {
                            result = $"$ {val}";
                        }
                        else if (security.Market.IsOneOfHongkong() && !SecurityToBlock.Instance.IsHKCNYSecurity(security))
                        {
                            result = $"HK$ {val}";
                        }
                    }
                    break;
                // A nonzero value is passed to UnixTimeStampToDateTime and shown as HH:mm:ss; zero
                // shows "--".
                case FieldValueFormat.timestamp_to_normaltime:
                    if (!double.IsNaN(value1))
                    {
                        result = value1 != 0 ? PrivotecHelper.UnixTimeStampToDateTime((long)value1).ToString("HH:mm:ss") : "--";
                    }
                    break;
                // Fraction to percent text with no sign: 0.1234 gives "12.34%" and zero gives
                // "0%".
                case FieldValueFormat.ratio_to_percentage:
                    if (!double.IsNaN(value1))
                    {
                        result = (value1 == 0) ? "0%" : ((value1 * 100).ToString("F2") + "%");
                    }
                    break;

                // Two decimals with an X suffix, where anything that rounds to 0.00 shows "--".
                // Examples: 2.5 gives "2.50X" and 0.004 gives "--".
                case FieldValueFormat.precise2EndWithX:
                    if (!double.IsNaN(value1))
                    {
                        result = value1.ToString("F2");
                        result = result == "0.00" ? "--" : result + "X";
                    }
                    break;

                // Unlisted formats, including Text or Code set by the TextMap lookup, keep the
                // result from that lookup or "--".
                default:
                    break;
            }
            // Any result that IsNull flags becomes "--".
            return result.IsNull() ? "--" : result;
        }


        /// <summary>
        /// Builds volume text from a security and a raw field value without a converter instance.
        /// Only MarketVolume and TradingHistoryVolume are handled. Other formats, a value
        /// TryValueAsDouble can't read, and values at or below 1e-06 (zero and negatives included)
        /// all give "--".
        /// </summary>
        public static string Convert(Security security, FieldValue fieldValue, FieldValueFormat textFormat)
        {
            string result = "--";
            switch (textFormat)
            {
                case FieldValueFormat.MarketVolume:
                case FieldValueFormat.TradingHistoryVolume:
                    if (fieldValue.TryValueAsDouble(out double value))
                    {
                        if (value > 1e-06)
                        {
                            // Hong Kong and US markets show raw counts below 10,000 and floored
                            // thousands with K above that, so 123,456 gives "123K". Futures and
                            // spot markets show the raw value, and all other markets go through
                            // GetVolume with the market's shares per unit.
                            if (security.Market == Privotec.Core.Markets.HongkongStock
                                || security.Market == Privotec.Core.Markets.UsaNyse
                                || security.Market == Privotec.Core.Markets.UsaAmes
                                || security.Market == Privotec.Core.Markets.UsaNasdaqQ
                                || security.Market == Privotec.Core.Markets.UsaNasdaqS
                                || security.Market == Privotec.Core.Markets.HongkongStockG
                                || security.Market == Privotec.Core.Markets.USKM
                                || security.Market == Privotec.Core.Markets.USKG
                                || security.Market == Privotec.Core.Markets.UZKM)
                            {
                                result = value < 10000 ? value.ToString() : Math.Floor(value / 1000).ToString() + "K";
                            }
                            else if (security.Market.IsFutureOrSpot())
                            {
                                result = value.ToString();
                            }
                            else
                            {
                                result = GetVolume(value, security.Market.Info.ShareCountPerUnit);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Divides a share count by unit, then prints 亿 with two decimals above 100,000,000 units,
        /// 万 with two decimals above 10,000, and whole units otherwise. Near-zero input gives "0".
        /// The bounds are strict, so exactly 100,000,000 units prints "10000.00万". Example:
        /// 1,250,000 shares at 100 per unit is 12,500 units, giving "1.25万".
        /// </summary>
        private static string GetVolume(double value, uint unit)
        {
            if (value > -1e-06 && value < 1e-06)
                return "0";

            value /= unit;

            double dv = value / 100000000;
            if (dv > 1)
            {
                // Past 10,000 亿, the 亿 count is fed back in with unit 1, so 3e12 units becomes
                // "3.00万" followed by 亿.
                if (dv > 10000)
                    return string.Concat(GetVolume(dv, 1), "亿");

                return dv.ToString("F2") + "亿";
            }

            dv = value / 10000;
            return dv > 1 ? dv.ToString("F2") + "万" : value.ToString("F0");
        }

        /// <summary>
        /// Multiplies GM values by 100,000,000 and SYGM or ZQYE values by 10,000, so a GM of 1.5
        /// becomes 150,000,000. Other fields pass through unchanged.
        /// </summary>
        private static void IsNeedDataFormat(Field field, ref double value)
        {
            if (field.Equals(QuoteFields.GM))
            {
                value = value * 100000000;
            }
            else if (field.Equals(QuoteFields.SYGM) ||
                     field.Equals(QuoteFields.ZQYE))
            {
                value = value * 10000;
            }
        }

        /// <summary>
        /// True when the value lies strictly inside one unit of the given decimal place, so digits
        /// 3 gives the window (-0.001, 0.001).
        /// </summary>
        private bool DirtyIsZero(double value, int digits)
        {
            double temp = 1 / Math.Pow(10, digits);

            return value < temp && value > -1 * temp;
        }
    }

    public class InfoTypeTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "--";
            switch (value)
            {
                case InfoType infoType:
                    switch (infoType)
                    {
                        case InfoType.HY_ZXSJ_XW:
                            result = "[资讯]";
                            break;
                        case InfoType.HY_ZXSJ_GG:
                            result = "[公告]";
                            break;

                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }

            return result;
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
