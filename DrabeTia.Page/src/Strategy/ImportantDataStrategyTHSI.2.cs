/*
 * Supplies the query fields and display rows for an index's important-data panel, replacing eight
 * raw big-order buy and sell amounts with three derived rows. DecorateDatas splits fetched rows
 * into displayed rows and those eight amounts, appends the derived rows and keeps the resulting
 * collection. StartUpdate registers a global timer whose callback refetches only the eight amounts
 * and overwrites the derived rows in that kept collection, so DecorateDatas has to run first.
 * StopUpdate clears the security and unregisters, so any callback still running returns early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    ///     <b>恒生指数 </b>
    ///     重要数据
    /// </summary>
    internal class ImportantDataStrategyTHSI : IImportantDataStrategy, ITimerCallBackSettable
    {
        #region Public Properties

        /// <summary>
        /// Amplitude is the only field given a non-default format, Decimal.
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
            // Calculated amounts are never shown directly, so updates for them are dropped. Other
            // rows are matched by reference to the same field object and replaced in place, and a
            // row with no match is ignored.
            if (!_calculateFields.Contains<Field>(data.FieldInfo))
            {
                var item1 = datas.FirstOrDefault(t => ReferenceEquals(t.FieldInfo, data.FieldInfo));
                var index = datas.IndexOf(item1);
                if (index == -1)
                    return;
                datas[index] = data;
            }
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> datas)
        {
            // Cleared so that amounts from a previous security cannot feed the derived rows.
            _calculateValues.Clear();

            var results = new ObservableCollection<SecurityWatchData>();

            foreach (var data in datas)
            {
                if (_calculateFields.Contains<Field>(data.FieldInfo))
                {
                    // Values that do not parse as long are skipped, which later makes the lookup
                    // in GetSecurityWatches fail and produce placeholder rows.
                    if (long.TryParse(data.FieldValue.ToString(), out var val))
                    {
                        _calculateValues.Add(data.FieldInfo, val);
                    }
                }
                else
                    results.Add(data);
            }

            // Derived rows go last, after the displayed rows in input order; the timer callback
            // writes to this position.
            this.GetSecurityWatches().ForEach(t => results.Add(t));
            _datas = results;
            return results;
        }

        public List<QuoteField> GetQueryFields()
        {
            return _fields;
        }

        public void StartUpdate(Security security)
        {
            _security = security;
            // Unregistering first keeps repeated calls from leaving two registrations.
            GlobalTimers.Instance.UnRegistry(this);
            GlobalTimers.Instance.Registry(this, 8);
        }

        public void StopUpdate()
        {
            _security = null;
            GlobalTimers.Instance.UnRegistry(this);
        }

        #endregion


        #region Private Fields

        private readonly List<QuoteField> _fields = new()
        {
            QuoteFields.high,
            QuoteFields.latest_transaction_volume,
            QuoteFields.low,
            QuoteFields.transaction_volume,
            QuoteFields.amplitude,
            QuoteFields.volume_ratio,
            QuoteFields.DadanJingE,
            QuoteFields.transaction_amount,
            QuoteFields.BIGBUYMONEY1,
            QuoteFields.BIGBUYMONEY2,
            QuoteFields.P_BIGBUYMONEY1,
            QuoteFields.P_BIGBUYMONEY2,
            QuoteFields.BIGSELLMONEY1,
            QuoteFields.BIGSELLMONEY2,
            QuoteFields.P_BIGSELLMONEY1,
            QuoteFields.P_BIGSELLMONEY2
        };


        #endregion

        #region Private methods

        /// <summary>
        /// Builds inflow, outflow and net rows, in that order, from _calculateValues. Inflow and
        /// outflow each sum four amounts and divide by 10000 in long arithmetic, which truncates:
        /// amounts summing to 123,456 give 12. Net is inflow minus outflow as a double. If any
        /// amount is missing, the indexer throws and all three rows become "--".
        /// </summary>
        private List<SecurityWatchData> GetSecurityWatches()
        {
            var results = new List<SecurityWatchData>();

            try
            {
                var product1 = new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLLR,
                    FieldValue = (_calculateValues[QuoteFields.BIGBUYMONEY1] + _calculateValues[QuoteFields.BIGBUYMONEY2] +
                             _calculateValues[QuoteFields.P_BIGBUYMONEY1] + _calculateValues[QuoteFields.P_BIGBUYMONEY2])
                            / 10000
                };
                results.Add(product1);

                var product2 = new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLLC,
                    FieldValue = (_calculateValues[QuoteFields.BIGSELLMONEY1] + _calculateValues[QuoteFields.BIGSELLMONEY2]
                                                                         + _calculateValues[QuoteFields.P_BIGSELLMONEY1]
                                                                         + _calculateValues[QuoteFields.P_BIGSELLMONEY2])
                            / 10000
                };
                results.Add(product2);

                var product3 = new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLJLR,
                    FieldValue = Convert.ToDouble(product1.FieldValue) - Convert.ToDouble(product2.FieldValue)
                };

                results.Add(product3);
            }
            catch (Exception)
            {
                results.Clear();

                results.Add(new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLLR,
                    FieldValue = "--"
                });

                results.Add(new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLLC,
                    FieldValue = "--"
                });

                results.Add(new SecurityWatchData
                {
                    FieldInfo = QuoteFields.ZLJLR,
                    FieldValue = "--"
                });
            }

            return results;
        }

        #endregion

        /// <summary>
        /// The eight amounts hidden from display and used only for the derived rows; they are also
        /// the only fields the timer fetches.
        /// </summary>
        private readonly List<QuoteField> _calculateFields = new()
        {
            QuoteFields.BIGBUYMONEY1,
            QuoteFields.BIGBUYMONEY2,
            QuoteFields.P_BIGBUYMONEY1,
            QuoteFields.P_BIGBUYMONEY2,
            QuoteFields.BIGSELLMONEY1,
            QuoteFields.BIGSELLMONEY2,
            QuoteFields.P_BIGSELLMONEY1,
            QuoteFields.P_BIGSELLMONEY2
        };

        private readonly Dictionary<Field, long> _calculateValues = new();
        private Security _security;
        private ObservableCollection<SecurityWatchData> _datas;

        public async void TimerElapedCallBack()
        {
            if (_security == null)
                return;

            try
            {
                // Captured before the await, so a result for a security that was switched or
                // stopped in the meantime is discarded below.
                var security = _security;
                var datas = await FetchHelper.FetchWatchSecurityData(security, _calculateFields);
                if (!ReferenceEquals(security, _security))
                    return;

                foreach (var data in datas)
                {
                    // Insert or overwrite, unlike the Add in DecorateDatas, because keys persist
                    // between ticks.
                    if (_calculateValues.ContainsKey(data.FieldInfo))
                        _calculateValues[data.FieldInfo] = Convert.ToInt64(data.FieldValue);
                    else
                    {
                        _calculateValues.Add(data.FieldInfo, Convert.ToInt64(data.FieldValue));
                    }
                }


                var results = this.GetSecurityWatches();

                for (int i = 0; i < results.Count; i++)
                {
                    // Offset 8 is where DecorateDatas placed the derived rows when its input holds
                    // one row per query field: 16 fields minus 8 calculated leaves 8 displayed
                    // rows ahead of them. If _datas is still null, the exception is caught and
                    // logged below.
                    _datas[i + 8] = results[i];
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and rows not yet written keep their previous values
                // until a later tick succeeds.
                Logger.Warning("计算流入流出转换数据失败：" + ex.StackTrace, true);
            }
        }
    }
}
