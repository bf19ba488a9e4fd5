namespace Privotec.Core
{
    /// <summary>The kinds of market callers ask about, computed from the market ids.</summary>
    public static class MarketTypeExtension
    {
        private static HashSet<Market> Set(params Market[] markets) => new(markets);

        private static readonly HashSet<Market> hongkong = Set(Markets.HongkongStock, Markets.HongkongStockG, Markets.HongkongStockP,
            Markets.HongkongIndex, Markets.HongkongFund, Markets.HongkongW, Markets.HongkongD, Markets.HongkongB,
            Markets.HongkongJalsavanIndex, Markets.USKM, Markets.USKG, Markets.USKI, Markets.USKT, Markets.UZKM, Markets.UZKT, Markets.UZKI);
        private static readonly HashSet<Market> usa = Set(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaUnyc, Markets.UsaUNYP,
            Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaUnqi, Markets.UsaUnqb, Markets.UsaUnqp, Markets.UsaUnqe,
            Markets.UsaUusi, Markets.UsaBatsNyse, Markets.UsaBatsNsdq, Markets.UsaIndex);
        private static readonly HashSet<Market> stockB = Set(Markets.ShanghaiStockB, Markets.ShenzhenStockB);
        private static readonly HashSet<Market> bonds = Set(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.HongkongB);
        private static readonly HashSet<Market> funds = Set(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.HongkongFund, Markets.OtcFund);
        private static readonly HashSet<Market> forex = Set(Markets.BasicForeignExchange, Markets.CrossForeignExchange,
            Markets.ReverseForeignExchange, Markets.RegularForeignExChange);
        private static readonly HashSet<Market> foreignIndexes = Set(Markets.UsaUusi, Markets.UsaIndex, Markets.CommodityIndex);
        private static readonly HashSet<Market> commodityFutures = Set(Markets.ShangHaiFutures, Markets.DaLianFutures,
            Markets.ZhengZhouFutures, Markets.GuangZhouFutures, Markets.YYLXFuture, Markets.UCTF);
        private static readonly HashSet<Market> futures = Set(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures,
            Markets.ZhengZhouFutures, Markets.GuangZhouFutures, Markets.YYLXFuture, Markets.UCTF, Markets.ForeignFutures,
            Markets.SpecialFutures, Markets.UNXF, Markets.UCXF, Markets.UMEF, Markets.LondonIce, Markets.HongKongFutures,
            Markets.HongKongFuturesIndex, Markets.HongKongFuturesStock, Markets.HongKongFuturesInterestRate,
            Markets.HongKongFuturesOtherMarket);
        private static readonly HashSet<Market> options = Set(Markets.IndexOption, Markets.SHANGFOption, Markets.SHENFOption,
            Markets.SHOption, Markets.DLOption, Markets.ZZOption, Markets.GZOption);
        private static readonly HashSet<Market> spot = Set(Markets.ShangHaiGold, Markets.PreciousMetal);
        private static readonly HashSet<Market> indexes = Set(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.UZZI,
            Markets.NewThreeBoardIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.ShenWanIndex,
            Markets.HongkongIndex, Markets.HongkongJalsavanIndex, Markets.USKI, Markets.UZKI, Markets.UsaUusi, Markets.UsaIndex,
            Markets.CommodityIndex);

        public static bool IsNullOrBad(this Market market) => Market.IsNullOrBad(market);
        public static bool IsOneOf(this Market market, params Market[] markets) => market is not null && markets.Contains(market);
        public static bool IsNotOneOf(this Market market, params Market[] markets) => !market.IsOneOf(markets);

        /// <summary>The Shanghai and Shenzhen A-share markets with their sub-boards.</summary>
        public static bool IsOneOfShanghaiShenzhenStockA(this Market market)
            => !Market.IsNullOrBad(market) && market.ParentMarket.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA);
        public static bool IsOneOfStockB(this Market market) => market is not null && stockB.Contains(market);
        public static bool IsOneOfHuShenAB(this Market market) => market.IsOneOfShanghaiShenzhenStockA() || market.IsOneOfStockB();
        public static bool IsOneOfHongkong(this Market market) => market is not null && hongkong.Contains(market);
        public static bool IsOneOfUsa(this Market market) => market is not null && usa.Contains(market);
        public static bool IsOneofBonds(this Market market) => market is not null && bonds.Contains(market);
        public static bool IsOneOfFund(this Market market) => market is not null && funds.Contains(market);
        /// <summary>Foreign exchange and the foreign indexes: no volume, no chips.</summary>
        public static bool IsOneOfForeign(this Market market) => market is not null && (forex.Contains(market) || foreignIndexes.Contains(market));
        public static bool IsOption(this Market market) => market is not null && options.Contains(market);
        public static bool IsSpot(this Market market) => market is not null && spot.Contains(market);
        public static bool IsFutureOrSpot(this Market market) => market is not null && (futures.Contains(market) || spot.Contains(market));
        /// <summary>Futures and spot compare with the previous settlement, not the previous close.</summary>
        public static bool IsCalRisePercentByPreSettle(this Market market) => market.IsFutureOrSpot();
        /// <summary>Only the Shanghai and Shenzhen indexes have a lead index line.</summary>
        public static bool CanSupportLeadIndex(this Market market) => market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex);
        /// <summary>Indexes and exchange rates have no order book.</summary>
        public static bool ShouldHiddenFiveQuotation(this Market market) => market is not null && (indexes.Contains(market) || forex.Contains(market));
        public static bool IsUnSupportF10(this Market market)
            => market is null || forex.Contains(market) || foreignIndexes.Contains(market) || options.Contains(market) || spot.Contains(market)
               || market.IsOneOf(Markets.ForeignFutures, Markets.SpecialFutures, Markets.UNXF, Markets.UCXF, Markets.UMEF, Markets.LondonIce, Markets.UKQBYG);

        /// <summary>Securities of the domestic commodity futures exchanges.</summary>
        public static bool IsQzxFuture(this Security security) => security is not null && commodityFutures.Contains(security.Market);
        /// <summary>Exchange-traded stocks, funds and bonds of Shanghai, Shenzhen and Hong Kong open with a call auction.</summary>
        public static bool IsAuctionSupported(this Security security)
            => security is not null && (security.Market.IsOneOfHuShenAB() || security.Market.IsOneOfFund() || security.Market.IsOneofBonds()
               || security.Market.IsOneOf(Markets.HongkongStock, Markets.HongkongStockG));
        /// <summary>The main index of the security's exchange, which interval statistics compare it with:
        /// ChiNext stocks take the ChiNext index; securities outside Shanghai and Shenzhen stay as they are.</summary>
        public static Security GetReleatedMarketSecurity(this Security security)
        {
            if (Security.IsNullOrBad(security))
                return security;
            var id = security.Market.ToString();
            if (id.StartsWith("USH", StringComparison.Ordinal))
                return releated_securites.sh_index;
            if (id.StartsWith("USZ", StringComparison.Ordinal))
                return security.Code.ToString().StartsWith("30", StringComparison.Ordinal) ? releated_securites.sz_cyb_market : releated_securites.sz_index;
            return security;
        }

        public static bool IsOtcFund(this Security security) => security is not null && security.Market == Markets.OtcFund;
    }
}
