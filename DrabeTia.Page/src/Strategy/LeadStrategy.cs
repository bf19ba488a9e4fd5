/*
 * Turns the quoted lead_index into a price-level lead line relative to PreClose, so the line only
 * means something once PreClose is set. The push path remembers its last valid value to carry over
 * ticks without a usable index; the request path keeps no state.
 */
using System;
using System.Collections.Generic;
using Privotec.Core;
using Privotec.Sdk;

namespace DrabeTia.Page.Strategy
{
    public class LeadStrategy : IAverageStrategy
    {
        public List<QuoteField> Fields => new()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.lead_index,
            QuoteFields.rise_trend,
        };

        public LineType LineType => LineType.Lead;

        private double _oldPushLead = double.NaN;
        public double PreClose { get; set; } = Double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            var preClose = this.PreClose;
            var result = double.NaN;
            if (fieldValues.TryGetValue(QuoteFields.lead_index, out var leadIndexStr) &&
                !double.IsNaN(leadIndexStr.ValueAsDouble()) && Double.MinValue != leadIndexStr.ValueAsDouble())
            {
                // lead_index is taken in units of one ten-thousandth: 150 with PreClose 20 gives
                // (0.015 + 1) * 20 = 20.3.
                result = (leadIndexStr.ValueAsDouble() / 10000.0 + 1) * preClose;
                this._oldPushLead = result;
            }
            else
            { 
                // Missing, NaN or Double.MinValue ticks return the cached value, which is NaN
                // until a valid tick arrives.
                if (double.IsNaN(_oldPushLead))
                {
                    result = double.NaN;
                }
                else
                {
                    result = _oldPushLead;
                }
            }
            return result;
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            var preClose = this.PreClose;
            var result = double.NaN;
            // As in push, NaN or sentinel values are skipped, but no cached value is used, so
            // they yield NaN.
            if (fieldValues.TryGetValue(QuoteFields.lead_index, out var leadIndexStr) &&
                !double.IsNaN(leadIndexStr.ValueAsDouble()) && Double.MinValue != leadIndexStr.ValueAsDouble())
            {
                result = (leadIndexStr.ValueAsDouble() / 10000.0 + 1) * preClose;
            }
            return result;
        }
    
    }
}
