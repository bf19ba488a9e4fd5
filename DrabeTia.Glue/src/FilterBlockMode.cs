/*
 * Holds a board filter choice and a listed-days count, starting at None with one day.
 */
namespace DrabeTia.Glue;

public class FilterBlockMode
{
    public FilterBlockEnum FilterBlock { get; set; }

    public int ListedDays { get; set; }
        
    public FilterBlockMode()
    {
        FilterBlock = FilterBlockEnum.None;
        ListedDays= 1;
    }

    public FilterBlockMode(FilterBlockEnum filterBlock, int days)
    {
        FilterBlock = filterBlock;
        ListedDays = days;
    }
    /// <summary>
    /// 数据清除
    /// </summary>
    public void ClearData()
    {
        this.FilterBlock = FilterBlockEnum.None;
        // Clearing sets ListedDays to 0, not the constructor's 1.
        this.ListedDays = 0;
    }

}
