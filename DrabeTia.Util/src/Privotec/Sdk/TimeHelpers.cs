/*
 * Converts a DateTime to and from a packed time: minute in bits 0–5, hour in 6–10, day in 11–15,
 * month in 16–19, and year minus 1900 in 20–27. Seconds are dropped. It also converts to and from
 * Unix seconds, and turns a packed time into a decimal yyyyMMddHHmm number. Example: 2000-03-04
 * 05:06 packs to 105062726, which GarvitiaTimeToLong gives as 200003040506.
 */
using System;

namespace Privotec.Sdk
{
    public static class TimeHelpers
    {
        /// <summary>
        /// 时间转十六进制
        /// </summary>
        public static long ToGarvitiaTime(this DateTime dateTime)
        {
            long time = dateTime.Minute & 0x3f;
            time += (dateTime.Hour & 0x1f) << 6;
            time += (dateTime.Day & 0x1f) << 11;
            time += (dateTime.Month & 0x0f) << 16;
            // The 0xff mask wraps years outside 1900–2155.
            time += ((dateTime.Year - 1900) & 0xff) << 20;
            return time;
        }

        public static long DateTimeToUnixTimeStamp(DateTime dateTime)
        {
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Subtracting DateTimes ignores Kind, so a local DateTime is counted as if it were
            // UTC.
            return (long)(dateTime - dtStart).TotalSeconds;
        }

        public static DateTime UnixTimeStampToDateTime(long timestamp, bool localtime = false)
        {
            int localTimeOffset = 0;
            if (localtime)
                localTimeOffset = 8;

            DateTime dtStart = new DateTime(1970, 1, 1, localTimeOffset, 0, 0, DateTimeKind.Utc);
            return dtStart.AddSeconds(timestamp);
        }

        /// <summary>
        /// 十六进制转时间
        /// </summary>
        public static DateTime GarvitiaTimeToDateTime(long time)
        {
            long minute = time & 0x3f;
            long hour = (time >> 6) & 0x1f;
            long day = (time >> 11) & 0x1f;
            long month = (time >> 16) & 0x0f;
            long year = ((time >> 20) & 0xff) + 1900;
            // The result has Kind Unspecified and zero seconds; fields that do not form a valid
            // date, such as day 0, make the constructor throw.
            return new DateTime((int)year,(int)month,(int)day,(int)hour,(int)minute,0);
        }

        /// <summary>
        /// 十六进制转日期，用作识别数据用
        /// </summary>
        /// <returns>年月日时分组成的长整数</returns>
        public static long GarvitiaTimeToLong(long time)
        {
            long minute = time & 0x3f;
            long hour = (time >> 6) & 0x1f;
            long day = (time >> 11) & 0x1f;
            long month = (time >> 16) & 0x0f;
            long year = ((time >> 20) & 0xff) + 1900;
            return year * 100000000 + month * 1000000 + day * 10000 + hour * 100 + minute;
        }
    }
}
