/*
 * Inherits the index K-line statistics without changes. It exposes a lazily created shared
 * instance of its own, a separate object from KLineIndexIntervalStrategyCommon.Instance and from
 * the other day-line subclass.
 */
namespace DrabeTia.Page.Strategy
{
    public class DayLineIndexIntervalStrategyHSA : KLineIndexIntervalStrategyCommon
    {
        private static DayLineIndexIntervalStrategyHSA _instance;
        public static DayLineIndexIntervalStrategyHSA Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DayLineIndexIntervalStrategyHSA();
                }
                return _instance;
            }
        }

        private DayLineIndexIntervalStrategyHSA()
        {
        }
    }
}
