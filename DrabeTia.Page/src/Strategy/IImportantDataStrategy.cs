/*
 * Defines the strategy a stock-detail page uses to pick which quote fields to query and to merge
 * updates into its displayed collection. StartUpdate and StopUpdate bracket live updating for one
 * security. Three default members supply per-field display-name, colour and format overrides, and
 * they are empty unless an implementation replaces them.
 */
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 【个股详情页】详情数据策略类
    /// </summary>
    public interface IImportantDataStrategy
    {
        public List<QuoteField> GetQueryFields();
        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <param name="displayDatas">显示数据</param>
        /// <param name="updateData">更新数据</param>
        void DecorateData(PrivotecObservableCollection<SecurityWatchData> displayDatas, SecurityWatchData updateData);

        /// <summary>
        /// 装饰处理数据类型
        /// </summary>
        /// <param name="actualDatas">实际数据</param>
        PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> actualDatas);

        /// <summary>
        /// 开始更新数据
        /// </summary>
        void StartUpdate(Security security);

        /// <summary>
        /// 停止更新
        /// </summary>
        void StopUpdate();

        /// <summary>
        /// Each get builds a new empty dictionary. Entries added to the returned object are lost,
        /// so an implementation must override the property to supply overrides.
        /// </summary>
        public Dictionary<QuoteField, String> SpecialDispalyNameQuoteField
        {
            get
            {
                return new Dictionary<QuoteField, string>() { };
            }
        }
        /// <summary>
        /// Same rule as the display-name map: a fresh empty map on every read unless overridden.
        /// </summary>
        public Dictionary<QuoteField, FieldValueColor> SpecialForegroundQuoteField
        {
            get
            {
                return new Dictionary<QuoteField, FieldValueColor>() { };
            }
        }
        /// <summary>
        /// Same rule again: formats come only from an overriding implementation.
        /// </summary>
        public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField
        {
            get
            {
                return new Dictionary<QuoteField, FieldValueFormat>() { };
            }
        }
    }
}
