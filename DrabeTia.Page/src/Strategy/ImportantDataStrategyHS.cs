/*
 * Chooses the quote fields for the key-data panel of Shanghai and Shenzhen stocks and turns the
 * listing-rule flags into Chinese yes/no text. StartUpdate stores the security, and GetQueryFields
 * reads it to decide which listing-rule fields to request, so StartUpdate must come first unless
 * IsTrendPlayback is set. DecorateDatas runs once on the full result, converting the registration
 * flag and removing rows that do not apply. DecorateData then replaces single rows as updates
 * arrive and converts the same flags. Trend playback uses a shorter fixed list without any
 * listing-rule fields.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
    internal class ImportantDataStrategyHS : IImportantDataStrategy
    {
        /// <summary>
        /// Compared without regard to case, so "no", "No" and "NO" all count as a negative flag.
        /// </summary>
        private const string noEn = "NO";
        private const string noZh = "否";
        private const string yesZh = "是";

        /// <summary>
        /// Base field list for live quotes. GetQueryFields copies it before appending
        /// market-specific fields, so this list itself never grows.
        /// </summary>
        private readonly List<QuoteField> _fields = new()
        {
            QuoteFields.high,
            QuoteFields.open,
            QuoteFields.low,
            QuoteFields.prev_close,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.volume_ratio,
            QuoteFields.turnover_rate,
            QuoteFields.amplitude,
            QuoteFields.real_turnover_rate,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
            QuoteFields.static_price_earnings,
            QuoteFields.price_earnings_ttm,
            QuoteFields.market_capitalization,
            QuoteFields.LTSZ,
            QuoteFields.ZGB,
            QuoteFields.outstanding_shares,
        };

        /// <summary>
        /// Field list for trend playback, returned as is. It has no listing-rule fields, so
        /// DecorateDatas finds no registration row in this mode and removes nothing but those rows.
        /// </summary>
        private readonly List<QuoteField> _fieldsTrendPlayback = new()
        {
            QuoteFields.high,
            QuoteFields.open,
            QuoteFields.low,
            QuoteFields.prev_close,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.turnover_rate,
            QuoteFields.amplitude,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
        };

        /// <summary>
        /// 需要自定义名称的特殊指标
        /// </summary>
        public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } = new Dictionary<QuoteField, string>
        {
            {QuoteFields.transaction_volume, "成交量"},
            {QuoteFields.DefineIsReg, "注册制"},
            {QuoteFields.NotYepEarning, "尚未盈利"},
            {QuoteFields.IsXieYi, "协议控制"},
            {QuoteFields.DefineVoteRightDiff, "表决权差异"},
        };

        /// <summary>
        /// 需要单独设置按格式输出的指标
        /// </summary>
        public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, FieldValueFormat>
            {
                {QuoteFields.turnover_rate, FieldValueFormat.FormatWithPercent},
                {QuoteFields.amplitude, FieldValueFormat.FormatWithPercent},
                {QuoteFields.real_turnover_rate, FieldValueFormat.FormatWithPercent},
            };

        private Security _security;

        /// <summary>
        /// Public field read only by GetQueryFields, so it must be set before the fields are
        /// queried to have any effect.
        /// </summary>
        public bool IsTrendPlayback = false;

        public void DecorateData(PrivotecObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
        {
            // Updates for fields that are not already rows in the panel are dropped, so an update
            // never adds a row.
            if (!datas.Any(item => item.FieldInfo == data.FieldInfo)) return;

            //注册制
            if (QuoteFields.DefineIsReg.Equals(data.FieldInfo))
            {
                // "--" (no value) and "no" in any case both show as 否; every other value shows as
                // 是.
                if (data.FieldValue.ToString() == "--" ||
                    data.FieldValue.ToString().Equals(noEn, System.StringComparison.OrdinalIgnoreCase))
                {
                    data.FieldValue = noZh;
                }
                else
                {
                    data.FieldValue = yesZh;
                }
            }

            //表决权差异
            if (QuoteFields.DefineVoteRightDiff.Equals(data.FieldInfo))
            {
                // Here only "no" in any case gives 否, so any other value, including "--", becomes
                // 是.
                if (data.FieldValue.ToString().ToUpper() == noEn)
                {
                    data.FieldValue = noZh;
                }
                else
                {
                    data.FieldValue = yesZh;
                }
            }

            // Swapping the whole element rather than changing its value replaces the row in the
            // observable collection.
            var item = datas.FirstOrDefault(t => t.FieldInfo == data.FieldInfo);
            var index = datas.IndexOf(item);
            if (index == -1) return;
            datas[index] = data;
        }

        /// <summary>
        /// Handles the first full result. If there is no registration row, all four listing-rule
        /// rows are removed. If registration is "no" or "--", it shows 否 and only that row is kept.
        /// Otherwise it shows 是 and the vote-right row is converted too.
        /// </summary>
        public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
        {
            var isReg = datas.FirstOrDefault(item => QuoteFields.DefineIsReg.Equals(item.FieldInfo));
            if (isReg == null)
            {
                //如果注册制无法获得,就去掉注册制
                var removes = datas.Where(item =>
                    !(!QuoteFields.DefineIsReg.Equals(item.FieldInfo) &&
                    !QuoteFields.NotYepEarning.Equals(item.FieldInfo) &&
                    !QuoteFields.DefineVoteRightDiff.Equals(item.FieldInfo)) ||
                    (QuoteFields.IsXieYi.Equals(item.FieldInfo))).ToList();
                foreach (var res in removes)
                {
                    datas.Remove(res);
                }
            }
            else
            {
                //只显示是与否
                if (isReg.FieldValue.ToString() == "--" ||
                    isReg.FieldValue.ToString().Equals(noEn, System.StringComparison.OrdinalIgnoreCase))
                {
                    // The field is rewritten in place on the existing row, so the panel keeps its
                    // position.
                    isReg.FieldValue = noZh;
                    // With registration "no", the not-yet-profitable, vote-right and
                    // protocol-control rows are removed, and the registration row stays showing 否.
                    var removes = datas.Where(item =>
                                               !(!QuoteFields.NotYepEarning.Equals(item.FieldInfo) &&
                                               !QuoteFields.DefineVoteRightDiff.Equals(item.FieldInfo)) ||
                        (QuoteFields.IsXieYi.Equals(item.FieldInfo)))
                        .ToList();
                    foreach (var res in removes)
                    {
                        datas.Remove(res);
                    }
                }
                else
                {
                    // With registration "yes", every listing-rule row stays. Only the vote-right
                    // row is converted, and the not-yet-profitable and protocol-control rows keep
                    // their raw values.
                    isReg.FieldValue = yesZh;

                    var voteRightDiff = datas.FirstOrDefault((item) => QuoteFields.DefineVoteRightDiff.Equals(item.FieldInfo));
                    if(voteRightDiff != null)
                    {
                        if (voteRightDiff.FieldValue.ToString().Equals(noEn, System.StringComparison.OrdinalIgnoreCase))
                        {
                            voteRightDiff.FieldValue = "否";
                        }
                        else
                        {
                            voteRightDiff.FieldValue = yesZh;
                        }
                    }
                }
            }
            
            return datas;
        }

        /// <summary>
        /// In playback mode it returns the shared list itself rather than a copy. Otherwise it
        /// reads _security.Market, which StartUpdate must have set.
        /// </summary>
        public List<QuoteField> GetQueryFields()
        {
            if (IsTrendPlayback)
            {
                return _fieldsTrendPlayback;
            }

            // Copies the base list so the fields added below do not pile up in _fields over
            // repeated calls.
            var tmpFields = _fields.ToList();
            // Shenzhen A shares get all four listing-rule fields. The Shanghai group below gets
            // three and leaves out protocol control, and any other market gets none.
            if (_security.Market.IsOneOf(Markets.ShenzhenStockA))
            {
                tmpFields.Add(QuoteFields.DefineIsReg);
                tmpFields.Add(QuoteFields.NotYepEarning);
                tmpFields.Add(QuoteFields.IsXieYi);
                tmpFields.Add(QuoteFields.DefineVoteRightDiff);
            }
            else if (_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
            {
                tmpFields.Add(QuoteFields.DefineIsReg);
                tmpFields.Add(QuoteFields.NotYepEarning);
                tmpFields.Add(QuoteFields.DefineVoteRightDiff);
            }
            return tmpFields;
        }

        /// <summary>
        /// Only stores the security. This strategy has no timer or other work to stop, so
        /// StopUpdate does nothing.
        /// </summary>
        public void StartUpdate(Security security) => _security = security;
        public void StopUpdate() { }
    }
}
