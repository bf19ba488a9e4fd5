/*
 * Supplies the field list for a Hong Kong information panel and turns the single m_nflag value
 * into two derived rows, CYSSJJJY and CYSCBDTJJZ. DecorateDatas does this for the initial set by
 * replacing its last entry with the two rows. DecorateData then handles each update, splitting
 * m_nflag the same way and replacing the matching rows by field. Both rely on ConvertToMarketInfo,
 * which reads the two lowest bits of the value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;

namespace DrabeTia.Page.Strategy
{

    /// <summary>
    /// 港股个股信息栏，静态数据策略
    /// </summary>
    class ImportantDataStrategyHK : IImportantDataStrategy
    {
        /// <summary>
        /// The only override here: amplitude is shown as a percentage.
        /// </summary>
        public Dictionary<QuoteField, PrivotecConvers.FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, PrivotecConvers.FieldValueFormat>
            {
                {QuoteFields.amplitude, PrivotecConvers.FieldValueFormat.ToPercent}
            };

        /// <summary>
        /// DecorateDatas converts whatever entry comes last, so m_nflag must stay at the end of
        /// this list and of the data built from it.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>
        {
            QuoteFields.latest,
            QuoteFields.average_price, //均价
            QuoteFields.rise_amount,
            QuoteFields.open,
            QuoteFields.rise_percentage,
            QuoteFields.high, //最高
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
        public void DecorateData(ObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
        {
            // Updates for fields outside _fields stop here, including the two derived fields,
            // which are not in the list.
            if (!_fields.Contains(data.FieldInfo))
            {
                return;
            }

            // m_nflag需要特殊处理，拆分为沪深个股大盘类型和可转债大盘类型
            if (data.FieldInfo == QuoteFields.m_nflag)
            {
                // After DecorateDatas, m_nflag is no longer a row of its own, so its update goes
                // to the two derived rows instead.
                var (shszMarketInfo, kzzMarketInfo) = ConvertToMarketInfo(data);
                UpdateData(shszMarketInfo);
                UpdateData(kzzMarketInfo);
            }
            else
            {
                UpdateData(data);
            }

            //根据字段的名字找到对应集合中的数据，并替换掉
            void UpdateData(SecurityWatchData e)
            {
                var fd = datas.FirstOrDefault(t => t.FieldInfo == e.FieldInfo);
                var index = datas.IndexOf(fd);
                // A row that is not in the collection is skipped, not added.
                if (index == -1)
                {
                    return;
                }
                datas[index] = e;
            }
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> datas)
        {
            // Last throws on an empty collection, so at least the m_nflag entry must be present;
            // the collection is changed in place and the same instance returned.
            var (shszMarketInfo, kzzMarketInfo) = ConvertToMarketInfo(datas.Last());
            datas.RemoveAt(datas.Count - 1);
            datas.Add(shszMarketInfo);
            datas.Add(kzzMarketInfo);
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
        /// 将市场类型信息转换为沪深个股大盘类型，可转债大盘类型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Tuple<SecurityWatchData, SecurityWatchData> ConvertToMarketInfo(SecurityWatchData data)
        {
            // Both rows copy Code, PrevClose and Security from the source and differ only in
            // FieldInfo; FieldValue stays unset unless a branch below assigns it.
            var shszMarketInfo = new SecurityWatchData
            {
                Code = data.Code,
                PrevClose = data.PrevClose,
                Security = data.Security,
                FieldInfo = QuoteFields.CYSSJJJY
            };
            var kzzMarketInfo = new SecurityWatchData
            {
                Code = data.Code,
                PrevClose = data.PrevClose,
                Security = data.Security,
                FieldInfo = QuoteFields.CYSCBDTJJZ
            };
            try
            {
                var valueStr = data.FieldValue.ToString();
                // "0" and "1" are handled on their own because their binary form has a single
                // digit, and removing it below would leave nothing for Last to read; "1" sets "是"
                // on the first row, and both set "否" on the second.
                if (valueStr.Equals("0") || valueStr.Equals("1"))
                {
                    shszMarketInfo.FieldValue = valueStr.Equals("0") ? "否" : "是";
                    kzzMarketInfo.FieldValue = "否";
                }
                else
                {
                    // Text that does not parse as an int leaves both rows with an unset
                    // FieldValue.
                    var r = int.TryParse(valueStr, out var num);
                    if (r)
                    {
                        // The lowest bit sets the first row and the next bit the second, e.g. 2 is
                        // "10" giving "否" then "是", and 3 is "11" giving "是" for both.
                        var binStr = Convert.ToString(num, 2).ToList();
                        shszMarketInfo.FieldValue = binStr.Last().Equals('0') ? "否" : "是";
                        binStr.RemoveAt(binStr.Count - 1);
                        kzzMarketInfo.FieldValue = binStr.Last().Equals('0') ? "否" : "是";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as ToString on a null FieldValue, shows "--" in both rows.
                shszMarketInfo.FieldValue = "--";
                kzzMarketInfo.FieldValue = "--";
            }

            return new Tuple<SecurityWatchData, SecurityWatchData>(shszMarketInfo, kzzMarketInfo);
        }
    }
}
