namespace Privotec.Core
{
    /// <summary>Per-security settings of the quote collection: price decimals, the local time zone.</summary>
    public static class collection_profile
    {
        /// <summary>Decimals of a price: 3 for funds, bonds, Shanghai B shares and Hong Kong, 4 for
        /// exchange rates, 2 otherwise.</summary>
        public static uint GetCodeDecimal(Security security)
        {
            var market = security?.Market;
            if (Market.IsNullOrBad(market))
                return 2;
            if (market.IsOneOf(Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange, Markets.RegularForeignExChange))
                return 4;
            if (market.IsOneOfFund() || market.IsOneofBonds() || market == Markets.ShanghaiStockB || market.IsOneOfHongkong() || market.IsOption())
                return 3;
            return 2;
        }

        /// <summary>The local zone as ConvertTimeArg counts zones: seconds west of UTC (UTC+8 is -28800).</summary>
        public static int GetTimeZone() => -(int)TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds;

        public static bool GetIsDaylights() => TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);

        /// <summary>Whether the security trades in the futures market the block stands for.</summary>
        public static bool is_security_belong_future(Security security, Block block)
            => security is not null && block is not null && security.Market.IsFutureOrSpot()
               && (block == Blocks.country_futures ? !security.Market.IsOneOf(Markets.ForeignFutures, Markets.SpecialFutures, Markets.UNXF, Markets.UCXF, Markets.UMEF, Markets.LondonIce)
                   : block == Blocks.foreign_futures ? security.Market.IsOneOf(Markets.ForeignFutures, Markets.SpecialFutures, Markets.UNXF, Markets.UCXF, Markets.UMEF, Markets.LondonIce)
                   : true);
    }

    /// <summary>The index securities charts relate a stock to.</summary>
    public static class releated_securites
    {
        public static readonly Security sh_index = new("USHI1A0001");
        public static readonly Security sh_old_index = new("USHI000001");
        public static readonly Security sh_kc50_index = new("USHI000688");
        public static readonly Security sz_index = new("USZI399001");
        public static readonly Security sz_small_market = new("USZI399005");
        public static readonly Security sz_cyb_market = new("USZI399006");
    }
}
