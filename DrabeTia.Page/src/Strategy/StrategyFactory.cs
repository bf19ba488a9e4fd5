/*
 * Maps a page's Identity text, or a security's Market and period, to the strategy objects used by
 * the crosshair popup, key-data list, financial popup, moving averages and interval statistics.
 * The class holds no state of its own. The page-keyed methods switch on the exact Identity string
 * and return null for any value they do not list. The market-keyed methods test groups of markets
 * in order, so the first group that matches decides the result.
 */
using Avalonia.Metadata;
using Privotec.Core;
using DrabeTia.Glue;
using System;

namespace DrabeTia.Page.Strategy
{
    static class StrategyFactory
    {
        /// <summary>
        /// 第16个版本修改：创建十字线的时候，封装成策略
        /// 修改非常简单只是封装了调用方式，各个设置的数据保持最初的处理
        /// </summary>
        public static IPageStrategy CreateCrossLineMask(SecurityPageInfo pageinfo)
        {
            // Identity is matched as exact text, so a value such as "01" or one with spaces falls
            // through every case and the method returns null.
            var TabName = pageinfo.Identity;
            IPageStrategy iss = null;
            switch (TabName)
            {
                case "0":
                case "3":
                case "8":
                    // Identities "0", "3" and "8" share one strategy type, and each call builds a
                    // new instance, so nothing carries over between pages.
                    iss = new PageStrategyRest();
                    break;

                case "1":
                case "2":
                case "9":
                case "10":
                case "11":
                    iss = new PageStrategyHS();
                    break;

                case "4":
                    iss = new PageStrategyTHSI();
                    break;

                case "5":
                    // Identities "5" and "7" both use PageStrategyHSI and differ only in the
                    // constructor flag: true here, false for "7".
                    iss = new PageStrategyHSI(true);
                    break;

                case "6":
                    // Identity "6" gets the popup without an average price, while
                    // CreateImportantDataStrategy still gives "6" the shared rest strategy.
                    iss = new PageStrategyWithoutAverageRest();
                    break;

                case "7":
                    iss = new PageStrategyHSI(false);
                    break;

                case "12":
                    iss = new PageStrategyFuture();
                    break;
                case "13":
                    //外汇
                    iss = new PageStrategyForeignExchange();
                    break;
                case "14":
                    //黄金
                    iss = new PageStrategyShangHaiGold();
                    break;
            }
            // Null when the identity is not one of the listed cases.
            return iss;
        }

        /// <summary>
        /// 第13个版本添加内容：
        /// 生成重要数据列表的策略，不同的页面将会用到不同的策略
        /// </summary>
        public static IImportantDataStrategy CreateImportantDataStrategy(SecurityPageInfo pageInfo)
        {
            // The grouping here differs from the crosshair switch. For example, identity "13" gets
            // ImportantDataStrategyRest here but PageStrategyForeignExchange there, and "2" and
            // "11" are split from "1".
            var TabName = pageInfo.Identity;
            IImportantDataStrategy iss = null;
            switch (TabName)
            {
                case "0":
                case "3":
                case "6":
                case "8":
                case "13":
                    //外汇
                    iss = new ImportantDataStrategyRest();
                    break;
                case "1":
                    iss = new ImportantDataStrategyHS();
                    break;
                case "2":
                case "11":
                    iss = new ImportantDataStrategyHK();
                    break;

                case "4":
                    iss = new ImportantDataStrategyTHSI();
                    break;

                case "5":
                case "7":
                    iss = new ImportantDataStrategyHSI();
                    break;
                case "9":
                    iss = new ImportantDataStrategyFund();
                    break;
                case "10":
                    iss = new ImportantDataStrategyBond();
                    break;

                case "12":
                    iss = new ImportantDataStrategyFuture();
                    break;
                case "14":
                    //黄金       
                    iss = new ImportantDataStrategyShangHaiGold(); 
                    break;
            }
            // Null when no case matches.
            return iss;
        }

        /// <summary>
        /// 创建财务数据浮窗处理
        /// </summary>
        public static IFinanceStrategy CreateFinanceDataStrategy(SecurityPageInfo pageInfo)
        {
            // Only identities "1", "2" and "11" have a financial popup strategy, so every other
            // page receives null.
            var TabName = pageInfo.Identity;
            IFinanceStrategy iss = null;
            switch (TabName)
            {
                case "1":// 沪市
                    iss = new FinanceDataStrategyHS();
                    break;
                case "2":// 港股
                case "11":// 恒生主板指数成分股
                    iss = new FinanceDataStrategyHK();
                    break;
            }
            return iss;
        }

