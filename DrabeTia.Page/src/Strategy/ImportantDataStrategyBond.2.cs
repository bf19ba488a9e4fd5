/*
 * Supplies the field list, per-field display overrides and colouring for a bond information panel,
 * using a wider list for securities that SecurityToBlock reports as KZZ. StartUpdate stores the
 * security that GetQueryFields checks, so it must come first. DecorateDatas prepares the first
 * full set: it colours the ZGJG entry from the ZGZF value, colours YJLX, and drops ZGZF from the
 * returned copy. DecorateData handles each later update and keeps the latest ZGZF value in
 * _zgzfRecord, so ZGJG updates are still coloured by it although ZGZF is no longer shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using DynamicData;
using Privotec.Core;
using Privotec.Core.DataModel;
using Privotec.Core.Extension;
using Privotec.Sdk;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia;
using SdkUnit = Privotec.Sdk.Unit;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 债券个股信息栏，静态数据策略
    /// </summary>
    class ImportantDataStrategyBond : IImportantDataStrategy
    {
        /// <summary>
        /// Set by StartUpdate and read by GetQueryFields.
        /// </summary>
        private Security _security;

        /// <summary>
        /// Per-field label overrides returned through the strategy interface.
        /// </summary>
        public Dictionary<QuoteField, string> SpecialDispalyNameQuoteField { get; } = new Dictionary<QuoteField, string>
        {
            {QuoteFields.transaction_volume, "成交量"},
            {QuoteFields.GM, "规模"},
            {QuoteFields.SYGM, "剩余规模"},
            {QuoteFields.ZGDM, "正股代码"},
            {QuoteFields.ZGJC, "正股名称"},
            {QuoteFields.ZGJG, "正股价格"},
            {QuoteFields.GZJG, "转股价格"},
            {QuoteFields.ZGJZ, "转股价值"},
            {QuoteFields.ZGYJ, "转股溢价"},
            {QuoteFields.CZJZ, "纯债价值"},
            {QuoteFields.QQJZ, "期权价值"}
        };

        public Dictionary<QuoteField, PrivotecConvers.FieldValueColor> SpecialForegroundQuoteField { get; } =
            new Dictionary<QuoteField, PrivotecConvers.FieldValueColor>
            {
                {QuoteFields.ZGJC, PrivotecConvers.FieldValueColor.None}
            };

        public Dictionary<QuoteField, PrivotecConvers.FieldValueFormat> SpecialTextFormatQuoteField { get; } =
            new Dictionary<QuoteField, PrivotecConvers.FieldValueFormat>
            {
                {QuoteFields.amplitude, PrivotecConvers.FieldValueFormat.ToPercent}
            };


        /// <summary>
        /// ZGZF is requested only for its sign, which colours ZGJG; DecorateDatas removes it from
        /// the displayed set.
        /// </summary>
        private readonly List<QuoteField> _fieldKZZ = new List<QuoteField>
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
            QuoteFields.in_volume
        };

        /// <summary>
        /// Starts as NaN, so ZGJG is drawn as unchanged until a ZGZF value has been read.
        /// </summary>
        private double _zgzfRecord = double.NaN;

        public void DecorateData(ObservableCollection<SecurityWatchData> displayDatas, SecurityWatchData updateData)
        {
            // The ZGZF value is recorded before the display check below, which it fails once
            // DecorateDatas has removed that entry; this is how later ZGZF updates still reach the
            // colouring of ZGJG.
            if (QuoteFields.ZGZF.Equals(updateData.FieldInfo))
            {
                updateData.FieldValue.TryValueAsDouble(out _zgzfRecord);
            }

            var first = displayDatas.Any(item => item.FieldInfo == updateData.FieldInfo);
            if (!first) return;

            if (QuoteFields.ZGJG.Equals(updateData.FieldInfo))
            {
                SetZGJGForeground(_zgzfRecord, updateData);
            }

            if (QuoteFields.YJLX.Equals(updateData.FieldInfo))
            {
                SetYJLXForeground(updateData);
            }

            // The Any check above uses the same predicate, so index is never -1 here.
            var fd = displayDatas.FirstOrDefault(t => t.FieldInfo == updateData.FieldInfo);
            var index = displayDatas.IndexOf(fd);
            displayDatas[index] = updateData;
        }

        public ObservableCollection<SecurityWatchData> DecorateDatas(ObservableCollection<SecurityWatchData> actualDatas)
        {
            var collection = new ObservableCollection<SecurityWatchData>();
            var list = actualDatas.ToList();
            var zgzfData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.ZGZF));
            var zgjgData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.ZGJG));
            var yjlxData = actualDatas.FirstOrDefault(item => item.FieldInfo.Equals(QuoteFields.YJLX));
            // The copy is what is trimmed and returned; actualDatas keeps all its entries, though
            // brushes set on the shared items show in both.
            collection.AddRange(list);

            // Without a ZGZF entry, ZGJG keeps its current brush and _zgzfRecord stays as it was.
            if (zgzfData != null)
            {
                SetZGJGForeground(zgzfData, zgjgData);
                collection.Remove(zgzfData);
            }

            if (yjlxData != null)
            {
                SetYJLXForeground(yjlxData);
            }

            return collection;
        }

        public List<QuoteField> GetQueryFields()
        {
            // KZZ securities get the list with the ZG fields, all others get _fields.
            if (SecurityToBlock.Instance.IsKZZSecurity(_security)) return _fieldKZZ;
            return _fields;
        }

        public void StartUpdate(Security security)
        {
            _security = security;
        }

        public void StopUpdate()
        {
        }

        private void SetZGJGForeground(SecurityWatchData zgzfData, SecurityWatchData zgjgData)
        {
            // Also stores the value in _zgzfRecord, so ZGJG updates that DecorateData handles
            // later use the value from the initial set.
            zgzfData.FieldValue.TryValueAsDouble(out var zgzfDoubleValue);
            _zgzfRecord = zgzfDoubleValue;
            SetZGJGForeground(zgzfDoubleValue, zgjgData);
        }

        private void SetZGJGForeground(double zgzfValue, SecurityWatchData zgjgData)
        {
            // Zero or NaN means unchanged; otherwise the sign chooses the brush, e.g. 1.2 gives
            // DataRise and -0.8 gives DataFall.
            if (zgzfValue == 0 || double.IsNaN(zgzfValue))
            {
                zgjgData.ForegroundKey = BrushKeys.DataUnchanged;
                return;
            }

            zgjgData.ForegroundKey = zgzfValue > 0 ? BrushKeys.DataRise : BrushKeys.DataFall;


        }

        private void SetYJLXForeground(SecurityWatchData yjlxData)
        {
            // YJLX always gets the fall brush, whatever its value.
            yjlxData.ForegroundKey = BrushKeys.DataFall;
        }
    }
}
