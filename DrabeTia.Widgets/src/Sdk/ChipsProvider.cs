/*
 * Cost distribution (chips) from daily or minute bars. Each bar turns over rate = volume /
 * circulating shares (or its own turnover rate) times Weaken: that share of all older chips is
 * sold, and the same share is bought spread over the bar's low..high, as a triangle peaking at the
 * bar's mean price or evenly (CostAlgorithm). Chips: all bars up to the selected time; Flame: only
 * what was bought before the last cycleCount bars; Activity: only what was bought within them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using Privotec.Core;

namespace Privotec.Sdk.Chips
{
    public class ChipsProvider
    {
        private const int MaxBlocks = 1000;

        public CostAlgorithmType CostAlgorithm { get; set; } = CostAlgorithmType.Triangle;

        public double Weaken { get; set; } = 1;

        public ChipsDataCollection CaculateChips(Security security, DateTime selectTime, List<ChipMaterialData> datas, ChipsType type = ChipsType.Chips, int cycleCount = 0)
        {
            var collection = new ChipsDataCollection();
            if (datas == null || datas.Count == 0) return collection;
            var end = datas.FindLastIndex(t => t.DateTime <= selectTime);
            if (end < 0) return collection;

            var bars = datas.Take(end + 1).Where(t => t.Low > 0 && t.High >= t.Low).ToList();
            if (bars.Count == 0) return collection;
            var min = bars.Min(t => t.Low);
            var max = bars.Max(t => t.High);
            var digits = security == null ? 2 : (int)collection_profile.GetCodeDecimal(security);
            var delta = Math.Max(Math.Pow(10, -digits), (max - min) / MaxBlocks);
            var blocks = (int)Math.Round((max - min) / delta) + 1;
            var jetons = new double[blocks];

            // Weight of the chips bought at bar i that are still held at the end.
            var weights = new double[bars.Count];
            var kept = 1.0;
            for (var i = bars.Count - 1; i >= 0; i--)
            {
                var rate = Math.Clamp(bars[i].Rate * (Weaken > 0 ? Weaken : 1), 0, 1);
                weights[i] = rate * kept;
                kept *= 1 - rate;
            }

            var first = type == ChipsType.Activity ? Math.Max(0, bars.Count - cycleCount) : 0;
            var last = type == ChipsType.Flame ? bars.Count - cycleCount - 1 : bars.Count - 1;
            for (var i = first; i <= last; i++)
                Spread(jetons, bars[i], weights[i], min, delta);

            for (var b = 0; b < blocks; b++)
            {
                if (jetons[b] <= 0) continue;
                collection.Chips.Datas.Add(new ChipsItem { CostPrice = Math.Round(min + b * delta, digits), Jeton = jetons[b] });
            }
            collection.AllJeton = jetons.Sum();
            collection.MaxJeton = jetons.Max();
            collection.lDelta = blocks;
            collection.fDelta = delta;
            return collection;
        }

        private void Spread(double[] jetons, ChipMaterialData bar, double weight, double min, double delta)
        {
            if (weight <= 0) return;
            var lo = (int)Math.Round((bar.Low - min) / delta);
            var hi = Math.Min(jetons.Length - 1, (int)Math.Round((bar.High - min) / delta));
            if (hi <= lo)
            {
                jetons[lo] += weight;
                return;
            }
            var mean = (bar.Open + bar.High + bar.Low + bar.Close) / 4;
            var peak = Math.Clamp((mean - min) / delta, lo, hi);
            var shape = new double[hi - lo + 1];
            for (var b = lo; b <= hi; b++)
            {
                shape[b - lo] = CostAlgorithm == CostAlgorithmType.Average ? 1
                    : b <= peak ? (b - lo + 1) / (peak - lo + 1) : (hi - b + 1) / (hi - peak + 1);
            }
            var sum = shape.Sum();
            for (var b = lo; b <= hi; b++) jetons[b] += weight * shape[b - lo] / sum;
        }

        /// <summary>
        /// Share of the chips whose cost is at or below price (获利比例).
        /// </summary>
        public static double CaculateWinner(ChipsDataCollection collection, double price, Security security)
        {
            if (collection == null || !collection.IsValid || double.IsNaN(price)) return 0;
            var digits = security == null ? 2 : (int)collection_profile.GetCodeDecimal(security);
            price = Math.Round(price, digits);
            return collection.Chips.Datas.Where(t => t.CostPrice <= price).Sum(t => t.Jeton) / collection.AllJeton;
        }

        /// <summary>
        /// Lowest cost at which the chips held at or below it reach proportion of all.
        /// </summary>
        public static double GetProportionPrice(ChipsDataCollection collection, double proportion)
        {
            if (collection == null || !collection.IsValid) return double.NaN;
            double sum = 0;
            foreach (var item in collection.Chips.Datas.OrderBy(t => t.CostPrice))
            {
                sum += item.Jeton;
                if (sum >= proportion * collection.AllJeton) return item.CostPrice;
            }
            return collection.Chips.Datas.Max(t => t.CostPrice);
        }
    }

    /// <summary>
    /// One bar as the chips calculation reads it.
    /// </summary>
    public class ChipMaterialData
    {
        public DateTime DateTime { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public double Volume { get; set; }
        /// <summary>Turnover rate of the bar in percent.</summary>
        public double TurnoverRate { get; set; } = double.NaN;
        /// <summary>Circulating shares at the bar; filled later from the outstanding-shares reply.</summary>
        public double CirculationStock { get; set; } = double.NaN;

        internal double Rate => CirculationStock > 0 && Volume > 0 ? Volume / CirculationStock
            : double.IsNaN(TurnoverRate) ? 0 : TurnoverRate / 100;

        public static ChipMaterialData From(SecurityKLineData data, Security security) => new ChipMaterialData
        {
            DateTime = data.TradingDateTime,
            Open = data.TradingOpen,
            High = data.TradingHigh,
            Low = data.TradingLow,
            Close = data.TradingClose,
            Volume = data.TradingVolume,
            TurnoverRate = data.TradingTurnoverRate
        };
    }
}
