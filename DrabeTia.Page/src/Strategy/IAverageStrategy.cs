/*
 * Defines how an average-price line is computed from quote field values, separately for the first
 * request and for later pushes. Implementations keep their own running state, and PreClose is
 * their fallback price. Default interface members give the field list to query (time, latest
 * price, volume, amount) and the line type and name. A class that declares its own public Fields
 * or LineType replaces these defaults.
 */
using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 每个子类计算不同基础上的均价
    /// 区分证券类型和页面设置
    /// </summary>
    public interface IAverageStrategy
    {
        /// <summary>
        /// 请求计算均价
        /// </summary>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues);

        /// <summary>
        /// 推送计算均价
        /// </summary>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues);

        /// <summary>
        /// 当前昨收价
        /// </summary>
        double PreClose { get; set; }

        /// <summary>
        /// 均价、领先线的计算需要的字段集合
        /// </summary>
        public List<QuoteField> Fields => new List<QuoteField>
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
        };
        /// <summary>
        /// 线类型
        /// </summary>
        public LineType LineType => LineType.Average;
        /// <summary>
        /// 线名称
        /// </summary>
        public String LineName 
        { 
            // With the default LineType this always returns "均价". The "领先" branch is reached only
            // when an implementation supplies LineType.Lead.
            get
            {
                // Stays null for any LineType value other than Average and Lead.
                string name = null;
                switch(LineType)
                {
                    case LineType.Average:                 
                        name = "均价";
                        break;
                    case LineType.Lead:
                        name = "领先";
                        break;
                }
                return name;
            }
        }
    }
}
