/*
 * Chooses, labels and colours the detail fields shown for a bond, with a larger field set for
 * convertibles as decided by SecurityToBlock. StartUpdate stores the security that GetQueryFields
 * checks, so it must be called first. DecorateDatas prepares the initial list: it colours ZGJG by
 * the sign of ZGZF, colours YJLX and drops the ZGZF row. DecorateData then applies single pushed
 * updates to that list and remembers ZGZF in _zgzfRecord, so later ZGJG updates can be coloured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;
using FieldValueColor = Privotec.Core.FieldValueColor;
using FieldValueFormat = Privotec.Core.FieldValueFormat;

namespace DrabeTia.Page.Strategy
{
    internal class ImportantDataStrategyBond : IImportantDataStrategy
    {
        private Security _security;

        /// <summary>
        /// Queried when the security is a convertible; ZGZF is fetched only to colour ZGJG and is
        /// removed from the displayed rows.
        /// </summary>
        private readonly List<QuoteField> _fieldKZZ = new List<QuoteField>()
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
            QuoteFields.GM,
            QuoteFields.SYGM,
            QuoteFields.ZGDM,
            QuoteFields.ZGJC,
            QuoteFields.ZGJG,
            QuoteFields.GZJG,
            QuoteFields.ZGJZ,
            QuoteFields.ZGYJ,
            QuoteFields.CZJZ,
            QuoteFields.QQJZ,
            QuoteFields.ZGZF
        };

        /// <summary>
        /// Queried for all other bonds.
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
            QuoteFields.FullPrice,
            QuoteFields.YJLX,
            QuoteFields.out_volume,
            QuoteFields.in_volume,
        };

        /// <summary>
        /// Text to display as the name of each listed field.
        /// </summary>
        public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } = new Dictionary<QuoteField, string>
        {
            { QuoteFields.transaction_volume, "成交量" },
            { QuoteFields.GM, "规模" },
            { QuoteFields.SYGM, "剩余规模" },
            { QuoteFields.ZGDM, "正股代码" },
            { QuoteFields.ZGJC, "正股名称" },
            { QuoteFields.ZGJG, "正股价格" },
            { QuoteFields.GZJG, "转股价格" },
            { QuoteFields.ZGJZ, "转股价值" },
            { QuoteFields.ZGYJ, "转股溢价" },
            { QuoteFields.CZJZ, "纯债价值" },
            { QuoteFields.QQJZ, "期权价值" },
        };

        public Dictionary<QuoteField, FieldValueColor> SpecialForegroundQuoteField { get; } = new Dictionary<QuoteField, FieldValueColor>()
        {
            { QuoteFields.ZGJC , FieldValueColor.Foreground},
        };

        public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, FieldValueFormat>()
            {
                { QuoteFields.amplitude, FieldValueFormat.WithPercent }
            };


        /// <summary>
        /// Last known ZGZF value, NaN until one is seen; its sign decides ZGJG's colour.
        /// </summary>
        double _zgzfRecord = double.NaN;

        public void DecorateData(PrivotecObservableCollection<SecurityWatchData> displayDatas,
            SecurityWatchData updateData)
        {
            // ZGZF is recorded before the visibility check because DecorateDatas removes its row;
            // without this, the update would return early and never be seen.
            if (QuoteFields.ZGZF.Equals(updateData.FieldInfo))
            {
                _zgzfRecord = updateData.FieldValue.ValueAsDouble();
            }

            // Updates for fields not in the displayed list are dropped.
            if (displayDatas.Any(item => item.FieldInfo == updateData.FieldInfo) == false)
            {
                return;
            }

            if (QuoteFields.ZGJG.Equals(updateData.FieldInfo))
            {
                SetZGJGForeground(_zgzfRecord, updateData);
            }

            if (QuoteFields.YJLX.Equals(updateData.FieldInfo))
            {
                SetYJLXForeground(updateData);
            }
            var findSecurity = displayDatas.FirstOrDefault(t => t.FieldInfo == updateData.FieldInfo);
            var index = displayDatas.IndexOf(findSecurity);
            // The whole item is replaced in its slot; its values are not copied into the existing
            // one.
            displayDatas[index] = updateData;
        }

        public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(
            PrivotecObservableCollection<SecurityWatchData> actualDatas)
        {
            var tmp = new PrivotecObservableCollection<SecurityWatchData>();
            var datas = actualDatas.ToList();

            var zgzfData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.ZGZF));
            var zgjgData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.ZGJG));
            var yjlxData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.YJLX));

            // Items are shared with the input, so colouring affects both, but removing ZGZF
            // affects only the returned copy.
            tmp.AddRange(datas);
            if (zgzfData != null)
            {
                // Whenever ZGZF is present ZGJG must be too, since its item is coloured without a
                // null check.
                SetZGJGForeground(zgzfData, zgjgData);
                tmp.Remove(zgzfData);
            }

            if (yjlxData != null)
            {
                SetYJLXForeground(yjlxData);
            }

            return tmp;
        }

        public List<QuoteField> GetQueryFields()
        {
            if (SecurityToBlock.Instance.IsKZZSecurity(_security))
            {
                return _fieldKZZ;
            }
            return _fields;
        }

        public void StartUpdate(Security security)
        {
            _security = security;
        }

        /// <summary>
        /// Nothing is held between updates beyond _security, so there is nothing to release.
        /// </summary>
        public void StopUpdate()
        {
        }

        /// <summary>
        /// Also refreshes _zgzfRecord, so later DecorateData calls for ZGJG use the initial ZGZF
        /// value.
        /// </summary>
        private void SetZGJGForeground(SecurityWatchData zgzfData, SecurityWatchData zgjgData)
        {
            var zgzfValue = zgzfData.FieldValue.ValueAsDouble();
            _zgzfRecord = zgzfValue;
            SetZGJGForeground(zgzfValue, zgjgData);
        }

        private void SetZGJGForeground(double zgzfValue, SecurityWatchData zgjgData)
        {
            // Zero or NaN gives the unchanged colour; for example, 1.5 gives rise and -0.3 gives
            // fall.
            if (zgzfValue == 0 || double.IsNaN(zgzfValue))
            {
                zgjgData.ForegroundKey = BrushKeys.DataUnchanged;
                return;
            }

            zgjgData.ForegroundKey = zgzfValue > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;
        }

        private void SetYJLXForeground(SecurityWatchData yjlxData)
        {
            // YJLX always gets the fall colour, whatever its value.
            yjlxData.ForegroundKey = BrushKeys.DataFall;
        }

    }
}
