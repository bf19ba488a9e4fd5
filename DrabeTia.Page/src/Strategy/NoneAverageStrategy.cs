/*
 * Supplies no average line: both calculations always return NaN and LineType is None, while Fields
 * still lists the basic quote fields.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class NoneAverageStrategy: IAverageStrategy
    {
        /// <summary>
        /// The list has no average or lead field, since neither calculation reads quote data.
        /// </summary>
        public List<QuoteField> Fields => new()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
        };

        public LineType LineType => LineType.None;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return Double.NaN;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            return Double.NaN;
        }

        public double PreClose { get; set; } = Double.NaN;
    }
}
