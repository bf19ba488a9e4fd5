/*
 * Maps a security page's identity or market to the strategy objects the page uses: cross-line
 * float window, important data, finance data, average line and interval statistics. The first
 * three switch on the Identity string of SecurityPageInfo and return null for any value not
 * listed, so callers have to check the result. The average factory walks market groups in order
 * and always returns a new object. The interval factory chooses by period, then by code or market,
 * and returns the Instance member of the chosen class.
 */
using System;
using Privotec.Core;
using DrabeTia.Glue;


namespace DrabeTia.Page.Strategy
{
    internal static class StrategyFactory
    {

        /// <summary>
        /// Each call creates a new strategy with Security left unset. Identity is matched exactly
        /// as a string, so a value such as "01" yields null.
        /// </summary>
        public static IPageStrategy CreateCrossLineMask(SecurityPageInfo pageinfo)
        {
            var identity = pageinfo.Identity;
            IPageStrategy r = null;
            switch (identity)
            {
                case "0":
                case "3":
                case "8":
                    r = new PageStrategyRest();
                    break;
                case "10":
                case "11":
                case "1":
                case "2":
                case "9":
                    r = new PageStrategyHS();
                    break;
                case "4":
                    r = new PageStrategyTHSI();
                    break;
                // Identities "5" and "7" share the HSI class and differ only in whether the LX
                // average is written.
                case "5":
                    r = new PageStrategyHSI(true);
                    break;
                // Identity "6" uses the subclass whose trend window omits average_price.
                case "6":
                    r = new PageStrategyWithoutAverageRest();
                    break;
                case "7":
                    r = new PageStrategyHSI(false);
                    break;
            }

            return r;
        }

        /// <summary>
        /// The groupings differ from CreateCrossLineMask: "6" joins the default group here, "2" and
        /// "11" get the HK class, and "9" and "10" each get a class of their own.
        /// </summary>
        public static IImportantDataStrategy CreateImportantDataStrategy(SecurityPageInfo pageInfo)
        {
            var identity = pageInfo.Identity;
            IImportantDataStrategy r = null;
            switch (identity)
            {
                case "0":
                case "3":
                case "6":
                case "8":
                    r = new ImportantDataStrategyRest();
                    break;
                case "1":
                    r = new ImportantDataStrategyHS();
                    break;
                case "11":
                case "2":
                    r = new ImportantDataStrategyHK();
                    break;
                case "4":
                    r = new ImportantDataStrategyTHSI();
                    break;
                case "5":
                case "7":
                    r = new ImportantDataStrategyHSI();
                    break;
                case "9":
                    r = new ImportantDataStrategyFund();
                    break;
                case "10":
                    r = new ImportantDataStrategyBond();
                    break;
            }

            return r;
        }



