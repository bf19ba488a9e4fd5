/*
 * Marks a quote data record of this library (SecurityBase, TradingTrendData). Nothing calls a
 * member of it.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 数据基类
    /// </summary>
    public interface IDataBase
    {
    }
}
