/*
 * Refresh slice counts for each watch list, bound from DataCenter:RefreshSlice; the built-in
 * defaults supply only SelfWatchList.
 */
namespace Privotec.Util
{
    /// <summary>
    /// 数据刷新截段数
    /// </summary>
    public class RefreshSliceOptions
    {
        public int SelfWatchList { get; set; }
        public int SHSZWatchList { get; set; }
        public int HKWatchList { get; set; }
        public int USAWatchList { get; set; }
    }
}
