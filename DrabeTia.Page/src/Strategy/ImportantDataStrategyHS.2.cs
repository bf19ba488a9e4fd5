/*
 * Chooses which quote fields a stock watch panel requests, and rewrites the registration-related
 * flag values into 是/否 display text. StartUpdate must run before GetQueryFields, because the
 * market check there reads the stored security. DecorateDatas handles a whole batch: it decides
 * from the DefineIsReg row whether the registration-related rows stay. DecorateData applies the
 * same yes/no mapping to one incoming value and swaps it into the slot holding the same field
 * instance. The two dictionaries tell consumers which fields get decimal formatting and which get
 * custom labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.PrivotecConvers;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    ///     <b>沪深一般走势数据 </b>
    /// </summary>
    internal class ImportantDataStrategyHS : IImportantDataStrategy
    {
        #region Public Properties

        /// <summary>
        /// Rate-style fields that are formatted as decimals; fields not listed get no special
        /// format from this class.
        /// </summary>
        public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, FieldValueFormat>
            {
                {
                    QuoteFields.turnover_rate, FieldValueFormat.Decimal
                },
                {
                    QuoteFields.amplitude, FieldValueFormat.Decimal
                },
                {
                    QuoteFields.real_turnover_rate, FieldValueFormat.Decimal
                }
            };

        /// <summary>
        /// Label overrides keyed by field; four of these entries are the registration-related
        /// fields that GetQueryFields adds for some markets.
        /// </summary>
        public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } = new()
        {
            {
                QuoteFields.transaction_volume, "成交量"
            },
            {
                QuoteFields.DefineIsReg, "注册制"
            },
            {
                QuoteFields.NotYepEarning, "尚未盈利"
            },
            {
                QuoteFields.IsXieYi, "协议控制"
            },
            {
                QuoteFields.DefineVoteRightDiff, "表决权差异"
            }
        };

        #endregion

        #region Public methods

        public void DecorateData(ObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
        {
            // An update is ignored unless the collection already holds a row whose FieldInfo is
            // the very same object; an equal but distinct field instance does not count.
            if (!datas.Any(item => ReferenceEquals(item.FieldInfo,data.FieldInfo)))
                return;

            if (Equals(QuoteFields.DefineVoteRightDiff,data.FieldInfo))
            {
                // Every value other than "NO", in any case, becomes 是, including "--". For example
                // "no" upper-cases to "NO" and gives 否, while "--" gives 是.
                if (data.FieldValue.ToString().ToUpper() == NO_En)
                    data.FieldValue = No_Zh;
                else
                {
                    data.FieldValue = YES_Zh;
                }
            }

            if (Equals(QuoteFields.DefineIsReg, data.FieldInfo))
            {
                var val = data.FieldValue.ToString();
                // For the registration flag, "--" also counts as not registered and maps to 否,
                // unlike the vote-right check above.
                if (val == "--" || string.Equals(val, NO_En, StringComparison.OrdinalIgnoreCase))
                    data.FieldValue = No_Zh;
                else
                    data.FieldValue = YES_Zh;
            }

            // The incoming object replaces the existing row rather than having its value copied
            // in, so the ObservableCollection reports a replace.
            var item1 = datas.FirstOrDefault(t => ReferenceEquals(t.FieldInfo,data.FieldInfo));
            var index = datas.IndexOf(item1);
            if (index == -1)
                return;
            datas[index] = data;
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> datas)
        {
            // Whether this row is present decides which of the four registration-related rows
            // survive.
            var defineIsReg = datas.FirstOrDefault(item => Equals(item.FieldInfo,QuoteFields.DefineIsReg));
            if (defineIsReg == null)
            {
                // 用户无权查看，则去除这四个字段
                foreach (var item in datas.Where(item => Equals(item.FieldInfo,QuoteFields.DefineIsReg)
                                                         || Equals(item.FieldInfo,QuoteFields.NotYepEarning)
                                                         || Equals(item.FieldInfo,QuoteFields.DefineVoteRightDiff)
                                                         || Equals(item.FieldInfo,QuoteFields.IsXieYi)).ToList())
                {
                    // The Where query is materialised with ToList before this loop, so removals
                    // never modify the collection while it is being enumerated.
                    datas.Remove(item);
                }

                // No DefineIsReg row exists in this branch, so only the other three fields can
                // actually be removed.
                return datas;
            }

            // A value of "--" or any-case "NO" means not registered: the DefineIsReg row stays and
            // shows 否, and its three dependent rows are removed.
            if (defineIsReg.FieldValue.ToString() == "--"
                || defineIsReg.FieldValue.ToString().Equals(NO_En, StringComparison.OrdinalIgnoreCase))
            {
                defineIsReg.FieldValue = No_Zh;
                // 如果没开通注册制，则去除如下字段
                foreach (var item in datas.Where(item => Equals(item.FieldInfo,QuoteFields.NotYepEarning)
                                                         || Equals(item.FieldInfo,QuoteFields.DefineVoteRightDiff)
                                                         || Equals(item.FieldInfo,QuoteFields.IsXieYi)).ToList())
                {
                    datas.Remove(item);
                }
            }
            else
            {
                // Any other value, such as "YES", shows 是 and keeps the dependent rows. Only the
                // vote-right difference is converted; NotYepEarning and IsXieYi pass through
                // unchanged.
                defineIsReg.FieldValue = YES_Zh;
                // 如果开通注册制，则对表决权差异进行特殊处理：如果表决权差异值为：NO，则显示否；否则显示是
                var defineVoteRights = datas.FirstOrDefault(item => Equals(item.FieldInfo, QuoteFields.DefineVoteRightDiff));
                if (defineVoteRights != null)
                {
                    // Here "--" does not count as NO, so it is shown as 是.
                    if (defineVoteRights.FieldValue.ToString().Equals(NO_En, StringComparison.OrdinalIgnoreCase))
                        defineVoteRights.FieldValue = No_Zh;
                    else
                        defineVoteRights.FieldValue = YES_Zh;
                }
            }

            return datas;
        }

        public List<QuoteField> GetQueryFields()
        {
            // This copies the base list so that adding market-specific fields does not grow
            // _fields across calls.
            var result = _fields.ToList();
            // ShenzhenStockA gets four extra fields (24 in total), and the Shanghai group gets
            // three, without IsXieYi (23 in total). Other markets get only the 20 base fields.
            if (_security.Market.IsOneOf(Markets.ShenzhenStockA))
            {
                result.Add(QuoteFields.DefineIsReg);
                result.Add(QuoteFields.NotYepEarning);
                result.Add(QuoteFields.IsXieYi);
                result.Add(QuoteFields.DefineVoteRightDiff);
            }
            else if (_security.Market.IsOneOf(
                         Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.StockOff, Markets.QuitArrange))
            {
                result.Add(QuoteFields.DefineIsReg);
                result.Add(QuoteFields.NotYepEarning);
                result.Add(QuoteFields.DefineVoteRightDiff);
            }

            return result;
        }

        public void StartUpdate(Security security)
        {
            // The security is only read by GetQueryFields, to pick the market-specific fields.
            _security = security;
        }

        public void StopUpdate()
        {
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// These base fields are requested for every market.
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
            QuoteFields.outstanding_shares
        };

        #endregion

        #region Private Constants

        /// <summary>
        /// Compared either after ToUpper or with OrdinalIgnoreCase, so "no" and "No" also match.
        /// </summary>
        private const string NO_En = "NO";

        private const string No_Zh = "否";

        private const string YES_Zh = "是";

        #endregion

        /// <summary>
        /// Null until StartUpdate is called.
        /// </summary>
        private Security _security;
    }
}
