using DrabeTia.Glue;
using Privotec.Core;
using System;
using System.Threading.Tasks;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 区间统计策略：分时按下标区间，K线按时间或下标区间
    /// </summary>
    public interface IIntervalStatisticsStrategy
    {
        Task<IntervalStatisticsData> CalculateTrendIntervalStatistics(Security security, TradingTrendData data, int startIndex, int endIndex);

        Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, TradingKLineData data, DateTime startTime, DateTime endTime);

        Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, Period period, TradingKLineData data, int startIndex, int endIndex);
    }
}
