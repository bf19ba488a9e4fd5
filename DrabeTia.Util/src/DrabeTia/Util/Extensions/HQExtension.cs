/*
 * Defines which information tabs each market shows. InfoConfigItem holds a tab's info type, its
 * caption as given and a bracketed caption. MarketUtilExtension builds InfoConfigItemsByMarket
 * once in its static constructor, mapping groups of markets to ordered arrays of tab items, and
 * freezes it as an immutable dictionary. IsExRightAvailable answers from its own fixed market
 * list.
 */
using System.Collections.Generic;
using Privotec.Core;
using System.Collections.Immutable;

namespace DrabeTia.Util.Extensions;

//适用于行情 bit
public class InfoConfigItem
{
    /// <summary>
    /// This is the information source for the tab. A category_bit item gets no bracketed caption.
    /// </summary>
    public InfoType type { get; set; }
    /// <summary>
    /// This caption stays empty for category_bit items.
    /// </summary>
    public string category_text_block { get; set; } = string.Empty;

    /// <summary>
    /// A public field, not a property, that holds the caption exactly as passed.
    /// </summary>
    public string category = string.Empty;

    public InfoConfigItem(InfoType type, string category_text_block)
    {
        this.type = type;

        category = category_text_block;
        // For example, tdx_text_block_bit with caption X gives category X and category_text_block
        // [X], while category_bit with X gives category X and an empty category_text_block.
        if (!this.type.Equals(InfoType.category_bit))
            this.category_text_block = "[" + category_text_block + "]";
    }
}

public static class MarketUtilExtension
{
    //适用于股票、指数
    //Key原来是Market类型，不是市场数组，这里使用数组主要是可以让部分技术指标的也可以复用
    //举个例子，上证A股、上证B股、上证残八100%的技术指标都是相同的，所以这里可以用一个数组来定义
    //比如VOL，那就可以用上证、深证、港股、美股的一个数组来定义，这就避免重复定义了
    //不想用数组的话也可以搞一个全量字典，其中一些Key也重复定义，只是会多出很多重复的Key数据
    public static readonly ImmutableDictionary<Market[], InfoConfigItem[]> InfoConfigItemsByMarket;

    /// <summary>
    /// Builds a new list on every call and tests membership with Contains, so a market that is not
    /// listed, such as IndexFuture, returns false.
    /// </summary>
    public static bool IsExRightAvailable(this Market market)
    {
        var marketList = new List<Market>()
        {
            Markets.ShanghaiStockA,
            Markets.ShanghaiStockB,
            Markets.StockOff,
            Markets.ShanghaiRisk,
            Markets.ShanghaiCDR,
            Markets.ShenzhenStockA,
            Markets.ShenzhenStockB,
            Markets.QuitArrange,
            Markets.USZH,
            Markets.ShenzhenCDR,
            Markets.HongkongStock, 
            Markets.HongkongStockG, 
            Markets.HongkongStockP,
            Markets.UsaNyse,
            Markets.UsaAmes,
            Markets.UsaUnyc,
            Markets.UsaUNYP,
            Markets.UsaUnqi,
            Markets.UsaNasdaqQ,
            Markets.UsaNasdaqS,
            Markets.UsaUnqb,
            Markets.UsaUnqp,
            Markets.UsaUnqe,
            Markets.UsaUusi,
            Markets.UsaBatsNyse,
            Markets.UsaBatsNsdq,
            Markets.NewThreeBoardA,
            Markets.NewThreeBoardB
        };
        return marketList.Contains(market);
    }

    /// <summary>
    /// Runs once, before either member is first used, so every lookup sees the complete table. Each
    /// assignment uses a new array, so no entry replaces an earlier one.
    /// </summary>
    static MarketUtilExtension()
    {
        var builder = new Dictionary<Market[], InfoConfigItem[]>();

        builder[new[]
        {
            Markets.ShanghaiStockA,
            Markets.ShanghaiStockB,
            Markets.ShanghaiCDR,
            Markets.ShanghaiRisk,
            Markets.ShenzhenStockA,
            Markets.ShenzhenStockB,
            Markets.QuitArrange,
            Markets.USTM,
            Markets.NewThreeBoardA,
            Markets.NewThreeBoardB,
            Markets.NewThreeBoardT,
            Markets.StockOff
        }] = new[]
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
            new InfoConfigItem(InfoType.ann_bit, "公告")
        };

