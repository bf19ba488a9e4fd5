/*
 * Reuses the index K-line statistics unchanged. It only adds its own lazily created shared
 * instance, separate from the base class instance, and inherits every calculation, including the
 * NotSupportedException for intraday and time ranges.
 */
namespace DrabeTia.Page.Strategy
{
    public class DayLineIndexIntervalStrategyBlock : KLineIndexIntervalStrategyCommon
    {
        private static DayLineIndexIntervalStrategyBlock _instance;
        public static DayLineIndexIntervalStrategyBlock Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DayLineIndexIntervalStrategyBlock();
                }
                return _instance;
            }
        }

        private DayLineIndexIntervalStrategyBlock()
        {
        }

    }
}
