/*
 * String keys for navigation pages, grouped into three levels by class: top-level pages, futures
 * sub-pages, and pages for single overseas exchanges. Each value is spelled exactly like its field
 * name, case included. The fields are static readonly rather than const, so they can't serve as
 * switch case labels or attribute arguments, and other assemblies read them at run time.
 */
namespace DrabeTia.Page
{
    public static class FirstPageNamekeys
    {
        public static readonly string FavouritesPage = "FavouritesPage";
        public static readonly string ChineseMarketPage = "ChineseMarketPage";
        public static readonly string FuturesPage = "FuturesPage";
    }
    /// <summary>
    /// Keys for the second level, each ending in "Page".
    /// </summary>
    public static class SecondPageNamekeys
    {
        public static readonly string FullFuturesPage = "FullFuturesPage";
        public static readonly string ZhuLiPage = "ZhuLiPage";
        public static readonly string HangYeFuturesPage = "HangYeFuturesPage";
        public static readonly string ZhongJingFuturesPage = "ZhongJingFuturesPage";
        public static readonly string ShangQiFuturesPage = "ShangQiFuturesPage";
        public static readonly string DaShangFuturesPage = "DaShangFuturesPage";
        public static readonly string ZhengShangFuturesPage = "ZhengShangFuturesPage";
        public static readonly string ShangNengFuturesPage = "ShangNengFuturesPage";
        public static readonly string GuangZhouFuturesPage = "GuangZhouFuturesPage";
        public static readonly string NightFuturesPage = "NightFuturesPage";
        public static readonly string ForeignFuturesPage = "ForeignFuturesPage";
        public static readonly string ShangHaiGoldPage = "ShangHaiGoldPage";
    }
    /// <summary>
    /// Keys for the third level. Each starts with "TrdPage_", followed by a city and an exchange,
    /// such as Chicago_CME. TrdPage_foreign_futures is the exception to that pattern.
    /// </summary>
    public static class ThridPageNamekeys
    {
        public static readonly string TrdPage_foreign_futures = "TrdPage_foreign_futures";
        public static readonly string TrdPage_Chicago_CME = "TrdPage_Chicago_CME";
        public static readonly string TrdPage_NewYork_Nymex = "TrdPage_NewYork_Nymex";
        public static readonly string TrdPage_NewYork_Comex = "TrdPage_NewYork_Comex";
        public static readonly string TrdPage_Chicago_Cbot = "TrdPage_Chicago_Cbot";
        public static readonly string TrdPage_NewYork_Ice = "TrdPage_NewYork_Ice";
        public static readonly string TrdPage_London_Ice = "TrdPage_London_Ice";
        public static readonly string TrdPage_Singapore_Sgx = "TrdPage_Singapore_Sgx";
        public static readonly string TrdPage_Malaysia_Bmd = "TrdPage_Malaysia_Bmd";
    }
}
