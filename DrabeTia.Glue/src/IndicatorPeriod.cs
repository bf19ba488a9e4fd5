/*
 * Pairs a Period with its Show flag; IsSelected is neither imported nor exported by
 * IndicatorConfig.
 */
using Privotec.Core;
namespace DrabeTia.Glue
{
    public class IndicatorPeriod
    {
        public IndicatorPeriod(Period period, bool show)
        {
            Period = period;
            Show = show;
        }
        public Period Period { get; set; }
        public bool Show { get; set; }
        public bool IsSelected { get; set; }
    }
}
