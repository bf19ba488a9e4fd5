namespace Privotec.Core
{
    /// <summary>The information sources a news tab shows.</summary>
    public enum InfoType
    {
        category_bit, tdx_text_block_bit, ann_bit, bigdealinfo_bit, stockpicking_bit, future_news_bit, futures_text_block_bit,
        foreign_ex_bit, foreign_market_bit, us_option_bit, InfoType_TAPE_READING, JalsavanTapeReadingNews, InfoRendundantByTime, Announcement,
        NewsListGeGuFlashNews, NewsListGeGuDTNews, NewsListGeGuNoticeMajor, NewsListGeGuZhuLiZiJin, NewsListGeGuGongGao,
        NewsListGeGuRanking, NewsListGeGuXinGuTouZi, NewsListGeGuYanBao, CanSlimGeGuSttw, CanSlimGeGuLtp, CanSlimGeGuKcb,
        BonusPoints, Import_Export_Bill, HY_ZXSJ_XW, HY_ZXSJ_GG, FixedNews1, FixedNews2, FixedNews3, FixedNews4, FixedNews5, FixedNews6,
    }

    /// <summary>The news feed kinds; the name is the path segment the feed is asked under.</summary>
    public enum NewsType
    {
        news_fast_even, news_main_even, news_notice, news_major, news_focus, fund_status, report, operation_sttw, operation_ltp,
        operation_kcb, bonus_points, import_export_bill,
    }
}
