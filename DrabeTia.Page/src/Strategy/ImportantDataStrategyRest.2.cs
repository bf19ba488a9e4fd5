/*
 * Serves six price fields and sets the number of decimal places on each value: buy_in and buy_out
 * get 5, and any other field gets 4. DecorateDatas applies this to a batch, and DecorateData to
 * one value before swapping it into the row with the same field instance. No state is kept, so
 * StartUpdate and StopUpdate do nothing.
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
    /// 恒生指数 （期权 来自广州 重用界面  数据源）
    /// </summary>
    internal class ImportantDataStrategyRest : IImportantDataStrategy
    {
        #region Public Properties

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
            if (!_fields.Contains<Field>(data.FieldInfo))
                return;

            var item1 = datas.FirstOrDefault(t => ReferenceEquals(t.FieldInfo,
                                                                  data.FieldInfo));
            var index = datas.IndexOf(item1);
            // The digit count is set on the incoming object even when no matching row is found and
            // the object is then discarded.
            data.DecimalDigit = GetDecimalDigit(data.FieldInfo);
            if (index == -1)
                return;
            datas[index] = data;
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> datas)
        {
            foreach (var data in datas)
            {
                // This is applied to every row, including fields outside _fields, which get 4.
                data.DecimalDigit = GetDecimalDigit(data.FieldInfo);
            }

            return datas;
        }

        public List<QuoteField> GetQueryFields()
        {
            // This returns the internal list instance, not a copy.
            return _fields;
        }

        public void StartUpdate(Security security)
        {
        }


        public void StopUpdate()
        {
        }

        #endregion

        #region Private methods

        private int GetDecimalDigit(Field field)
        {
            // The comparison is by reference, so a distinct but equal instance of buy_in would get
            // 4 digits.
            if (ReferenceEquals(field, QuoteFields.buy_in)
                || ReferenceEquals(field, QuoteFields.buy_out))
                return 5;
            return 4;
        }
        #endregion

        #region Private Fields

        private readonly List<QuoteField> _fields = new()
        {
            QuoteFields.buy_in,
            QuoteFields.buy_out,
            QuoteFields.open,
            QuoteFields.prev_close,
            QuoteFields.high,
            QuoteFields.low
        };

        #endregion
    }
}
