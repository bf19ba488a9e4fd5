/*
 * Which securities the watch-assist (short-term alert) list shows: the whole market, the watch
 * list, or the current security. Each choice goes by several names.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 短线精灵显示范围
    /// </summary>
    public enum WatchAssistDisplayFilter
    {
        /// <summary>
        /// 全部市场
        /// </summary>
        AllMarkets,
        AllMarket = AllMarkets,
        /// <summary>
        /// 自选股
        /// </summary>
        FavoriteStocks,
        FavoriteStock = FavoriteStocks,
        Favorites = FavoriteStocks,
        SelfStock = FavoriteStocks,
        SelectStocks = FavoriteStocks,
        /// <summary>
        /// 当前个股
        /// </summary>
        CurrentStock,
        CurrentStk = CurrentStock,
        CurrentSecurity = CurrentStock,
        Security = CurrentStock,
    }
}
