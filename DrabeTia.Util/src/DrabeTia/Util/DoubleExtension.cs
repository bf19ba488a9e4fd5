/*
 * Extension checks that mark a double as unusable when it is NaN or exactly double.MaxValue or
 * double.MinValue.
 */
namespace DrabeTia.Util
{
  public static class DoubleExtension
  {
    /// <summary>
    /// 检测Double是否有效
    /// </summary>
    public static bool IsWrong(this double value)
    {
      return double.IsNaN(value) || IsMaxOrMin(value);
    }

    public static bool IsMaxOrMin(this double value)
    {
      return (double.MaxValue).Equals(value) || (double.MinValue).Equals(value);
    }
  }
}