        // Index markets use bigdealinfo_bit and stockpicking_bit in place of the text block and
        // announcement pair.
        builder[new[]
        {
            Markets.ShanghaiIndex,
            Markets.ShenzhenIndex,
            Markets.UZZI,
            Markets.NewThreeBoardIndex //新三板指数
        }] = new[]
        {
            new InfoConfigItem(InfoType.bigdealinfo_bit, "解盘") //解盘在获取时，已经在请求里面加上资讯，这里直接解盘，不需要在区分资讯了
            ,
            new InfoConfigItem(InfoType.stockpicking_bit, "要闻")
        };
        builder[new[] { Markets.JalsavanIndex, Markets.JalsavanTreeIndustry }] = new[]
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯")
        };
        builder[new[] { Markets.HongkongStock, Markets.HongkongStockG }] = new[]
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
            new InfoConfigItem(InfoType.ann_bit, "公告")
        };

        builder[new[]
            {
                Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS //NASDAQ
            }]
            =
            new[]
            {
                new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
                new InfoConfigItem(InfoType.ann_bit, "公告")
            };

        // For example, IndexFuture matches this one-element key and yields a single
        // future_news_bit item with the bracketed form of its caption.
        builder[new[] { Markets.IndexFuture }] = new[] //沪深股指期货
        {
            new InfoConfigItem(InfoType.future_news_bit, "资讯")
        };


        builder[new[] { Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.YYLXFuture }
        ] = new[] //上海期货交易所 大连期货交易所 郑州商品交易所 易盛农产品期权行情
        {
            new InfoConfigItem(InfoType.futures_text_block_bit, "资讯")
        };

        builder[new[] { Markets.DLOption, Markets.SHOption, Markets.ZZOption }] =
            new[] //上海期货交易所 大连期货交易所 郑州商品交易所期权
            {
                new InfoConfigItem(InfoType.futures_text_block_bit, "资讯")
            };

        builder[new[] { Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption }] = new[] //沪深ETF期权 和 沪深指数期权
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯")
        };

        builder[new[]
        {
            Markets.ForeignFutures, Markets.UCTF, Markets.UNXF, Markets.UCXF, Markets.UMEF
        }] = new[] //外盘期货 上海能源所 芝加哥交易所 新加坡交易所 大慈商品交易所 纽约商品交易所
        {
            new InfoConfigItem(InfoType.future_news_bit, "资讯")
        };
        builder[new[] { Markets.SpecialFutures }] = new[] //外盘期货 特种期货
        {
            new InfoConfigItem(InfoType.future_news_bit, "资讯")
        };

        // Funds, and bonds further down, use the same two-tab layout as stocks: text block first,
        // then announcements.
        builder[new[] { Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.HongkongFund }] = new[] //基金K线
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
            new InfoConfigItem(InfoType.ann_bit, "公告")
        };
        builder[new[]
        {
            Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.CrossForeignExchange,
            Markets.ReverseForeignExchange
        }] = new[] //外汇
        {
            new InfoConfigItem(InfoType.foreign_ex_bit, "资讯")
        };
        builder[new[] { Markets.UKQBYG }] = new[] //英国 全部养殖网站
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
            new InfoConfigItem(InfoType.ann_bit, "资讯")
        };

        builder[new[] { Markets.CommodityIndex }] = new[] //大宗商品指数
        {
            new InfoConfigItem(InfoType.foreign_market_bit, "资讯")
        };
        builder[new[] { Markets.USKM, Markets.USKG, Markets.UZKM, Markets.USKT, Markets.UZKT }] = new[] //美期权
        {
            new InfoConfigItem(InfoType.us_option_bit, "要闻")
        };
        builder[new[] { Markets.ShangHaiGold }] = new[] //上海黄金
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯")
        };
        builder[new[] { Markets.ShanghaiBond, Markets.ShenzhenBond }] = new[] //债券K线
        {
            new InfoConfigItem(InfoType.tdx_text_block_bit, "资讯"),
            new InfoConfigItem(InfoType.ann_bit, "公告")
        };

        // The entries are copied into an immutable dictionary with default key equality, which for
        // arrays is reference equality.
        InfoConfigItemsByMarket = builder.ToImmutableDictionary();
    }
}
