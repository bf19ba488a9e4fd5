/*
 * Helpers over arrays of trading-session bounds stored as start and end pairs. They count the
 * minutes a trading day spans, map a minute index back to a time, and pick month-boundary dates by
 * index. An array of odd length throws DataException.
 */
using System;
using System.Data;

namespace Privotec.Util
{
  public static class DateTimeExtension
  {
    /// <summary>
    /// 返回一个日期区间里景向以分钟计算的分钟数
    /// </summary>
    public static double TotalMinutes(this DateTime[] dateArray)
    {
      // A null array returns 0 minutes instead of throwing.
      if (dateArray == null) return 0;
      if (dateArray.Length % 2 != 0) throw new DataException("DateTimeArray Invalid");
      var sessionNum = dateArray.Length / 2;
      // Starts at one minute per session boundary, and each later session that starts on a half
      // hour adds one more. Example: 9:30–11:30 and 13:00–15:00 give 1 + 120 + 1 + 120 = 242.
      double minutes = sessionNum - 1;
      for (int i = 0; i < sessionNum; i++)
      {
        if (i >= 1 && dateArray[i * 2].Minute % 30 == 0)
          minutes++;
        minutes += dateArray[i * 2 + 1].Subtract(dateArray[i * 2]).TotalMinutes;
      }
      return minutes;
    }

    /// <summary>
    /// 获得一个以1分钟计算的索引的日期
    /// </summary>
    public static DateTime GetDateTimeByMinuteIndex(this DateTime[] dateArray, double index)
    {
      DateTime result;
      if (dateArray.Length % 2 != 0) throw new DataException("DateTimeArray Invalid");
      var sessionNum = dateArray.Length / 2;
      result = dateArray[0];
      for (int i = 0; i < sessionNum; i++)
      {
        result = dateArray[i * 2];
        // Session starts are rounded down to a multiple of 5 minutes before the span is measured.
        if (result.Minute % 5 != 0)
          result = result.AddMinutes(-result.Minute % 5);
        var tmpMin = dateArray[i * 2 + 1].Subtract(result).TotalMinutes;
        if (index <= tmpMin)
        {
          result = result.AddMinutes(index);
          break;
        }
        // Example with the sessions above and index 130: 130 is more than 120, 13:00 starts on a
        // half hour so the index becomes 129, and subtracting 120 leaves 9, giving 13:09. An index
        // past the end returns the end of the last session.
        if (i < sessionNum - 1 && dateArray[2 * (i + 1)].Minute % 30 == 0)
          index--;
        result = result.AddMinutes(tmpMin);
        index -= tmpMin;
      }
      return result;
    }

    /// <summary>
    /// 获得一个以按多少天计算的索引的日期
    /// </summary>
    public static DateTime GetDateTimeByDayIndex(this DateTime[] dateArray, double index)
    {
      // The index is truncated. Index 1 always returns dateArray[1]; indices 2 up to Length-1
      // return the date only when its month differs from the previous entry; every other case
      // returns DateTime.MaxValue.
      var newIndex = (int)index;
      if (newIndex == 1)
        return dateArray[newIndex];
      else if (newIndex > 1 && newIndex < dateArray.Length)
      {
        if (dateArray[newIndex - 1].Month == dateArray[newIndex].Month)
          return DateTime.MaxValue;
        else
          return dateArray[newIndex];
      }
      else
        return DateTime.MaxValue;
    }
  }
}
