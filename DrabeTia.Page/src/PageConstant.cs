/*
 * The indexes of the main window's pages, in the order its tab control holds them (MainWindow:
 * 自选, 个股, 沪深, 港股, 美股, 选股, 期货), under the names the callers use for them.
 */
namespace DrabeTia.Page
{
    public static class PageConstant
    {
        public enum NavigateInX
        {
            Optional,
            Quote,
            AShares,
            HK,
            USA,
            OnsiteCondition,
            Futures,
        }
    }

    /// <summary>The page indexes as MainController.NavigateTo takes them.</summary>
    public static class EPages
    {
        public const int Optional = (int)PageConstant.NavigateInX.Optional;
        public const int Quote = (int)PageConstant.NavigateInX.Quote;
    }

    public static class MainPageType
    {
        public const int QuotePage = (int)PageConstant.NavigateInX.Quote;
    }
}
