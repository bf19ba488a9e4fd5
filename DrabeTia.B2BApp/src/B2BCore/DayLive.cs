/*
 * Holds one DayLiveRecord in a static property shared by the whole process.
 */
using DrabeTia.B2B.Modules.DayLive;

namespace DrabeTia.B2BApp.B2BCore
{
    public static class DayLive
    {
        public static DayLiveRecord DayLiveRecord { get; set; }
    }
}
