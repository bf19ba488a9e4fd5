/*
 * Turns quote data into display text. A timestamp shows as a clock time when it falls on the
 * server's current date and as month-day otherwise. A quote field value first settles on one
 * FieldValueFormat, taken from the row's own text format, the binding parameter, the field's entry
 * in QuoteFieldConvers.TextMap, or the value's type. The number is then reduced to a magnitude
 * plus a sign flag, and that format's rounding, unit and sign rules are applied. A static overload
 * formats trade volumes per market, and a separate converter renders a fraction as a signed
 * percentage. Paths with nothing to show fall back to "--".
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI.Util;

namespace DrabeTia.UI.Avalonia.PrivotecConvers
{
    /// <summary>
    /// 日期时间文本转换器
    /// </summary>
    public class DateTimeTextConver : IValueConverter
    {
        /// <summary>
        /// 将日期时间转换为显示文本
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // "--" is kept for any value that is not a DateTime, including null.
            string text = "--";

            //是否包含日
            var isContainMonthAndDay = parameter != null && System.Convert.ToBoolean(parameter);
            // A parameter that converts to true forces the month-day form even for today's
            // timestamps. Convert.ToBoolean accepts a bool or the strings "True" or "False" and
            // throws on other strings.
            if (value is DateTime dateTime)
            {
                if (isContainMonthAndDay)
                {
                    text = dateTime.ToString("MM-dd");
                }
                else
                {
                    // Only the date parts are compared, and the reference is
                    // DataCenter.Current.ServerTimeV2 rather than the local clock. A time on the
                    // server's current date prints as "HH:mm"; any earlier or later date prints as
                    // "MM-dd".
                    if (dateTime.Date.CompareTo(DataCenter.Current.ServerTimeV2.Date) == 0)
                    {
                        //说明该信息时说明的时间不小于今天!
                        text = dateTime.ToString("HH:mm");
                    }
                    else
                    {
                        text = dateTime.ToString("MM-dd");
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// 反方向转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: converting back always returns null.
            return null;
        }
    }


    /// <summary>
    /// 行情字段值文本转换器
    /// </summary>
    public class FieldValueTextConver : IValueConverter
    {
        /// <summary>
        /// 转换器
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Defaults used when the input carries no information: "--" text, positive sign, two
            // decimals, Text format, a bad security and no numeric value.
            string text = "--";
            bool isRise = true;//是否上涨
            bool isZero = false;//是否为0

            // A blank field with ID 0 stands for "no field". Only the SecurityWatchData branch
            // replaces it, so on the double, int and Price paths the field-specific checks below,
            // such as the Number scaling, see ID 0 and skip.
            QuoteField fieldInfo = new QuoteField(0u, "", FieldDataType.String);
            // NaN marks "no numeric value". It sends control to the final else branch instead of
            // the format switch.
            double dValue = double.NaN;
            FieldValue fValue = FieldValue.bad_value;
            int digit = 2;//默认小数点2位
            FieldValueFormat format = FieldValueFormat.Text;
            var security = Security.BadSecurity;
            // While true, MarketPrice takes its decimals from the security's code decimal. A
            // DecimalDigit other than -1 clears it and supplies the digit count instead.
            var isDigitLess = true;

            // Accepts three input shapes. SecurityWatchData supplies the field, value, security
            // and format itself. A bare double or int needs the format as the parameter. A Price
            // always uses MarketPrice with the price's own decimal digits.
            if (value is SecurityWatchData securityWatchData)
            {
                fieldInfo = (QuoteField)securityWatchData.FieldInfo;

                // A value that is itself a Security has no numeric form. It stays NaN, so only the
                // Code text path below can display it.
                if (securityWatchData.FieldValue is Security)
                {
                    dValue = double.NaN;
                }
                else
                {
                    dValue = securityWatchData.FieldValue.ValueAsDouble();
                }

                fValue = securityWatchData.FieldValue;
                security = securityWatchData.Security;

                // Format precedence is the row's TextFormat string when it parses as a
                // FieldValueFormat name or number, then a FieldValueFormat parameter, then Text.
                if (Enum.TryParse(securityWatchData.TextFormat, out FieldValueFormat formatEnum))
                {
                    //取配置
                    format = formatEnum;
                }
                else if (parameter is FieldValueFormat)
                {
                    //取字典
                    FieldValueFormat valueFormat = (FieldValueFormat)parameter;

                    format = valueFormat;
                }

                // DecimalDigit -1 means unspecified. Any other value, including 0, becomes the
                // digit count used by MarketPrice and PlusMarketPrice.
                if (securityWatchData.DecimalDigit == -1)
                {
                    isDigitLess = true;
                }
                else
                {
                    isDigitLess = false;
                    digit = securityWatchData.DecimalDigit;
                } 
            }
            else if (value is double || value is int)
            {
                dValue = System.Convert.ToDouble(value);

                // The parameter must be a FieldValueFormat here, because unboxing a null or a
                // different type throws.
                format = (FieldValueFormat)parameter;
            }
            else if (value is Price)
            {
                Price price = (Price)value;
                dValue = price.PriceValue;
                format = FieldValueFormat.MarketPrice;
                //直接返回详细的精度
            }

            // Only a real field whose format is still Text consults QuoteFieldConvers.TextMap. A
            // hit overwrites format, so the mapped format also drives the numeric switch below.
            if (!fieldInfo.IsBad && format == FieldValueFormat.Text)
            {
                if (QuoteFieldConvers.TextMap.TryGetValue(fieldInfo, out format))
                {
                    if (format.Equals(FieldValueFormat.Text))
                        text = fValue != null ? fValue.ToString() : null;

                    if (format.Equals(FieldValueFormat.Code))
                    {
                        // Code prefers a Security carried as the value, then the row's own
                        // security, and shows "--" when neither is usable.
                        if (fValue is Security sec)
                        {
                            text = sec.Code.ToString();
                        }
                        else if (Security.IsNullOrBad(security) == false)
                        {
                            text = security.Code.ToString();
                        }
                        else
                        {
                            text = "--";
                        }
                    }
                }
            }

            //要考虑默认值
            if (!double.IsNaN(dValue))
            {
                // The number becomes a non-negative magnitude and its sign moves into isRise, so
                // each format below prints the magnitude and adds its own sign. Zero counts as
                // rising and also sets isZero. For example, -1.5 continues as 1.5 with isRise
                // false.
                if (dValue < 0)
                {
                    dValue = System.Math.Abs(dValue);
                    isRise = false;
                }
                else if (dValue == 0)
                {
                    isRise = true;
                    isZero = true;
                }
                else
                {
                    isRise = true;
                }

                switch (format)
                {
                    //数量转万亿
                    case FieldValueFormat.MarketVolume:

                        // MarketVolume converts shares to whole trading units using the market's
                        // ShareCountPerUnit before building volume text, and it never prints a
                        // minus sign. For example, 123456 shares at 100 per unit become 1235
                        // units. Without a usable security, the raw number is used.
                        double unitValue;
                        if (!Security.IsNullOrBad(security))
                        {
                            uint unit = security.Market.Info.ShareCountPerUnit;
                            unitValue = System.Math.Round(dValue / unit, 0);
                        }
                        else
                        {
                            unitValue = dValue;
                        }

                        text = QuoteFieldConvers.GetVolumeValueText(unitValue, 2);
                        break;

                    case FieldValueFormat.Number:


                        // Only a real field, one with a nonzero ID, can be rescaled by
                        // IsNeedDataFormat. Because dValue is now a magnitude, the minus sign is
                        // added back after the text is built.
                        if (fieldInfo.FieldID != 0)
                        {
                            IsNeedDataFormat(fieldInfo,ref dValue);
                        }
                        text = QuoteFieldConvers.GetVolumeValueText(dValue, 2);
                        if (isRise == false)
                        {
                            text = "-" + text;
                        }
                        break;
                    case FieldValueFormat.Number3:
                        text = QuoteFieldConvers.GetDoubleValueText(dValue, 3);
                        if (isRise == false)
                        {
                            text = "-" + text;
                        }
                        break;

                    case FieldValueFormat.PlusNumber:
                        text = QuoteFieldConvers.GetDoubleValueText(dValue, 2);
                        var sign = isRise ? "+" : "-";
                        // PlusNumber signs every value except those within ±0.001. For example,
                        // -0.0004 prints with no sign at all, while 0.25 gets "+".
                        if (DirtyIsZero(dValue, 3))
                        {
                            sign = string.Empty;
                        }

                        text = sign + text;
                        break;

                    // MarketPrice picks its decimals in this order: four for the YJLX field on
                    // fund markets, the Price's own DecimalDigit for Price input, the security's
                    // code decimal when no digit was configured, and otherwise the configured
                    // DecimalDigit. A "-" is restored for negatives.
                    case FieldValueFormat.MarketPrice:

                        //行情指标价格精度方案
                        if (security.Market.IsOneOfFund() && fieldInfo == QuoteFields.YJLX)
                        {
                            text = dValue.ToString("F4");
                        }
                        else if (value is Price)
                        {
                            Price price = (Price)value;
                            text = dValue.ToString($"F{price.DecimalDigit}");
                        }
                        else
                        {
                            // For example, 10.5 with DecimalDigit 3 prints "10.500". With
                            // DecimalDigit -1, the count comes from GetCodeDecimal on the row's
                            // security.
                            text = isDigitLess
                                ? dValue.ToString($"F{security.GetCodeDecimal()}") ?? ""
                                : dValue.ToString($"F{digit}");
                        }

                        if (isRise == false)
                        {
                            text = "-" + text;
                        }

                        break;

                    case FieldValueFormat.PlusMarketPrice:
                        // PlusMarketPrice always carries a sign, and zero counts as rising. For
                        // example, 0 prints "+0.00" with the default two digits.
                        text = dValue.ToString($"F{digit}") ?? "";
                        if (isRise)
                        {
                            text = "+" + text;
                        }
                        else
                        {
                            text = "-" + text;
                        }

                        break;

                    case FieldValueFormat.Brand127Price:
                        text = dValue.ToString("F2") ?? "";
                        break;

                    case FieldValueFormat.Percentage:

                        // Percentage uses three decimals on ShanghaiStockB. For the amplitude
                        // field it also uses three on fund markets and REITs. Every other case,
                        // including a missing security, uses two.
                        if (!Security.IsNullOrBad(security))
                        {
                            if (QuoteFields.amplitude.Equals(fieldInfo))
                            {
                                text = (security.Market == Markets.ShanghaiStockB || security.Market.IsOneOfFund() || SecurityToBlock.Instance.IsREITs(security)) ? dValue.ToString("F3") ?? "" : dValue.ToString("F2") ?? "";
                            }
                            else
                            {
                                text = security.Market == Markets.ShanghaiStockB ? dValue.ToString("F3") ?? "" : dValue.ToString("F2") ?? "";
                            }
                        }
                        else
                        {
                            text = dValue.ToString("F2") ?? "";
                        }

                        // Rising amplitude values of funds or REITs stay bare numbers. Other
                        // rising values get "%", and convertible bonds also get a leading "+".
                        // Falling values always become "-…%". Zero counts as rising, so it prints
                        // "0.00%".
                        if (isRise)
                        {
                            //振幅时，基金，reits不加%号
                            if (!Security.IsNullOrBad(security) &&
                                (QuoteFields.amplitude.Equals(fieldInfo) && (security.Market.IsOneOfFund() || SecurityToBlock.Instance.IsREITs(security))))
                            {
                                break;
                            }

                            text += "%";
                            //上涨状态可转债添加+前缀
                            if (SecurityToBlock.Instance.IsKZZSecurity(security))
                            {
                                text = "+" + text;
                            }
                        }
                        else
                        {
                            text = "-" + text + "%";
                        }

                        break;

                    case FieldValueFormat.Percentage2:

                        // Percentage2 always uses two decimals and a "%" suffix. It adds "-" for
                        // negatives and never adds "+".
                        text = dValue.ToString("F2") ?? "";
                        if (isRise)
                        {
                            text += "%";
                        }
                        else
                        {
                            text = "-" + text + "%";
                        }

                        break;

                    case FieldValueFormat.PlusPercentage:

                        // PlusPercentage uses three decimals on ShanghaiStockB and two otherwise.
                        // Only an exact zero goes unsigned: 0 prints "0.00%", 0.001 prints
                        // "+0.00%", and -0.5 prints "-0.50%".
                        text = Security.IsNullOrBad(security)
                            ? dValue.ToString("F2") ?? ""
                            : security?.Market == Markets.ShanghaiStockB
                                ? dValue.ToString("F3") ?? ""
                                : dValue.ToString("F2") ?? "";

                        if (isZero)
                        {
                            text += "%";
                        }
                        else if (isRise)
                        {
                            text = "+" + text + "%";
                        }
                        else
                        {
                            text = "-" + text + "%";
                        }

                        break;


                    case FieldValueFormat.PlusPercentage2:
                        // Same sign rules as PlusPercentage, but always with two decimals.
                        text = dValue.ToString("F2") ?? "";

                        if (isZero)
                        {
                            text += "%";
                        }
                        else if (isRise)
                        {
                            text = "+" + text + "%";
                        }
                        else
                        {
                            text = "-" + text + "%";
                        }

                        break;

                    case FieldValueFormat.Brand127Percentage:
                        // Brand127Percentage signs zero as rising, so 0 prints "+0.00%".
                        text = dValue.ToString("F2") ?? "";
                        text = isRise ? "+" + text + "%" : "-" + text + "%";
                        break;

                    case FieldValueFormat.EarningRatio:
                        // EarningRatio shows the price-to-book label or the loss label for
                        // negative ratios, and "--" for an exact zero. Positive ratios use three
                        // decimals on ShanghaiStockB and two otherwise.
                        if (isRise == false)
                        {
                            if (fieldInfo.Equals(QuoteFields.price_to_book_ratio))
                            {
                                text = "负资产";
                            }
                            else
                            {
                                text = "亏损";
                            }

                            break;
                        }

                        if (dValue == 0)
                        {
                            text = "--";
                            break;
                        }

                        if (!Security.IsNullOrBad(security))
                        {
                            text = security?.Market == Markets.ShanghaiStockB ? dValue.ToString("F3") ?? "" : dValue.ToString("F2") ?? "";
                        }
                        else
                        {
                            text = dValue.ToString("F2") ?? "";
                        }

                        break;

                    //取整
                    case FieldValueFormat.Count:
                        // Convert.ToInt32 rounds half to even, so 2.5 prints "2". The printed
                        // count is the magnitude because the sign now sits in isRise.
                        text = System.Convert.ToInt32(dValue).ToString();

                        break;

                    //+-
                    case FieldValueFormat.UnitYuan:
                        // The yuan unit follows two decimals, and only negatives get a prefix
                        // ("-"). UnitYuan3 below does the same with three decimals.
                        var href = dValue.ToString("F2") + "元";
                        text = (isRise ? "" : "-") + href;
                        break;

                    //+-
                    case FieldValueFormat.UnitYuan3:
                        var unitYuan = dValue.ToString("F3") + "元";
                        text = (isRise ? "" : "-") + unitYuan;
                        break;

                    //涨停状态
                    case FieldValueFormat.RiseUpLimitState:

                        // The magnitude is rounded to an int before the QuoteFieldConvers helper
                        // maps the code to a label. The limit-type case below does the same.
                        text = QuoteFieldConvers.GetRiseUpLimitState(System.Convert.ToInt32(dValue));
                        break;

                    //涨停类型
                    case FieldValueFormat.RiseUpLimitType:

                        text = QuoteFieldConvers.GetRiseUpLimitType(System.Convert.ToInt32(dValue));
                        break;

                    //高精度
                    case FieldValueFormat.Precise:

                        // Precise uses two decimals without a usable security. With one, it uses
                        // three on ShanghaiStockB and two elsewhere.
                        if (Security.IsNullOrBad(security))
                        {
                            text = dValue.ToString("F2");
                            break;
                        }

                        //上证B
                        var digits = security.Market == Markets.ShanghaiStockB ? 3 : 2;

                        if (DirtyIsZero(dValue, digits))
                        {
                            dValue = 0d;
                        }
                        // Only rise_percentage gets a "+" for positive values.
                        if (QuoteFields.rise_percentage.Equals(fieldInfo) && isRise && dValue > 0)
                        {
                            var result = security.Market.Equals(Markets.ShanghaiStockB) ? dValue.ToString("F3") : dValue.ToString("F2");
                            text = "+" +result;
                        }
                        else
                        {
                            text = security.Market.Equals(Markets.ShanghaiStockB) ? dValue.ToString("F3") : dValue.ToString("F2");
                            if (isRise == false && dValue > 0)
                            {
                                text = "-" + text;
                            }
                        }

                        // These percentage-like fields get a "%" suffix; for example,
                        // turnover_rate 3.456 prints "3.46%".
                        if (QuoteFields.ZHANGDIFU_5D.Equals(fieldInfo) || QuoteFields.JieHuoBi.Equals(fieldInfo) ||
                            QuoteFields.ZHANGDIFU_10D.Equals(fieldInfo) || QuoteFields.ZHANGDIFU_20D.Equals(fieldInfo) ||
                            QuoteFields.turnover_rate.Equals(fieldInfo) || QuoteFields.amplitude.Equals(fieldInfo) ||
                            QuoteFields.TodayHighestPercentage.Equals(fieldInfo) ||
                            QuoteFields.TodayHighestPercentageDifference.Equals(fieldInfo))
                        {
                            text += "%";
                        }
                        break;
                    //高精度
                    case FieldValueFormat.Precise3:
                        // Precise3 and Precise4 use a fixed three or four decimals and restore the
                        // "-" for negatives.
                        text = dValue.ToString("F3");

                        if (isRise == false)
                        {
                            text = "-" + text;
                        }

                        break;
                    //高精度
                    case FieldValueFormat.Precise4:
                        text = dValue.ToString("F4");

                        if (isRise == false)
                        {
                            text = "-" + text;
                        }

                        break;
                }
            }
            /*string业务理论上应该都是有值的，这里兜底一下，保证有默认值情况
                默认值为double占位符的情况再注册新的格式
                string类型，可以按照金额类型或指标，语言服务类型来注册新的格式化方式
                2022/04/18 
             */
            else
            {
                //往兼容之前的逻辑写

                //有默认占位符，要以所有占位符为主,没有占位符且数值型，以不同的业务为主
                if (format.Equals(FieldValueFormat.EarningRatio))
                {
                    // With no numeric value, only EarningRatio produces a label: the price-to-book
                    // label or the loss label. Every other format keeps the earlier text, either
                    // the Text or Code result or "--".
                    text = fieldInfo.Equals(QuoteFields.price_to_book_ratio) ? "负资产" : "亏损";
                }
            }

            return text.IsNull() ? "--" : text;
        }

        /// <summary>
        /// 发行人用到(背景，翻译我用的发行的逻辑)
        /// </summary>
        /// <param name="security"></param>
        /// <param name="fieldValue"></param>
        /// <param name="textFormat"></param>
        /// <returns></returns>
        public static string Convert(Security security, FieldValue fieldValue, FieldValueFormat textFormat)
        {
            // Only MarketVolume and TradingHistoryVolume are handled, and only for values above
            // 1E-6. Any other format, and zero, negative or non-numeric values, give "--".
            string text = "--";

            if (textFormat == FieldValueFormat.MarketVolume || textFormat == FieldValueFormat.TradingHistoryVolume)
            {
                if (fieldValue.TryValueAsDouble(out double dValue))
                {
                    if (dValue > 1E-6)
                    {
                        //港股，美股，换千
                        if (security.Market == Markets.HongkongStock || security.Market == Markets.UsaNyse || security.Market == Markets.UsaAmes ||
                            security.Market == Markets.UsaNasdaqQ || security.Market == Markets.UsaNasdaqS || security.Market == Markets.HongkongStockG ||
                            security.Market == Markets.USKM || security.Market == Markets.USKG || security.Market == Markets.UZKM)
                        {
                            // Hong Kong and US markets show the raw count below 10000 and floor to
                            // thousands with "K" above it; for example, 25678 prints "25K".
                            text = dValue < 10000 ? dValue.ToString() : $"{System.Math.Floor(dValue / 1000)}K";
                        }
                        //期货or期权，原则上不转，fieldValue就是整型数据；现货的量也不转
                        else if (security.Market.IsFutureOrSpot())
                        {
                            text = dValue.ToString();
                        }
                        else
                        {
                            // Other markets are converted into trading units first, using the
                            // market's ShareCountPerUnit.
                            text = GetVolume(dValue, security.Market.Info.ShareCountPerUnit);
                        }
                    }
                }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #region 私有方法

        /// <summary>
        /// Divides shares into units, then prints two decimals in units of 1E8, two decimals in
        /// units of 1E4, or whole units. For example, 3456789000 shares at 100 per unit give
        /// 34567890 units, which prints "3456.79万". The comparisons are strict, so exactly 1E8
        /// units prints "10000.00万".
        /// </summary>
        private static string GetVolume(double value, uint unit)
        {
            // Values within ±1E-6 print "0" without dividing.
            if (value > -1E-6 && value < 1E-6)
            {
                return "0";
            }
            else
            {
                value = value / unit;

                double val = value / 1E8;
                if (val > 1)
                {
                    // Above 1E12 units, the count of 1E8 units is formatted again and "亿" is
                    // appended. For example, 2E12 units give 20000, which prints "2.00万亿".
                    if (val > 10000)
                        return GetVolume(val, 1) + "亿";
                    else
                        return $"{val:F2}亿";
                }
                else
                {
                    val = value / 10000;
                    if (val > 1)
                        return $"{val:F2}万";
                    else
                        return $"{value:F0}";
                }
            }
        }

        /// <summary>
        /// 是否需要数据补足
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        private static void IsNeedDataFormat(Field field, ref double value)
        {
            // GM is multiplied by 1E8, and SYGM and ZQYE by 10000, before the Number format builds
            // volume text. Other fields pass through unchanged.
            if (field.Equals(QuoteFields.GM))
            {
                value = value * 1E8;
            } else if (field.Equals(QuoteFields.SYGM) || (field.Equals(QuoteFields.ZQYE)))
            {
                value = value * 10000;
            }
        }


        private bool DirtyIsZero(double value, int digits)
        {
            // Returns true when the value lies strictly inside ±10^-digits; for example, with 3
            // digits, only values with an absolute value below 0.001 count as zero.
            double ruler = 1d / Math.Pow(10, digits);
            return value < ruler && value > -1 * ruler;
        }
        #endregion
    }


    /// <summary>
    /// 显示百分数
    /// </summary>
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = "--";

            double dValue = double.NaN;

            // The value must be a boxed double, or the unboxing throws. NaN keeps "--".
            dValue = (double) value;
            
            if (!double.IsNaN(dValue))
            {
                // P2 multiplies by 100 and uses the current culture's percent pattern, not the
                // binding's culture. Only positive values get "+", so 0.0123 shows as +1.23
                // percent and zero stays unsigned.
                text = dValue.ToString("P2");

                if (dValue > 0)
                {
                    text = "+" + text;
                }
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
