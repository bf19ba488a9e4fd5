/*
 * Serves a fixed list of 22 index quote fields and passes batches through unchanged; single
 * updates only replace the row for their field. No per-security state is kept, so StartUpdate and
 * StopUpdate do nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.PrivotecConvers;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 恒生指数重要数据
    /// </summary>
    internal class ImportantDataStrategyHSI : IImportantDataStrategy
    {
        #region Public Properties

        /// <summary>
        /// Only amplitude is given decimal formatting.
        /// </summary>
        public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, FieldValueFormat>
            {
                {
                    QuoteFields.amplitude, FieldValueFormat.Decimal
                }
            };

        #endregion

        #region Public methods

        public void DecorateData(ObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
        {
            // Contains<Field> uses the default equality for Field, while the lookup below matches
            // by reference. Updates for fields outside the list are dropped.
            if (!_fields.Contains<Field>(data.FieldInfo))
                return;

            // The row holding the same field instance is replaced; when none exists, the update is
            // discarded rather than appended.
            var item1 = datas.FirstOrDefault(t => ReferenceEquals(t.FieldInfo, data.FieldInfo));
            var index = datas.IndexOf(item1);
            if (index == -1)
                return;
            datas[index] = data;
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> datas)
        {
            return datas;
        }

        public List<QuoteField> GetQueryFields()
        {
            // This returns the internal list itself, so a caller that adds to it changes every
            // later result.
            return _fields;
        }

        public void StartUpdate(Security security)
        {
        }


        public void StopUpdate()
        {
        }

        #endregion

        #region Private Fields

        private readonly List<QuoteField> _fields = new()
        {
            QuoteFields.latest,
            QuoteFields.open,
            QuoteFields.rise_amount,
            QuoteFields.high,
            QuoteFields.rise_percentage,
            QuoteFields.low,
            QuoteFields.transaction_volume,
            QuoteFields.volume_ratio,
            QuoteFields.transaction_amount,
            QuoteFields.latest_transaction_volume,
            QuoteFields.amplitude,
            QuoteFields.prev_close,
            QuoteFields.bid_count,
            QuoteFields.rise_count,
            QuoteFields.ask_count,
            QuoteFields.PPJS,
            QuoteFields.price_to_earning_ratio_new,
            QuoteFields.fall_count,
            QuoteFields.BUYMONEY5,
            QuoteFields.SELLMONEY5,
            QuoteFields.total_capitalization,
            QuoteFields.shared_capitalization
        };

        #endregion
    }
}
