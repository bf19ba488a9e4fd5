/*
 * Turns one financial-report indicator into display text and groups such verdicts with watch
 * lists, a report date and a Security for a report view. Each indicator arrives as a title, a
 * favourable-or-not flag and a raw value string. CoreInterpretationData builds ColorText and
 * WholeText once, in its constructor, by switching on Title, so a later change to ColorText is not
 * reflected in WholeText. FinanceData is a plain holder, and its ObservableCollection members let
 * bound views see items being added or removed.
 */
using Privotec.Core;
using System;
using System.Collections.ObjectModel;

namespace DrabeTia.Glue
{
    public class CoreInterpretationData
    {
        public string Title { get; private set; }
        public bool IsAdvantage { get; private set; }
        public string Value { get; private set; }
        /// <summary>
        /// Formatted number shown in the verdict, such as a percentage. It stays null for titles
        /// whose text has no number, such as 存贷双高, 净现背离 or 审计意见.
        /// </summary>
        public string ColorText { get; set; }
        /// <summary>
        /// Full sentence for the indicator. It stays null when Title matches no case, or when 审计意见
        /// comes with a Value outside the four listed opinions.
        /// </summary>
        public string WholeText { get; private set; }
        public CoreInterpretationData(string title, bool isAdvantage, string value)
        {
            Title = title;
            IsAdvantage = isAdvantage;
            Value = value;
            // Runs last so that Title, IsAdvantage and Value are all set before the text is built.
            // This is the only call, so the texts always reflect the constructor arguments.
            UpdateInfoText();
        }

        private void UpdateInfoText()
        {
            switch (Title)
            {
                case "ROE":
                    {
                        double roePercent = Convert.ToDouble(Value);
                        // F2 rounds to two decimals and the percent sign is appended as is, so
                        // Value "15.678" gives ColorText "15.68%".
                        ColorText = roePercent.ToString("F2") + "%";
                        if (IsAdvantage)
                            WholeText = "净资产收益率ttm达到" + ColorText + "，公司经营效益较好";
                        else
                            WholeText = "净资产收益率ttm为" + ColorText + "，公司经营效益较差";
                        break;
                    }
                case "业绩":
                    {
                        if (IsAdvantage)
                        {
                            double growthRate = Convert.ToDouble(Value);
                            ColorText = growthRate.ToString("F2") + "%";
                            WholeText = "扣非净利润同比增长" + ColorText + "，企业盈利能力强";
                        }
                        else
                        {
                            double deductProfit = Convert.ToDouble(Value);
                            // An unfavourable result shows the amount scaled by its magnitude,
                            // negatives included: -250000000 becomes "-2.50亿", 35000 becomes
                            // "3.50万", and 5000 stays "5000.00".
                            if (deductProfit >= 100000000 || deductProfit <= -100000000)
                            {
                                double deductProfitBillion = deductProfit / 100000000;
                                ColorText = deductProfitBillion.ToString("F2") + "亿";
                            }
                            else if (deductProfit >= 10000 || deductProfit <= -10000)
                            {
                                double deductProfitTenThousand = deductProfit / 10000;
                                ColorText = deductProfitTenThousand.ToString("F2") + "万";
                            }
                            else
                            {
                                ColorText = deductProfit.ToString("F2");
                            }

                            WholeText = "扣非净利润为" + ColorText + "元，企业盈利能力不佳";
                        }
                        break;
                    }
                case "营收":
                    {
                        double revenueGrowth = Convert.ToDouble(Value);
                        ColorText = revenueGrowth.ToString("F2") + "%";
                        // Both sentences reuse the same ColorText, so any sign shown comes from
                        // Value itself and is not added by the text.
                        WholeText = IsAdvantage ? "营业收入同比增长" + ColorText + "，企业在市场中扩张能力强" : "营业收入下降" + ColorText + "，企业发展态势不佳";
                    }
                    break;
                case "毛利率":
                    {
                        // No number is shown for this case: Value is not read and ColorText stays
                        // null.
                        WholeText = IsAdvantage ? "毛利率持续增高，企业获利能力强" : "毛利率持续提升，存货周转率却持续下降，有点异常";
                        break;
                    }
                case "审计意见":
                    // Only four exact opinion strings produce text, and any other Value leaves
                    // WholeText null.
                    switch (Value)
                    {
                        case "带强调事项段的无保留意见":
                            WholeText = "带强调事项段的无保留意见";
                            break;
                        case "保留意见":
                            WholeText = "保留意见，财报有风险";
                            break;
                        case "无法表示意见":
                            WholeText = "无法表示意见，财报有风险";
                            break;
                        case "否定意见":
                            WholeText = "否定意见，危险";
                            break;
                    }
                    break;
                case "存贷双高":
                    WholeText = "公司货币资金和有息负债都很多";
                    break;
                case "净现背离":
                    WholeText = "公司账上有利润却看不到经营性现金流流入";
                    break;
                case "应收":
                    {
                        double accountsTurnoverDays = Convert.ToDouble(Value);
                        // Days are shown with two decimals and no unit in ColorText; the unit is
                        // added by the sentence.
                        ColorText = accountsTurnoverDays.ToString("F2");
                        WholeText = IsAdvantage ? "应收账款周转天数" + ColorText + "天，坏账风险低" : "应收账款周转天数" + ColorText + "天，坏账风险高";
                    }
                    break;
                case "存货周转":
                    {
                        double inventoryTurnoverDays = Convert.ToDouble(Value);
                        ColorText = inventoryTurnoverDays.ToString("F2");
                        WholeText = IsAdvantage ? "存货周转天数" + ColorText + "天，存货变现速度快" : "存货周转天数" + ColorText + "天，有库存量过高的风险";
                    }
                    break;
                case "负债":
                    {
                        // Both branches format Value identically as a percentage; IsAdvantage only
                        // picks which sentence wraps it.
                        if (IsAdvantage)
                        {
                            double debtToAsset = Convert.ToDouble(Value);
                            ColorText = debtToAsset.ToString("F2") + "%";
                            WholeText = "资产负债率为" + ColorText + "，债务偿付压力小";
                        }
                        else
                        {
                            double debtToAsset = Convert.ToDouble(Value);
                            ColorText = debtToAsset.ToString("F2") + "%";
                            WholeText = "有息负债占总资产达到" + ColorText + "，存量债务高，偿付压力大";
                        }
                    }
                    break;
                case "商誉":
                    {
                        // IsAdvantage is not consulted here, so the same warning sentence is built
                        // either way.
                        double goodwillToEquity = Convert.ToDouble(Value);
                        ColorText = goodwillToEquity.ToString("F2") + "%";
                        WholeText = "商誉占所有者权益比例为" + ColorText + "，一旦减值，将对业绩产生影响";
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Nothing here fills or checks these members, so each collection stays null until it is
    /// assigned.
    /// </summary>
    public class FinanceData
    {
        public ObservableCollection<CoreInterpretationData> CoreInterpretations { get; set; }
        public ObservableCollection<SecurityWatchData> ProfitList { get; set; }
        public ObservableCollection<SecurityWatchData> DebtList { get; set; }
        public ObservableCollection<SecurityWatchData> CashList { get; set; }
        public ObservableCollection<SecurityWatchData> StandardList { get; set; }

        public string ReportDate { get; set; }
        public Security Security { get; set; }
    }
}