        /// <summary>
        /// 创建均线处理
        /// </summary>
        public static IAverageStrategy CreateAverageStrategy(Security security)
        {
            // Groups are tested from top to bottom and the first match wins. A market in the first
            // list, such as UZZI, gets NoneAverageStrategy without any further test.
            var TabName = security.Market;
            IAverageStrategy iss = null;
            if (TabName.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex, Markets.JalsavanTreeIndustry,
                Markets.ShenWanIndex, Markets.BasicForeignExchange, Markets.ReverseForeignExchange,
                Markets.CrossForeignExchange, Markets.UZZI))
            {
                iss = new NoneAverageStrategy();
            }
            else if (TabName.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                iss = new LeadStrategy();
            }
            else if (TabName.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                iss = new AverageStrategyHKI();
            }
            else if (TabName.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures))
            {
                iss = new AverageStrategyChinaFutures();
            }
            else if (TabName.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond))
            {
                iss = new AverageStrategyBond();
            }
            else if (TabName.IsOneOf(Markets.DLOption, Markets.SHANGFOption, Markets.SHOption, Markets.ZZOption,
                Markets.IndexOption, Markets.SHENFOption))
            {
                iss = new AverageStrategyOption();
            }
            else if (TabName.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures))
            {
                iss = new AverageStrategyDalianZhengzhouFutures();
            }
            else if (TabName.IsOneOf(Markets.ForeignFutures, Markets.LondonIce, Markets.SpecialFutures,
                Markets.HongKongFutures, Markets.HongKongFuturesStock, Markets.HongKongFuturesIndex,
                Markets.HongKongFuturesInterestRate, Markets.HongKongFuturesOtherMarket))
            {
                iss = new AverageStrategyForeign();
            }
            else if (TabName.IsOneOf(Markets.CommodityIndex, Markets.HongkongJalsavanIndex))
            {
                iss = new AverageStrategyCommodityIndex();
            }
            else if (TabName.IsOneOf(Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS, Markets.UsaNyse, Markets.UsaUnyc))
            {
                // Only the USA branch passes the security itself into its strategy; every other
                // branch builds its strategy without arguments.
                iss = new AverageStrategyUSA(security);
            }
            else
            {
                // Any market outside the listed groups falls back here, so this method never
                // returns null.
                iss = new AverageStrategyRest();
            }
            return iss;
        }

        /// <summary>
        /// 第10个版本添加内容：
        /// 浮窗折线图统计图生成策略，在十字线生成代理中调用
        /// </summary>
        public static IIntervalStatisticsStrategy CreateIntervalStatisticsStrategy(Security security, PeriodType type)
        {
            // 分时
            if (type == PeriodType.Trend)
            {
                // On trend pages, four exact security strings are tested before any market check,
                // so those securities get the main index strategy whatever group their market is
                // in.
                var securityStrA = security.ToString();
                if (securityStrA.Equals("USHI1A0001") || securityStrA.Equals("USZI399001")
                    || securityStrA.Equals("USZI399006") || securityStrA.Equals("USZI399005"))
                {
                    return TrendIndexIntervalStrategyMainHS.Instance;
                }
                else if (security.Market.IsOneOf(Markets.USZA, Markets.USHA))
                {
                    return AllIntervalStrategyHSA.Instance;
                }
                else
                {
                    return TrendIntervalStrategyComman.Instance;
                }
            }
            else
            {
                // A Day period on USHI, USZI or UZZI returns the day-line index strategy. Other
                // periods fall through: for example, USHI with any non-day period misses the
                // USZA/USHA test and ends at KLineIndexIntervalStrategyCommon.
                if (type == PeriodType.Day)
                {
                    // 日K 指数
                    if (security.Market.IsOneOf(Markets.USHI, Markets.USZI, Markets.UZZI))
                    {
                        return DayLineIndexIntervalStrategyHSA.Instance;
                    }
                }

                // USZA and USHA securities get AllIntervalStrategyHSA for every non-trend period,
                // the same result the trend branch gives them.
                if (security.Market.IsOneOf(Markets.USZA, Markets.USHA))
                {
                    return AllIntervalStrategyHSA.Instance;
                }
                else if (security.Market.IsOneOf(Markets.USHI, Markets.JalsavanIndex, Markets.USZI, Markets.UZZI, Markets.UZKI, Markets.UsaUusi, Markets.UCMI))
                {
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
