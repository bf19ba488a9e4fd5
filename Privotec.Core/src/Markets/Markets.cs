namespace Privotec.Core
{
    /// <summary>Every market the terminal names. Sub-boards name the main market they belong to.</summary>
    public static class Markets
    {
        private static readonly List<Market> all = new();

        private static Market M(string id, int oldId, string name, uint unit = 1, string parent = null)
        {
            var market = Market.Register(id, oldId, name, unit, parent);
            all.Add(market);
            return market;
        }

        // Shanghai
        public static readonly Market ShanghaiIndex = M("USHI", 16, "上证指数", 100);
        public static readonly Market ShanghaiStockA = M("USHA", 17, "上证A股", 100);
        public static readonly Market ShanghaiStockB = M("USHB", 18, "上证B股", 100);
        public static readonly Market ShanghaiBond = M("USHD", 19, "上证债券", 10);
        public static readonly Market ShanghaiFund = M("USHJ", 20, "上证基金", 100);
        public static readonly Market ShanghaiRisk = M("USHT", 21, "上证风险警示", 100, "USHA");
        public static readonly Market ShanghaiCDR = M("USHC", 22, "上证CDR", 100, "USHA");
        public static readonly Market StockOff = M("USHP", 23, "上证退市整理", 100, "USHA");
        // Shenzhen
        public static readonly Market ShenzhenIndex = M("USZI", 32, "深证指数", 100);
        public static readonly Market ShenzhenStockA = M("USZA", 33, "深证A股", 100);
        public static readonly Market ShenzhenStockB = M("USZB", 34, "深证B股", 100);
        public static readonly Market ShenzhenBond = M("USZD", 35, "深证债券", 10);
        public static readonly Market ShenzhenFund = M("USZJ", 36, "深证基金", 100);
        public static readonly Market QuitArrange = M("USZP", 37, "深证退市整理", 100, "USZA");
        public static readonly Market ShenzhenCDR = M("USZC", 38, "深证CDR", 100, "USZA");
        public static readonly Market USZH = M("USZH", 39, "深证风险警示", 100, "USZA");
        // New third board and Beijing
        public static readonly Market NewThreeBoardA = M("USTA", 40, "三板A", 100);
        public static readonly Market NewThreeBoardB = M("USTB", 41, "三板B", 100);
        public static readonly Market NewThreeBoardT = M("USTT", 42, "三板转让", 100);
        public static readonly Market NewThreeBoardIndex = M("USTI", 43, "三板指数", 100);
        public static readonly Market USTM = M("USTM", 44, "北证A股", 100);
        // Index providers
        public static readonly Market UZZI = M("UZZI", 48, "中证指数", 100);
        public static readonly Market JalsavanIndex = M("URFI", 49, "行业指数", 100);
        public static readonly Market JalsavanTreeIndustry = M("URFT", 50, "行业板块", 100);
        public static readonly Market ShenWanIndex = M("USWI", 51, "申万指数", 100);
        public static readonly Market HongkongJalsavanIndex = M("URFH", 52, "港股行业指数");
        public static readonly Market OtcFund = M("UOFF", 53, "场外基金");
        // Hong Kong
        public static readonly Market HongkongStock = M("UHKM", 177, "港股主板");
        public static readonly Market HongkongStockG = M("UHKG", 178, "港股创业板");
        public static readonly Market HongkongStockP = M("UHKP", 179, "港股暗盘", 1, "UHKM");
        public static readonly Market HongkongIndex = M("UHKI", 180, "港股指数");
        public static readonly Market HongkongFund = M("UHKJ", 181, "港股基金");
        public static readonly Market HongkongW = M("UHKW", 182, "港股窝轮", 1, "UHKM");
        public static readonly Market HongkongD = M("UHKD", 183, "港股牛熊证", 1, "UHKM");
        public static readonly Market HongkongB = M("UHKB", 184, "港股债券");
        public static readonly Market USKM = M("USKM", 185, "沪港通主板", 1, "UHKM");
        public static readonly Market USKG = M("USKG", 186, "沪港通创业板", 1, "UHKG");
        public static readonly Market USKI = M("USKI", 187, "沪港通指数", 1, "UHKI");
        public static readonly Market USKT = M("USKT", 188, "沪港通其他", 1, "UHKM");
        public static readonly Market UZKM = M("UZKM", 189, "深港通主板", 1, "UHKM");
        public static readonly Market UZKT = M("UZKT", 190, "深港通其他", 1, "UHKM");
        public static readonly Market UZKI = M("UZKI", 191, "深港通指数", 1, "UHKI");
        public static readonly Market HongKongFutures = M("UHFF", 192, "港股期货");
        public static readonly Market HongKongFuturesIndex = M("UHFI", 193, "港股指数期货");
        public static readonly Market HongKongFuturesStock = M("UHFS", 194, "港股股票期货");
        public static readonly Market HongKongFuturesInterestRate = M("UHFR", 195, "港股利率期货");
        public static readonly Market HongKongFuturesOtherMarket = M("UHFO", 196, "港股其他期货");
        // United States
        public static readonly Market UsaNyse = M("UNYN", 160, "纽约证券交易所");
        public static readonly Market UsaAmes = M("UNYA", 161, "美国证券交易所");
        public static readonly Market UsaUnyc = M("UNYC", 162, "纽约其他");
        public static readonly Market UsaUNYP = M("UNYP", 163, "纽约优先股");
        public static readonly Market UsaNasdaqQ = M("UNQQ", 164, "纳斯达克全球精选");
        public static readonly Market UsaNasdaqS = M("UNQS", 165, "纳斯达克资本市场");
        public static readonly Market UsaUnqi = M("UNQI", 166, "纳斯达克指数");
        public static readonly Market UsaUnqb = M("UNQB", 167, "纳斯达克其他");
        public static readonly Market UsaUnqp = M("UNQP", 168, "纳斯达克优先股");
        public static readonly Market UsaUnqe = M("UNQE", 169, "纳斯达克ETF");
        public static readonly Market UsaUusi = M("UUSI", 170, "美股指数");
        public static readonly Market UsaBatsNyse = M("UBNY", 171, "BATS纽约");
        public static readonly Market UsaBatsNsdq = M("UBNQ", 172, "BATS纳斯达克");
        public static readonly Market UsaIndex = M("UUSX", 173, "美国指数");
        // China futures, options and spot
        public static readonly Market IndexFuture = M("UIFF", 112, "中金所期货");
        public static readonly Market ShangHaiFutures = M("USFF", 113, "上海期货");
        public static readonly Market DaLianFutures = M("UDFF", 114, "大连期货");
        public static readonly Market ZhengZhouFutures = M("UZFF", 115, "郑州期货");
        public static readonly Market GuangZhouFutures = M("UGFF", 116, "广州期货");
        public static readonly Market YYLXFuture = M("UYLF", 117, "易盛农产品");
        public static readonly Market UCTF = M("UCTF", 118, "上海能源");
        public static readonly Market IndexOption = M("UIFO", 120, "中金所期权");
        public static readonly Market SHANGFOption = M("USHO", 121, "上证ETF期权");
        public static readonly Market SHENFOption = M("USZO", 122, "深证ETF期权");
        public static readonly Market SHOption = M("USFO", 123, "上海期货期权");
        public static readonly Market DLOption = M("UDFO", 124, "大连期货期权");
        public static readonly Market ZZOption = M("UZFO", 125, "郑州期货期权");
        public static readonly Market GZOption = M("UGFO", 126, "广州期货期权");
        public static readonly Market ShangHaiGold = M("USGE", 127, "上海黄金");
        public static readonly Market PreciousMetal = M("UPME", 128, "贵金属");
        // Foreign futures and exchange
        public static readonly Market ForeignFutures = M("UWFF", 130, "外盘期货");
        public static readonly Market SpecialFutures = M("UWSF", 131, "特种期货");
        public static readonly Market UNXF = M("UNXF", 132, "芝加哥交易所");
        public static readonly Market UCXF = M("UCXF", 133, "新加坡交易所");
        public static readonly Market UMEF = M("UMEF", 134, "纽约商品交易所");
        public static readonly Market LondonIce = M("ULIF", 135, "伦敦洲际交易所");
        public static readonly Market CommodityIndex = M("UCMI", 136, "大宗商品指数");
        public static readonly Market BasicForeignExchange = M("UFXB", 140, "基本汇率");
        public static readonly Market CrossForeignExchange = M("UFXC", 141, "交叉汇率");
        public static readonly Market ReverseForeignExchange = M("UFXR", 142, "反向汇率");
        public static readonly Market RegularForeignExChange = M("UFXG", 143, "常规汇率");
        public static readonly Market UKQBYG = M("UKQBYG", 150, "英国");

        // The same markets under their ids
        public static readonly Market USHA = ShanghaiStockA, USHI = ShanghaiIndex, USHT = ShanghaiRisk,
            USZA = ShenzhenStockA, USZI = ShenzhenIndex, UCMI = CommodityIndex;

        public static IReadOnlyList<Market> All => all;
    }
}
