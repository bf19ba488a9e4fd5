/*
 * Computes the average-price line for commodity indices as a running volume-weighted average,
 * without any server-supplied average field. Pushes and requests share one calculation and one
 * running state, so all points must be fed in time order on a single instance. With no Fields
 * member, it uses the interface's default field list.
 */
using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 计算商品指数类型的 均价
    /// </summary>
    public class AverageStrategyCommodityIndex : IAverageStrategy
    {
        protected double sumAmount = 0;
        protected double preAmount = 0;

        public double PreClose { get; set; } = double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            // Pushes share the request formula and its running sums.
            return CalculateRequestAverage(fieldValues);
        }

        public double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double av = double.NaN;
            _ = fieldValues.TryGetValue(QuoteFields.transaction_volume, out var tVolume);
            double preVolume = tVolume.ValueAsDouble();
            preVolume = double.IsNaN(preVolume) ? 0 : preVolume;
            double preClose = this.PreClose;
            _ = fieldValues.TryGetValue(QuoteFields.latest, out var latest);
            // A latest price of NaN, zero or below is replaced by PreClose.
            double price = latest.ValueAsDouble() > 0 ? latest.ValueAsDouble() : preClose;
            sumAmount += (preVolume - preAmount) * price;
            if (double.IsNaN(sumAmount) == false)
            {
                // Example: cumulative volume 100 then 150, at prices 10 then 12, gives averages of
                // 10 and then 1600 / 150 ≈ 10.67. Zero volume with a zero sum gives NaN.
                av = sumAmount / preVolume;
            }

            preAmount = preVolume;
            return av;
        }
    }
}
