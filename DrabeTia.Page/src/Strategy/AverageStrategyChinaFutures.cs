/*
 * Computes the average-price line for securities that may carry a server-supplied average in
 * index_futures_average. When that field holds a real value it is used directly. Otherwise a
 * volume-weighted average is built from cumulative volume and the latest price. Running state in
 * sumAmount and preAmount carries from call to call. Calls must therefore arrive in time order,
 * from the request path first and then pushes, on one instance per security. No reset is shown.
 */
using DrabeTia.Util.Inherit;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System.Collections.Generic;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 区分A股部分证券类型采用不同均价计算方式
    /// </summary>
    public class AverageStrategyChinaFutures : IAverageStrategy
    {
        /// <summary>
        /// Read only by the anomaly log.
        /// </summary>
        public Security Security { get; set; }
        /// <summary>
        /// sumAmount is the running total of volume increment times price. preAmount holds the
        /// cumulative volume seen on the previous call, despite its name.
        /// </summary>
        protected double sumAmount = 0;
        protected double preAmount = 0;
        /// <summary>
        /// This public property replaces the interface default Fields, adding index_futures_average
        /// to the queried fields.
        /// </summary>
        public List<QuoteField> Fields => new List<QuoteField>
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.transaction_volume,
            QuoteFields.transaction_amount,
            QuoteFields.index_futures_average,
        };

        public double PreClose { get; set; } = double.NaN;

        public double CalculatePushAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double av;
            double futures = fieldValues.ContainsKey(QuoteFields.index_futures_average) ? fieldValues[QuoteFields.index_futures_average].ValueAsDouble() : double.NaN;
            _ = fieldValues.TryGetValue(QuoteFields.latest, out var latest);
            double close = latest.ValueAsDouble();
            _ = fieldValues.TryGetValue(QuoteFields.transaction_volume, out var tVolume); //现成交量
            double preVolume = tVolume?.ValueAsDouble() ?? double.NaN;
            // Example: volume 100 at price 10 gives sum 1000 and average 10. Volume 150 at
            // price 12 then adds 50 × 12, giving 1600 / 150 ≈ 10.67. As in the request path, the
            // sum advances also on pushes that use the supplied average; a push without a valid
            // volume or price leaves it unchanged.
            if (!double.IsNaN(preVolume) && !double.IsNaN(close))
            {
                sumAmount += (preVolume - preAmount) * close;
                preAmount = preVolume;
            }
            // double.MinValue is treated like NaN, meaning no supplied average.
            if (!double.IsNaN(futures) && futures != double.MinValue)
            {
                av = futures;
            }
            else
            {
                av = sumAmount / preAmount;
            }

            // 异常值检测：只在异常时记录日志便于事后排查
            if (double.IsFinite(close) && (double.IsFinite(av) == false || av > close * 2 || av < close * 0.5))
            {
                double volume = fieldValues.TryGetValue(QuoteFields.transaction_volume, out var vField) && !vField.IsNull ? vField.ValueAsDouble() : double.NaN;
                Logger.Warning($"[AVG-ANOMALY-PUSH] sec={this.Security} latest={close} avg={av} volume={volume} sumAmount={sumAmount} preAmount={preAmount} field54={futures} f54Present={fieldValues.ContainsKey(QuoteFields.index_futures_average)}", true);
            }
            return av;
        }

        public virtual double CalculateRequestAverage(Dictionary<QuoteField, FieldValue> fieldValues)
        {
            double av = double.NaN;
            _ = fieldValues.TryGetValue(QuoteFields.transaction_volume, out var tVolume);
            double preVolume = tVolume.ValueAsDouble();
            // A NaN volume counts as 0. If the sum is also 0, dividing gives NaN, not an
            // exception.
            preVolume = double.IsNaN(preVolume) ? 0 : preVolume;
            double preClose = this.PreClose;
            _ = fieldValues.TryGetValue(QuoteFields.latest, out var latest);
            // When latest is NaN or not positive, the price falls back to PreClose, which is NaN
            // until set.
            double price = latest.ValueAsDouble() > 0 ? latest.ValueAsDouble() : preClose;
            // The sum is built before the supplied average is checked, so the running total stays
            // in step even on points where index_futures_average is used.
            sumAmount += (preVolume - preAmount) * price;

            _ = fieldValues.TryGetValue(QuoteFields.index_futures_average, out var futures);


            if (!double.IsNaN(futures.ValueAsDouble()) && futures.ValueAsDouble() != double.MinValue)
            {
                av = futures.ValueAsDouble();
            }
            else
            {
                if (double.IsNaN(sumAmount) == false)
                {
                    av = sumAmount / preVolume;
                }
            }
            // preAmount always advances here, on both branches.
            preAmount = preVolume;
            return av;
        }
    }
}
