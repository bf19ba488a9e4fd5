/*
 * Inherits the seven-row intraday statistics of TrendIntervalStrategyComman unchanged. It exposes
 * a lazily created shared instance of its own, separate from the base class Instance.
 */
namespace DrabeTia.Page.Strategy
{
    public class TrendIndexIntervalStrategyMainHS : TrendIntervalStrategyComman
    {
        private static TrendIndexIntervalStrategyMainHS _instance;
        public static TrendIndexIntervalStrategyMainHS Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrendIndexIntervalStrategyMainHS();
                }
                return _instance;
            }
        }

        private TrendIndexIntervalStrategyMainHS()
        {
        }
    }
}
