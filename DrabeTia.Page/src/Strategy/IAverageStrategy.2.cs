/*
 * Declares how an average-price line is computed from quote field values, with separate
 * calculations for requested and pushed data and a previous-close value the caller sets. Default
 * members supply the four fields an implementation reads and label the line.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Page.Strategy;

public interface IAverageStrategy
{
    double PreClose { get; set; }

    double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues);
    double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues);

    public List<QuoteField> Fields
    {
        // A new list is built on every read, so a caller that changes the returned list does not
        // affect later reads.
        get => new()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
        };
    }

    public LineType LineType { get => LineType.Average; }

    public string LineName {
        get
        {
            string name = null;
            // Any LineType other than Average or Lead leaves name null, so callers may get null
            // back.
            switch (LineType)
            {
                case LineType.Average:
                    name = "均价";
                    break;
                case LineType.Lead:
                    name = "领先";
                    break;
                default:
                    break;
            }

            return name;
        }
    }

}
