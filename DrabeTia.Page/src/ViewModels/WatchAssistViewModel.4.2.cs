/*
 * Turns an unusual-movement id into what a watch list row shows. GetBrush picks a theme foreground
 * brush for the id, and GetSecurityNameBrush can replace a brush for securities in the
 * self-selected stock set. GetStringNumber turns the id's two numeric fields into text with a
 * unit, and the ChangeAmoutOrHand flag decides whether the lot count or the money amount is shown
 * for the quantity-and-amount ids. GetFirstIndex keeps a visible window of rows inside the list,
 * and a static table maps the same ids to their display names.
 */
using Avalonia.Media;
using DynamicData;
using DrabeTia.Page.Controller;
using DrabeTia.UI;
using DrabeTia.UI.Data;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DrabeTia.Page.ViewModels
{
    public partial class WatchAssistViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// 获取异动前景色
        /// </summary>
        /// <param name="unusualId">异动id</param>
        /// <returns>前景色</returns>
        private Brush GetBrush(int unusualId)
        {
            // The cases fall into three outcomes: Orange9 for one id, the rise brush for one group
            // and the fall brush for the other. Any id not listed, such as an unknown or zero id,
            // falls through to the plain security-name brush.
            switch (unusualId)
            {
                //上涨色
                case 1074269395://区间放量平
                    // This id has its own case ahead of the rise group, so it is the only listed
                    // id that gets neither the rise nor the fall colour.
                    return (Brush)Theme.Brushes[BrushKeys.Orange9];
                case 133794://拖拉机挂买
                case 133796://挂特大买（远单）
                case 133990://（主力）特大买单挂买
                case 133994://涨停板价格挂买
                case 133998://撤大买单
                case 133999://撤涨停买单
                case 592572://特大主动买
                case 592573://特大被动买
                case 1074137996://有个股涨停
                case 1074269393://区间上涨
                case 1074269396://单笔上涨
                case 1074269398://大笔买入
                case 1074269400://封涨停板
                case 1074269403://打开跌停板
                case 1074269404://急速拉升
                case 1074269423://急速拉升
                case 1074269424://急速拉升
                case 1074269425://急速拉升
                case 1074269426://急速拉升
                case 1074269427://急速拉升
                case 1074269408://逼近涨停
                case 1074269411://跌停大减
                case 1074269412://封涨停板
                case 1074269433:// 主力急入
                case 1074269435://快速上涨（30天50%10%）
                    return (Brush)Theme.Brushes[BrushKeys.DataRise];
                //下跌色
                case 133795://拖拉机挂卖
                case 133797://挂特大卖（远单）
                case 133991://（主力）特大买单挂卖
                case 133995://跌停板价格挂卖
                case 133996://撤特大买单
                case 133997://撤跌停大买单
                case 592574://	特大主动卖
                case 592575://	特大被动卖
                case 1074137997://有个股跌停
                case 1074269394://区间下跌
                case 1074269397://单笔下跌
                case 1074269399://大笔卖出
                case 1074269401://打开涨停板
                case 1074269402://封跌停板
                case 1074269405://猛烈打压
                case 1074269409://逼近跌停
                case 1074269410://涨停大减
                case 1074269422://封跌停板
                case 1074269428://猛烈打压
                case 1074269429://猛烈打压
                case 1074269430://猛烈打压
                case 1074269431://猛烈打压
                case 1074269432://猛烈打压
                case 1074269434://主力急出
                case 1074269436://猛烈下跌（30天50%-10%）
                    return (Brush)Theme.Brushes[BrushKeys.DataFall];
                default:
                    return (Brush)Theme.Brushes[BrushKeys.SecurityName];
            }
        }

        /// <summary>
        /// Returns SelfSecurityName when MainController.Instance.SelfStock contains the security,
        /// and otherwise returns valueBrush unchanged, so membership in that set takes priority
        /// over whatever colour the caller passes in.
        /// </summary>
        private Brush GetSecurityNameBrush(Privotec.Core.Security security, Brush valueBrush)
        {
            if (MainController.Instance.SelfStock.Contains(security))
            {
                return (Brush)Theme.Brushes[BrushKeys.SelfSecurityName];
            }
            return valueBrush;
        }

        /// <summary>
        /// 获取异动数值字符串
        /// </summary>
        /// <param name="unusualId">异动id</param>
        /// <param name="number">中间数值</param>
        /// <param name="price">价格</param>
        /// <returns>异动数值字符串</returns>
        private string GetStringNumber(int unusualId, double number, double price)
        {
            // These unit suffixes are appended to rounded values; the "万" suffix is only used
            // after the value has been divided by 10000.
            string strHand = "手";//"手"类
            string strTenThousand = "万";//"万"类 1万
            switch (unusualId)
            {
                case 133794://拖拉机挂买
                case 133795://拖拉机挂卖
                case 133796://远价位垫单
                case 133797://远价位压单
                case 133990://特大挂买
                case 133991://特大挂卖
                case 133994://涨停价挂买
                case 133995://涨停价挂卖
                case 133996://撤特大买
                case 133997://撤涨停买
                case 133998://撤特大挂单
                case 592572://特大主动买
                case 592573://特大被动买
                case 592574://特大主动卖
                case 592575://特大被动卖
                case 1074269398://大笔买入
                case 1074269399://大笔卖出
                    {
                        //数量：number     手
                        //金额： price/10000   万元
                        var numHand = Math.Round(number) + strHand;
                        // Amounts below 10000 print as a bare rounded number with no unit, e.g.
                        // price 9999.4 gives "9999", while price 56789 gives Math.Round(5.6789) =
                        // 6, i.e. "6万". Math.Round uses banker's rounding by default, so price
                        // 25000 gives 2.5, which rounds to "2万".
                        var prMoney = price >= 10000 ? Math.Round(price / 10000) + strTenThousand : Math.Round(price).ToString();
                        // When ChangeAmoutOrHand is true the lot count is shown (number 1234.6
                        // gives "1235手"), otherwise the money amount; both strings are built
                        // either way.
                        return ChangeAmoutOrHand ? numHand : prMoney;
                    }
                // This case differs from the group above only in dividing number by 100 before
                // rounding, e.g. number 25000 gives "250手"; the amount still comes from price.
                case 133999://撤涨停大额
                    {
                        //数量：number/100     手
                        //金额： price/10000     万元
                        var numHand = Math.Round(number / 100) + strHand;
                        var prMoney = price >= 10000 ? Math.Round(price / 10000) + strTenThousand : Math.Round(price).ToString();
                        return ChangeAmoutOrHand ? numHand : prMoney;
                    }
                // For these ids the roles of the two fields are swapped: price carries the
                // quantity (divided by 100) and number carries the money. For example, price
                // 150000 gives "1500手" and number 3200000 gives "320万".
                case 1074269410://涨停大减
                case 1074269411://跌停大减
                case 1074269412://强势封涨停
                case 1074269422://强势封跌停
                    {
                        //数量：price/100     手
                        //金额： number/10000   万元
                        var prHand = Math.Round(price / 100) + strHand;
                        var numMoney = number >= 10000 ? Math.Round(number / 10000) + strTenThousand : Math.Round(number).ToString();
                        return ChangeAmoutOrHand ? prHand : numMoney;
                    }
                case 1074269396://单笔冲涨
                case 1074269397://单笔冲跌
                case 1074269404://急速拉升
                case 1074269405://猛烈打压
                case 1074269423://急速拉升
                case 1074269424://急速拉升
                case 1074269425://急速拉升
                case 1074269426://急速拉升
                case 1074269427://急速拉升
                case 1074269428://猛烈打压
                case 1074269429://猛烈打压
                case 1074269430://猛烈打压
                case 1074269431://猛烈打压
                case 1074269432://猛烈打压
                case 1074269435://急速上涨
                case 1074269436://猛烈下跌
                    // number is already a percentage here and is printed with two decimals using
                    // the current culture, e.g. 3.456 gives "3.46%"; ChangeAmoutOrHand has no
                    // effect.
                    return number.ToString("F2") + "%";
                case 1074269393://区间放量涨
                case 1074269394://区间放量跌
                case 1074269395://区间放量平
                    // number is printed as a multiple with two decimals, e.g. 2.5 gives "2.50倍".
                    return number.ToString("F2") + "倍";
                case 1074137996://有个股涨停
                case 1074137997://有个股跌停
                    // The count for these ids sits in price and uses the default double format, so
                    // 12 gives "12只", but a fractional value would keep its fraction.
                    return price.ToString() + "只";
                case 1074269433://大额流入
                case 1074269434://大额流出
                    // number is divided by 100000000 and shown with one decimal, e.g. 250000000
                    // gives "2.5亿".
                    return (number / 100000000).ToString("F1") + "亿";
                default:
                    // Any other id, including 1074269400 to 1074269403, 1074269408 and 1074269409
                    // from the name table, shows number with two decimals and no unit.
                    return number.ToString("F2");
            }
        }

        /// <summary>
        /// 获取可视区域第一个索引下标
        /// </summary>
        /// <param name="value">索引下标</param>
        /// <param name="listCount">元素列表数量</param>
        /// <param name="displayCount">可视区域大小</param>
        /// <returns>可视区域第一个索引下标</returns>
        private int GetFirstIndex(int value, int listCount, int displayCount)
        {
            // listCount - displayCount is the last start index that still fills the window, e.g.
            // value 95, listCount 100 and displayCount 10 give Math.Min(95, 90) = 90.
            int maxValue = Math.Min(value, listCount - displayCount);
            // The result is 0 when value is negative or the list is shorter than the window:
            // listCount 5 and displayCount 10 give Math.Min(value, -5), which is at most -5, and
            // that becomes 0.
            return Math.Max(0, maxValue);
        }
        #endregion

        #region 字典

        /// <summary>
        /// Key:异动Id
        /// Value:异动名称
        /// </summary>
        private static Dictionary<int, string> _dictIdName = new Dictionary<int, string>()
        {
            { 1074269400, "封涨停板" },
            { 1074269401, "打开涨停板" },
            { 1074269402, "封跌停板" },
            { 1074269403, "打开跌停板" },
            { 1074269398, "大笔买入" },
            { 1074269399, "大笔卖出" },
            { 1074269404, "急速拉升" },
            { 1074269423, "急速拉升" },
            { 1074269424, "急速拉升" },
            { 1074269425, "急速拉升" },
            { 1074269426, "急速拉升" },
            { 1074269427, "急速拉升" },
            { 1074269405, "猛烈打压" },
            { 1074269428, "猛烈打压" },
            { 1074269429, "猛烈打压" },
            { 1074269430, "猛烈打压" },
            { 1074269431, "猛烈打压" },
            { 1074269432, "猛烈打压" },
            { 592572, "特大主动买" },
            { 592573, "特大被动买" },
            { 592574, "特大主动卖" },
            { 592575, "特大被动卖" },
            { 133990, "特大挂买" },
            { 133991, "特大挂卖" },
            { 133794, "拖拉机挂买" },
            { 133795, "拖拉机挂卖" },
            { 133796, "远价位垫单" },
            { 133797, "远价位压单" },
            { 1074269396, "单笔冲涨" },
            { 1074269397, "单笔冲跌" },
            { 1074269393, "区间放量涨" },
            { 1074269394, "区间放量跌" },
            { 1074269395, "区间放量平" },
            { 1074269410, "涨停大减" },
            { 1074269411, "跌停大减" },
            { 1074269408, "逼近涨停" },
            { 1074269409, "逼近跌停" },
            { 133994, "涨停价挂买" },
            { 133995, "涨停价挂卖" },
            { 1074269412, "强势封涨停" },
            { 1074269422, "强势封跌停" },
            { 133996, "撤特大买" },
            { 133998, "撤特大卖" },
            { 133997, "撤涨停买" },
            { 133999, "撤涨停卖" },
            { 1074137996, "有个股涨停" },
            { 1074137997, "有个股跌停" },
            { 1074269435, "急速上涨" },//10%上涨
            { 1074269436, "猛烈下跌" },//10%下跌
            { 1074269433, "主力急入" },
            { 1074269434, "主力急出" }
        };
        #endregion

    }
}
