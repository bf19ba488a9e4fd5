/*
 * One level of an order book for binding: level index, price, size, amount, the size change since
 * the last update (Diff) and the quote field the price is read from. The copy constructor lets
 * callers edit a copy and swap it in, so bindings see a new object.
 */
using Privotec.Core;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 买卖盘数据
    /// </summary>
    public class QuoteAskBidData : SecurityBase
    {
        public QuoteAskBidData()
        {
        }

        public QuoteAskBidData(QuoteAskBidData other)
        {
            Security = other.Security;
            Code = other.Code;
            PrevClose = other.PrevClose;
            Index = other.Index;
            Price = other.Price;
            Count = other.Count;
            Amount = other.Amount;
            Diff = other.Diff;
            FieldInfo = other.FieldInfo;
        }

        /// <summary>
        /// 档位
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public Price Price { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public double Count { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// 数量变化，增加为+，减少为-
        /// </summary>
        public string Diff { get; set; }

        /// <summary>
        /// 价格字段
        /// </summary>
        public Field FieldInfo { get; set; }
    }
}
