/*
 * Three strategies decide which quote fields a security's key-data panel requests and how rows are
 * rewritten before display. Each strategy is given the security first: through StartUpdate, and
 * for futures also through Initialize. Then GetQueryFields picks the field list, DecorateDatas
 * reshapes a whole collection, and DecorateData patches one row by matching its field. The fund
 * strategy only switches between two fixed lists. The futures strategy edits its own list for each
 * security and merges TAS buy and sell counts into one row. The Hong Kong strategy splits the
 * m_nflag row into CYSSJJJY and CYSCBDTJJZ yes/no rows.
 */
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;

namespace DrabeTia.Page.Strategy;

/// <summary>
/// Fund strategy: it has no per-row rewriting and only chooses between two fixed field lists,
/// exposing label, colour and format overrides alongside them.
/// </summary>
internal class ImportantDataStrategyFund : IImportantDataStrategy
{

    /// <summary>
    /// Default fund field list, including HQSYL, YJLX and the ETF fields; it is returned for any
    /// security that SecurityToBlock does not classify as REITs.
    /// </summary>
    private readonly List<QuoteField> _fields =
    [
        QuoteFields.high,
        QuoteFields.open,
        QuoteFields.low,
        QuoteFields.prev_close,
        QuoteFields.transaction_volume,
        QuoteFields.transaction_amount,
        QuoteFields.volume_ratio,
        QuoteFields.amplitude,
        QuoteFields.upperlim,
        QuoteFields.lowerlim,
        QuoteFields.out_volume,
        QuoteFields.in_volume,
        QuoteFields.HQSYL,
        QuoteFields.YJLX,
        QuoteFields.ETFJZZD,
        QuoteFields.ETFJZZDF,
        QuoteFields.ETFYJ,
        QuoteFields.ETFYJL
    ];

    /// <summary>
    /// REITs field list; compared with the default it adds turnover_rate and average_price and
    /// leaves out HQSYL, YJLX and the ETF fields.
    /// </summary>
    private readonly List<QuoteField> _fieldsREITs =
    [
        QuoteFields.high,
        QuoteFields.open,
        QuoteFields.low,
        QuoteFields.prev_close,
        QuoteFields.transaction_volume,
        QuoteFields.transaction_amount,
        QuoteFields.volume_ratio,
        QuoteFields.turnover_rate,
        QuoteFields.amplitude,
        QuoteFields.average_price,
        QuoteFields.upperlim,
        QuoteFields.lowerlim,
        QuoteFields.out_volume,
        QuoteFields.in_volume
    ];
    /// <summary>
    /// Label overrides keyed by field: transaction_volume, YJLX and HQSYL are shown with the labels
    /// given here.
    /// </summary>
    public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } = new()
    {
        { QuoteFields.transaction_volume, "成交量" },
        { QuoteFields.YJLX, "实时估值" },
        { QuoteFields.HQSYL, "昨收净值" }
    };
    /// <summary>
    /// YJLX is the only fund field with its own colour key.
    /// </summary>
    public Dictionary<QuoteField, FieldValueColor> SpecialForegroundQuoteField { get; } = new()
    {
        { QuoteFields.YJLX, FieldValueColor.FundCalculatePrice },
    };
    /// <summary>
    /// amplitude uses the ExtendUpDown format, the same as in the Hong Kong strategy.
    /// </summary>
    public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } = new()
    {
        { QuoteFields.amplitude, FieldValueFormat.ExtendUpDown },
    };

    /// <summary>
    /// Set only by StartUpdate and read by GetQueryFields; it stays null until StartUpdate runs.
    /// </summary>
    private Security _security;

    public void DecorateData(PrivotecObservableCollection<SecurityWatchData> displayDatas,
        SecurityWatchData updateData)
    {
        // A field that is not already on screen is ignored, so an update never adds a row.
        if (!displayDatas.Any(item => item.FieldInfo.Equals(updateData.FieldInfo)))
        {
            return;
        }

        // FirstOrDefault yields null when nothing matches, and IndexOf then gives -1, which the
        // guard below treats as no match.
        var actualData = displayDatas.FirstOrDefault(t => t.FieldInfo == updateData.FieldInfo);

        int index = displayDatas.IndexOf(actualData);
        if (index == -1)
        {
            return;
        }

        // The incoming row replaces the old one whole, with no relabelling or formatting.
        displayDatas[index] = updateData;
    }

    public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(
        PrivotecObservableCollection<SecurityWatchData> actualDatas)
    {
        // Fund rows need no reshaping, so the same collection instance is returned.
        return actualDatas;
    }

    public List<QuoteField> GetQueryFields()
    {
        // StartUpdate must run first, so that this check sees the current security rather than a
        // previous one.
        if (SecurityToBlock.Instance.IsREITs(_security))
        {
            return _fieldsREITs;
        }

        return _fields;
    }

    public void StartUpdate(Security security)
    {
        _security = security;
    }

    public void StopUpdate()
    {
    }
}

