/*
 * Supplies the query fields and display overrides for a fund information panel, with a separate
 * field list for securities that SecurityToBlock reports as REITs. StartUpdate stores the security
 * that GetQueryFields tests, so it must be called first. The initial set is passed through
 * unchanged, and each later update replaces the displayed entry that has the same field.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using SdkUnit = Privotec.Sdk.Unit;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 基金个股信息栏，静态数据策略
    /// </summary>
    class ImportantDataStrategyFund: IImportantDataStrategy
    {
        /// <summary>
        /// Set by StartUpdate and read by GetQueryFields.
        /// </summary>
        private Security _security;
        /// <summary>
        /// Per-field label overrides returned through the strategy interface; only these three
        /// fields get one.
        /// </summary>
        public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } =
            new Dictionary<QuoteField, string>
            {
                {QuoteFields.transaction_volume, "成交量"},
                {QuoteFields.YJLX, "实时估值"},
                {QuoteFields.HQSYL, "昨收净值"}
            };

        /// <summary>
        /// YJLX is the only field given a colour mode here, FieldValueColor.Chg.
        /// </summary>
        public Dictionary<QuoteField, PrivotecConvers.FieldValueColor> SpecialForegroundQuoteField { get; } =
            new Dictionary<QuoteField, PrivotecConvers.FieldValueColor>
            {
                {QuoteFields.YJLX, PrivotecConvers.FieldValueColor.Chg}
            };

        public Dictionary<QuoteField, PrivotecConvers.FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, PrivotecConvers.FieldValueFormat>
            {
                {QuoteFields.amplitude, PrivotecConvers.FieldValueFormat.ToPercent}
            };

        /// <summary>
        /// List for non-REITs securities; it holds YJLX and HQSYL, which the overrides above refer
        /// to, plus the ETF fields.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>
        {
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
        };

        /// <summary>
        /// The REITs list adds turnover_rate and average_price and requests none of YJLX, HQSYL or
        /// the ETF fields.
        /// </summary>
        private readonly List<QuoteField> _fieldsREITs = new List<QuoteField>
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
            QuoteFields.average_price,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
        };

        public void DecorateData(ObservableCollection<SecurityWatchData> displayDatas, SecurityWatchData updateData)
        {
            // Updates for fields that are not on display are ignored.
            var first = displayDatas.Any(item => item.FieldInfo.Equals(updateData.FieldInfo));
            if (!first) return;
            var fd = displayDatas.FirstOrDefault(t => t.FieldInfo == updateData.FieldInfo);
            var index = displayDatas.IndexOf(fd);
            // The Any above compares with Equals and this lookup with ==, so this guard covers the
            // case where the two disagree.
            if (index == -1) return;
            displayDatas[index] = updateData;
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> actualDatas)
        {
            // Nothing is added, removed or coloured; the caller gets back the same collection
            // instance.
            return actualDatas;
        }

        public List<QuoteField> GetQueryFields()
        {
            if (SecurityToBlock.Instance.IsREITs(_security))
            {
                return _fieldsREITs;
            }

            return _fields;
        }

        public void StartUpdate(Security security)
        {
            // Only stored; no subscription starts here, and StopUpdate has nothing to undo.
            _security = security;
        }

        public void StopUpdate()
        {
        }
    }
}
