namespace Privotec.Sdk
{
    /// <summary>
    /// 行情表格的种类：各表格按此保存自己的表头（列顺序与列宽）
    /// </summary>
    public enum GRID_TYPE
    {
        UNDEFINED,
        SECURITY,
        ZIXUAN_GRID,
        PanoramaGrid,
        NOTPANORAMAGRID,
        SIMPLEGRID,
        EXPAND,
        INDUSTRY,
        Index,
        NO_NUMER,
        SHSZ_BLOCK,
        SHSZ_DETAILED_BLOCK,
        ConstituentBlock,
        HK_GRID_LIST,
        OTHERPAGEUSA,
        FINANCIALGRID,
        FOREIGN_GRID,
        FOREIGN_EXCHANGE_SEC_GRID,
        SHANGHAI_GOLD_EXCHANGE_GRID,
        JALSAVAN_FUND_GRID,
        REITS_GRID,
        QUOTE_GRID_TYPE,
        GUANGZHOUFUTURES,
        HangYeSecurity,
        ZhuLiSecurity,
        FutureNightSecurity,
        FutureShangNengSecurity,
        FutureShangQiSecurity,
        FutureZhengShangSecurity,
        FutureZhongJinSecurity,
        GRID_TYPE_CJE,
        GRID_TYPE_FZF,
        GRID_TYPE_SZBK,
        GRID_TYPE_SZCFG,
        GRID_TYPE_ZBGG,
        GRID_TYPE_ZF3,
        GRID_TYPE_ZLSC,
        GRID_TYPE_ZTZB,
    }
}