/// <summary>
/// 期货TAS显示值处理
/// </summary>
public class ImportantDataStrategyFuture : IImportantDataStrategy
{
    /// <summary>
    /// 特别定制TAS显示字段
    /// </summary>
    public class UserConfigField : QuoteField
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// Built as a Text field of TradeClass.Stock that keeps the original FieldID, so a TAS row
        /// shows a custom label but carries the id of the quote field it came from.
        /// </summary>
        public UserConfigField(uint id, string name) : base(id, name, FieldDataType.Text, TradeClass.Stock)
        {
            this.DisplayName = name;
        }
    }

    /// <summary>
    /// Futures field list, changed in place by GetQueryFields: QZXCCBHL, the TAS fields and the
    /// basis fields are added or removed for each security, and additions go to the end.
    /// </summary>
    private readonly List<QuoteField> _fields = new()
    {
        QuoteFields.open,
        QuoteFields.position_increase_daily,
        QuoteFields.upperlim,
        QuoteFields.pre_posistion,
        QuoteFields.lowerlim,
        QuoteFields.position,
        QuoteFields.high,
        QuoteFields.amplitude,
        QuoteFields.low,
        QuoteFields.latest_transaction_volume_shou,
        QuoteFields.index_futures_average,
        QuoteFields.transaction_volume_shou,
        QuoteFields.volume_ratio,
        QuoteFields.transaction_amount,
        QuoteFields.pre_settlement,
        QuoteFields.out_volume,
        QuoteFields.settlement_price,
        QuoteFields.in_volume,
        QuoteFields.futures_base_diff,
        QuoteFields.futures_spot_price
    };

    /// <summary>
    /// Starts as BadSecurity, so the first Initialize call with any other security always runs the
    /// TAS lookup.
    /// </summary>
    private Security _security = Security.BadSecurity;
    /// <summary>
    /// Cached result of IsTas for _security; GetQueryFields reads it to decide on the TAS fields.
    /// </summary>
    private bool _isTas = false;

    public async Task Initialize(Security security)
    {
        // Repeat calls for the same security skip the realtime request and keep the cached flag.
        if (_security == security)
        {
            return;
        }

        _security = security;
        // Must complete before GetQueryFields runs for the new security; otherwise the TAS fields
        // follow the previous security's flag.
        _isTas = await IsTas(_security);
    }

    public void DecorateData(PrivotecObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
    {
        // Only fields currently in _fields are handled, so TAS updates are dropped unless
        // GetQueryFields last ran with _isTas true.
        if (!_fields.Contains(data.FieldInfo)) return;

        var actualData = datas.FirstOrDefault(t => t.FieldInfo.Equals(data.FieldInfo));
        int index = datas.IndexOf(actualData);
        if (index == -1 && !data.FieldInfo.Equals(QuoteFields.TASBuyCount)
            && !data.FieldInfo.Equals(QuoteFields.TASSellCount))
        {
            return;
        }

        // TAS volume is re-wrapped rather than stored as is, so the row shows the TAS label
        // through a UserConfigField while value, colour key and tag come from the update.
        if (data.FieldInfo.Equals(QuoteFields.TASVolume))
        {
            datas[index] = new SecurityWatchData()
            {
                Security = data.Security,
                Code = data.Code,
                PrevClose = data.PrevClose,
                FieldInfo = new UserConfigField(data.FieldInfo.FieldID, "TAS成交"),
                DecimalDigit = 2,
                TextAlignment = data.TextAlignment,
                FieldValue = data.FieldValue,
                ForegroundKey = data.ForegroundKey,
                Tag = data.Tag
            };
        }
        else if (data.FieldInfo.Equals(QuoteFields.TASBuyCount) || data.FieldInfo.Equals(QuoteFields.TASSellCount))
        {
            // Buy and sell counts share one screen row: whichever of the two fields occupies it
            // now is found and overwritten, so the later of the two updates is what shows.
            var item1 = datas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.TASBuyCount)
                || item.FieldInfo.Equals(QuoteFields.TASSellCount));
            int index1 = datas.IndexOf(item1);
            if (index1 == -1)
            {
                return;
            }
            var obj = new SecurityWatchData()
            {
                Security = data.Security,
                Code = data.Code,
                PrevClose = data.PrevClose,
                FieldInfo = new UserConfigField(data.FieldInfo.FieldID, "TAS委托"),
                DecimalDigit = 2,
                TextAlignment = data.TextAlignment,
                ForegroundKey = data.ForegroundKey,
                Tag = data.Tag
            };
            // Value and colour come from the helpers; for example, a TASBuyCount of 12 becomes the
            // buy character followed by 12, with the DataRise brush.
            obj.FieldValue = GetBuySellFieldValue(data);
            obj.ForegroundKey = GetBuySellForegroundKey(data);
            datas[index1] = obj;
        }
        else
        {
            // Every other futures field is shown with two decimals; the incoming object itself is
            // changed and then stored.
            data.DecimalDigit = 2;
            datas[index] = data;
        }
    }

    public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
    {
        // Builds fresh rows rather than editing the input, copying only the shared properties and
        // forcing two decimals on every row.
        PrivotecObservableCollection<SecurityWatchData> displayDatas = new PrivotecObservableCollection<SecurityWatchData>();
        foreach (var item in datas)
        {
            SecurityWatchData obj = new SecurityWatchData()
            {
                Security = item.Security,
                Code = item.Code,
                PrevClose = item.PrevClose,
                DecimalDigit = 2,
                TextAlignment = item.TextAlignment,
                Tag = item.Tag,
            };

            if (item.FieldInfo.Equals(QuoteFields.TASVolume))
            {
                obj.FieldInfo = new UserConfigField(item.FieldInfo.FieldID, "TAS成交");
            }
            else if (item.FieldInfo.Equals(QuoteFields.TASBuyCount) || item.FieldInfo.Equals(QuoteFields.TASSellCount))
            {
                // Drops any buy or sell row already added, so at most one TAS order row survives.
                // With [open, TASBuyCount=3, TASSellCount=0], the row with the buy character and 3
                // is added, then removed, and a plain 0 row with DataUnchanged ends the list.
                var data = displayDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.TASBuyCount)
                || item.FieldInfo.Equals(QuoteFields.TASSellCount));
                if (data != null)
                {
                    displayDatas.Remove(data);
                }

                obj.FieldInfo = new UserConfigField(item.FieldInfo.FieldID, "TAS委托");
            }
            else
            {
                obj.FieldInfo = item.FieldInfo;
            }

            if (item.FieldInfo.Equals(QuoteFields.TASBuyCount) || item.FieldInfo.Equals(QuoteFields.TASSellCount))
            {
                obj.FieldValue = GetBuySellFieldValue(item);
            }
            else
            {
                obj.FieldValue = item.FieldValue;
            }

            if (item.FieldInfo.Equals(QuoteFields.TASBuyCount) || item.FieldInfo.Equals(QuoteFields.TASSellCount))
            {
                obj.ForegroundKey = GetBuySellForegroundKey(item);
            }
            else
            {
                // Rows other than the TAS order row get no colour key here, unlike DecorateData,
                // which keeps the update's key.
                obj.ForegroundKey = null;
            }

            displayDatas.Add(obj);
        }

        return displayDatas;
    }

    public List<QuoteField> GetQueryFields()
    {
        // QZXCCBHL is wanted for IsQzxFuture securities except codes containing 8888; the Contains
        // guards keep repeated calls from adding duplicates.
        if (_security.IsQzxFuture() && !Is8888Future(_security))
        {
            if (!_fields.Contains(QuoteFields.QZXCCBHL))
            {
                _fields.Add(QuoteFields.QZXCCBHL);
            }
        }
        else
        {
            _fields.Remove(QuoteFields.QZXCCBHL);
        }

        // TAS buy count, sell count and volume are appended together when the last Initialize
        // found a TAS code, and all three are removed otherwise.
        if (_isTas)
        {
            if (!_fields.Contains(QuoteFields.TASBuyCount))
            {
                _fields.Add(QuoteFields.TASBuyCount);
            }

            if (!_fields.Contains(QuoteFields.TASSellCount))
            {
                _fields.Add(QuoteFields.TASSellCount);
            }

            if (!_fields.Contains(QuoteFields.TASVolume))
            {
                _fields.Add(QuoteFields.TASVolume);
            }
        }
        else
        {
            _fields.Remove(QuoteFields.TASBuyCount);
            _fields.Remove(QuoteFields.TASSellCount);
            _fields.Remove(QuoteFields.TASVolume);
        }

        //基差
        if ((_security.Market.IsOption() || Is8888Future(_security))
            || (_security.Market == Markets.IndexFuture
                && collection_profile.is_security_belong_future(_security, Blocks.country_futures)))
        {
            // Options, 8888 codes and index futures in the country_futures block show no basis
            // fields, so all four are taken out.
            _fields.Remove(QuoteFields.futures_price_diff);
            _fields.Remove(QuoteFields.futures_base_diff);
            _fields.Remove(QuoteFields.futures_spot_price);
            _fields.Remove(QuoteFields.spot_price);
        }
        else
        {
            // Other index futures use futures_price_diff with futures_spot_price, while the
            // remaining futures use futures_base_diff with spot_price; each branch first removes
            // the other pair. For a non-index future, the initial futures_spot_price is thus
            // swapped for spot_price at the end of the list.
            if (_security.Market == Markets.IndexFuture)
            {
                _fields.Remove(QuoteFields.futures_base_diff);
                if (!_fields.Contains(QuoteFields.futures_price_diff))
                {
                    _fields.Add(QuoteFields.futures_price_diff);
                }


                _fields.Remove(QuoteFields.spot_price);
                if (!_fields.Contains(QuoteFields.futures_spot_price))
                {
                    _fields.Add(QuoteFields.futures_spot_price);
                }
            }
            else
            {
                _fields.Remove(QuoteFields.futures_price_diff);
                if (!_fields.Contains(QuoteFields.futures_base_diff))
                {
                    _fields.Add(QuoteFields.futures_base_diff);
                }

                _fields.Remove(QuoteFields.futures_spot_price);
                if (!_fields.Contains(QuoteFields.spot_price))
                {
                    _fields.Add(QuoteFields.spot_price);
                }
            }
        }

        // The same list instance is returned every time, so a caller holding it sees later edits.
        return _fields;
    }

    public void StartUpdate(Security security)
    {
        _security = security;
    }

    public void StopUpdate()
    {
    }

    /// <summary>
    /// Only the exact text "0" counts as zero. A nonzero buy count gets the buy character prefixed
    /// and a nonzero sell count the sell character; anything else, such as 0, is passed through as
    /// text.
    /// </summary>
    private string GetBuySellFieldValue(SecurityWatchData data)
    {
        if (data.FieldInfo.Equals(QuoteFields.TASBuyCount) && data.FieldValue != null
            && data.FieldValue.ToString() != "0")
        {
            return "买" + data.FieldValue.ToString();
        }
        else if (data.FieldInfo.Equals(QuoteFields.TASSellCount) && data.FieldValue != null
          && data.FieldValue.ToString() != "0")
        {
            return "卖" + data.FieldValue.ToString();
        }
        else
        {
            return data.FieldValue?.ToString()!;
        }
    }

    /// <summary>
    /// Uses the same tests as GetBuySellFieldValue: a nonzero buy maps to DataRise, a nonzero sell
    /// to DataFall, and zero or any other field to DataUnchanged.
    /// </summary>
    private string GetBuySellForegroundKey(SecurityWatchData data)
    {
        if (data.FieldInfo.Equals(QuoteFields.TASBuyCount) && data.FieldValue != null
           && data.FieldValue.ToString() != "0")
        {
            return BrushKeys.DataRise;
        }
        else if (data.FieldInfo.Equals(QuoteFields.TASSellCount) && data.FieldValue != null
          && data.FieldValue.ToString() != "0")
        {
            return BrushKeys.DataFall;
        }
        else
        {
            return BrushKeys.DataUnchanged;
        }
    }

    private bool Is8888Future(Security security)
    {
        // A plain substring test on the code text, so a code such as AB8888 matches, as does any
        // code with those four digits anywhere in it.
        return security.Code.ToString()!.Contains("8888");
    }

    private async Task<bool> IsTas(Security security)
    {
        // A one-off realtime request for TASCode alone decides whether the security counts as TAS.
        List<QuoteField> tasListFields = new() { QuoteFields.TASCode };

        var rspV2 = await DataCenter.Current.RequestRealtimeV2(security, tasListFields);
        var reply = new RealtimeReplyData(rspV2, tasListFields);
        // Reset is called only after RealtimeReplyData has been built from the response.
        rspV2.Reset();

        if (reply.data.ContainsKey(security))
        {
            var fieldData = reply.data[security];
            // The match ignores case through ToUpper; a missing security or a null TASCode gives
            // false.
            if ((fieldData[QuoteFields.TASCode] != null)
                && fieldData[QuoteFields.TASCode].ToString()!.ToUpper().Contains("TAS"))
            {
                return true;
            }
        }

        return false;
    }
}