        /// <summary>
        /// Only "1", "2" and "11" produce a finance strategy. Every other identity yields null.
        /// </summary>
        public static IFinanceStrategy CreateFinanceDataStrategy(SecurityPageInfo pageInfo)
        {
            var identity = pageInfo.Identity;
            IFinanceStrategy r = null;
            switch (identity)
            {
                case "1":
                    r = new FinanceDataStrategyHS();
                    break;

                case "2":
                case "11":
                    r = new FinanceDataStrategyHK();
                    break;
            }

            return r;
        }
        /// <summary>
        /// security must not be null. Groups are tested top to bottom and the first match wins.
        /// AverageStrategyRest takes all other markets, so the result is never null.
        /// </summary>
        public static IAverageStrategy CreateAverageStrategy(Security security)
        {

            var market = security.Market;
            IAverageStrategy average = null;
            if (market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex,
                    Markets.JalsavanTreeIndustry, Markets.ShenWanIndex,
                    Markets.BasicForeignExchange, Markets.ReverseForeignExchange,
                    Markets.CrossForeignExchange, Markets.UZZI))
            {
                average = new NoneAverageStrategy();
            }
            else if (market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                average = new LeadStrategy();
            }
            else if (market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                average = new AverageStrategyHKI();
            }
            else if (market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures))
            {
                average = new AverageStrategyChinaFutures();
            }
            else if (market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond))
            {
                average = new AverageStrategyBond();
            }
            else if (market.IsOneOf(Markets.DLOption, Markets.SHANGFOption, Markets.SHOption,
                             Markets.ZZOption, Markets.IndexOption, Markets.SHENFOption))
            {
                average = new AverageStrategyOption();
            }


            else if (market.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures))
            {
                average = new AverageStrategyDalianZhengzhouFutures();
            }






            else if (market.IsOneOf(Markets.ForeignFutures, Markets.LondonIce, Markets.SpecialFutures,
                         Markets.HongKongFutures, Markets.HongKongFuturesStock, Markets.HongKongFuturesIndex,
                         Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket))
            {
                average = new AverageStrategyForeign();
            }
            else if (market.IsOneOf(Markets.CommodityIndex, Markets.HongkongJalsavanIndex))
            {
                average = new AverageStrategyCommodityIndex();
            }
            else if (market.IsOneOf(Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse, Markets.UsaUnyc))
            {
                // The only average strategy built with the security itself.
                average = new AverageStrategyUSA(security);
            }

            else
            {
                average = new AverageStrategyRest();
            }

            return average;
        }

        /// <summary>
        /// 生成区间统计策略
        /// </summary>
        /// <param name="security"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IIntervalStatisticsStrategy CreateIntervalStatisticsStrategy(Security security, PeriodType type)
        {
            // The trend path checks exact codes before markets, so these four take the main-index
            // class whatever their market is.
            if (type == PeriodType.Trend)
            {
                // Compares security.ToString() with the exact, case-sensitive string.Equals.
                var identify = security.ToString();
                if (identify.Equals("USHI1A0001") || identify.Equals("USZI399001") || identify.Equals("USZI399006") || identify.Equals("USZI399005"))
                {
                    //深证成指  USZI399001 
                    //中小板综指 USZI399005
                    //创业板综指 USZI399006
                    //上证指数  USHI1A0001
                    return TrendIndexIntervalStrategyMainHS.Instance;
                }
                else if (security.Market.IsOneOf(Markets.USZA, Markets.USHA))
                {
                    // A-share markets USZA and USHA get AllIntervalStrategyHSA on every path,
                    // whether trend, day or K-line.
                    return AllIntervalStrategyHSA.Instance;
                }
                else
                {
                    return TrendIntervalStrategyComman.Instance;
                }
            }
            else if (type == PeriodType.Day)
            {
                // On the day path, index markets USHI, USZI and UZZI take the day-line index
                // class. Every market apart from these and A-shares uses the common K-line class.
                if (security.Market.IsOneOf(Markets.USHI, Markets.USZI, Markets.UZZI))
                {
                    return DayLineIndexIntervalStrategyHSA.Instance;
                }
                else if (security.Market.IsOneOf(Markets.USZA, Markets.USHA))
                {
                    return AllIntervalStrategyHSA.Instance;
                }
                else
                {
                    return KLineIndexIntervalStrategyCommon.Instance;
                }
            }
            else //KLine
            {
                // Any period other than Trend and Day ends up on this path.
                if (security.Market.IsOneOf(Markets.USZA, Markets.USHA))
                {
                    return AllIntervalStrategyHSA.Instance;
                }
                else if (security.Market.IsOneOf(Markets.USHI, Markets.JalsavanIndex, Markets.USZI, Markets.UZZI, Markets.UZKI, Markets.UsaUusi, Markets.UCMI))
                {
                    // Both remaining branches return KLineIndexIntervalStrategyCommon, so on this
                    // path only A-shares get a different class.
                    return KLineIndexIntervalStrategyCommon.Instance;
                }
                else
                {
                    return KLineIndexIntervalStrategyCommon.Instance;
                }

            }

        }
    }
}