/// <summary>
/// Hong Kong strategy: a fixed field list whose last field, m_nflag, is shown as two yes/no rows
/// instead of its raw value.
/// </summary>
internal class ImportantDataStrategyHK : IImportantDataStrategy
{
    public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } = new()
    {
        { QuoteFields.amplitude, FieldValueFormat.ExtendUpDown },
    };

    public void DecorateData(PrivotecObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
    {
        // Updates for fields outside _fields are ignored.
        if (!_fields.Contains(data.FieldInfo)) return;

        // m_nflag never keeps its own row: its value is split, and each half replaces the CYSSJJJY
        // or CYSCBDTJJZ row.
        if (data.FieldInfo == QuoteFields.m_nflag)
        {
            (SecurityWatchData cysssjjjyData, SecurityWatchData cyscbdtjjzData) = ConvertToMarketInfo(data);

            SetSecurityWatchData(cysssjjjyData);
            SetSecurityWatchData(cyscbdtjjzData);
        }
        else
        {
            SetSecurityWatchData(data);
        }

        // Replaces the row with the same field, or does nothing when there is no such row.
        void SetSecurityWatchData(SecurityWatchData d)
        {
            var actualData = datas.FirstOrDefault(t => t.FieldInfo == d.FieldInfo);
            int index = datas.IndexOf(actualData);
            if (index == -1)
            {
                return;
            }

            datas[index] = d;
        }
    }

    /// <summary>
    /// Edits and returns the same collection, treating the final row as the m_nflag row, which
    /// matches m_nflag being last in _fields; Last throws on an empty collection.
    /// </summary>
    public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
    {
        (SecurityWatchData cysssjjjyData, SecurityWatchData cyscbdtjjzData) =
            ConvertToMarketInfo(datas.Last());
        datas.RemoveAt(datas.Count - 1);
        datas.Add(cysssjjjyData);
        datas.Add(cyscbdtjjzData);
        return datas;
    }

    public List<QuoteField> GetQueryFields()
    {
        return _fields;
    }

    public void StartUpdate(Security security)
    {
    }

    public void StopUpdate()
    {
    }

    /// <summary>
    /// The new rows copy only code, previous close and security, so their other display properties
    /// keep their defaults.
    /// </summary>
    private Tuple<SecurityWatchData, SecurityWatchData> ConvertToMarketInfo(SecurityWatchData data)
    {
        var cysssjjjyData = new SecurityWatchData
        {
            Code = data.Code,
            PrevClose = data.PrevClose,
            Security = data.Security,
            FieldInfo = QuoteFields.CYSSJJJY
        };

        var cyscbdtjjzData = new SecurityWatchData
        {
            Code = data.Code,
            PrevClose = data.PrevClose,
            Security = data.Security,
            FieldInfo = QuoteFields.CYSCBDTJJZ
        };

        try
        {
            string mFlag = data.FieldValue!.ToString()!;
            // 0 and 1 are handled directly because their binary form has one digit, which would
            // leave nothing to read after a digit is removed: 0 gives no/no and 1 gives yes/no.
            if (mFlag.Equals("0") || mFlag.Equals("1"))
            {
                cysssjjjyData.FieldValue = mFlag.Equals("0") ? "否" : "是";
                cyscbdtjjzData.FieldValue = "否";
            }
            else
            {
                if (int.TryParse(mFlag, out var counter))
                {
                    // Otherwise the last binary digit sets CYSSJJJY, the last digit is removed
                    // from the list, and the new last digit sets CYSCBDTJJZ. For example, 2 is 10,
                    // giving no then yes, and 3 is 11, giving yes and yes. Text that does not
                    // parse as an int leaves both values unset.
                    var d = Convert.ToString(counter, 2).ToList();
                    cysssjjjyData.FieldValue = d.Last().Equals('0') ? "否" : "是";
                    d.RemoveAt(d.Count - 1);
                    cyscbdtjjzData.FieldValue = d.Last().Equals('0') ? "否" : "是";
                }
            }
        }
        catch (Exception)
        {
            // A null FieldValue, or any other exception while converting, shows -- in both rows.
            cysssjjjyData.FieldValue = "--";
            cyscbdtjjzData.FieldValue = "--";
        }

        return new Tuple<SecurityWatchData, SecurityWatchData>(cysssjjjyData, cyscbdtjjzData);
    }

    /// <summary>
    /// m_nflag must stay last, because DecorateDatas converts whatever row is last.
    /// </summary>
    private readonly List<QuoteField> _fields = new List<QuoteField>()
    {
        QuoteFields.latest,
        QuoteFields.average_price,
        QuoteFields.rise_amount,
        QuoteFields.open,
        QuoteFields.rise_percentage,
        QuoteFields.high,
        QuoteFields.amplitude,
        QuoteFields.low,
        QuoteFields.transaction_volume,
        QuoteFields.volume_ratio,
        QuoteFields.transaction_amount,
        QuoteFields.turnover_rate,
        QuoteFields.static_price_earnings,
        QuoteFields.price_earnings_ttm,
        QuoteFields.out_volume,
        QuoteFields.in_volume,
        QuoteFields.trading_unit,
        QuoteFields.lower_spread,
        QuoteFields.trading_count,
        QuoteFields.ZGJ52Z,
        QuoteFields.ZDJ52Z,
        QuoteFields.m_nflag
    };

}
