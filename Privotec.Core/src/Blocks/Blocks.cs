// The blocks the parts name; ids follow this order, negative so that they meet no server block id.
namespace Privotec.Core
{
    public static class Blocks
    {
        public static readonly Block BeiJingA = new(-1, "北证A股");
        public static readonly Block Chicago_CME = new(-2, "芝加哥CME");
        public static readonly Block Chicago_Cbot = new(-3, "芝加哥CBOT");
        public static readonly Block GuangZhouFutures = new(-4, "广期所");
        public static readonly Block HongKongFutures = new(-5, "港交所期货");
        public static readonly Block HongKongFuturesIndex = new(-6, "港股指数期货");
        public static readonly Block HongKongFuturesInterestRate = new(-7, "港股利率期货");
        public static readonly Block HongKongFuturesOtherMarket = new(-8, "港股其他期货");
        public static readonly Block HongKongFuturesStock = new(-9, "港股股票期货");
        public static readonly Block KCB = new(-10, "科创板");
        public static readonly Block London_Ice = new(-11, "伦敦ICE");
        public static readonly Block Malaysia_Bmd = new(-12, "马来西亚BMD");
        public static readonly Block MarketView_ZBGG = new(-13, "炸板个股");
        public static readonly Block MarketView_ZTGG = new(-14, "涨停个股");
        public static readonly Block NewYork_Comex = new(-15, "纽约COMEX");
        public static readonly Block NewYork_Ice = new(-16, "纽约ICE");
        public static readonly Block NewYork_Nymex = new(-17, "纽约NYMEX");
        public static readonly Block ShanghaiEngery = new(-18, "上期能源");
        public static readonly Block Singapore_Sgx = new(-19, "新加坡SGX");
        public static readonly Block all_usa = new(-20, "美股");
        public static readonly Block country_futures = new(-21, "国内期货");
        public static readonly Block cyb = new(-22, "创业板");
        public static readonly Block da_shang_futures = new(-23, "大商所");
        public static readonly Block da_shang_night = new(-24, "大商所夜盘");
        public static readonly Block difang_bonds = new(-25, "地方债");
        public static readonly Block dp_fx_bk = new(-26, "大盘风向");
        public static readonly Block dy_index_bk = new(-27, "地域指数");
        public static readonly Block etf_fund = new(-28, "ETF基金");
        public static readonly Block foreign_futures = new(-29, "外盘期货");
        public static readonly Block gn_index_bk = new(-30, "概念指数");
        public static readonly Block guo_bonds = new(-31, "国债");
        public static readonly Block hk_all = new(-32, "港股");
        public static readonly Block huigou_bonds = new(-33, "回购");
        public static readonly Block hy_index_bk = new(-34, "行业指数");
        public static readonly Block iWencai = new(-35, "问财");
        public static readonly Block index_futures = new(-36, "股指期货");
        public static readonly Block industry_type = new(-37, "行业");
        public static readonly Block jalsavan_hszs_bk = new(-38, "沪深指数");
        public static readonly Block jinrong_futures = new(-39, "中金所");
        public static readonly Block kezhuan_bonds = new(-40, "可转债");
        public static readonly Block local_securities = new(-41, "本地证券");
        public static readonly Block lofs_fund = new(-42, "LOF基金");
        public static readonly Block my_favourite = new(-43, "自选股");
        public static readonly Block qiye_bonds = new(-44, "企业债");
        public static readonly Block reits_h = new(-45, "沪REITs");
        public static readonly Block reits_hs = new(-46, "沪深REITs");
        public static readonly Block reits_s = new(-47, "深REITs");
        public static readonly Block sh_a = new(-48, "上证A股");
        public static readonly Block sh_b = new(-49, "上证B股");
        public static readonly Block sh_close_fund = new(-50, "上证封闭基金");
        public static readonly Block sh_sz_a = new(-51, "沪深A股");
        public static readonly Block sh_sz_b = new(-52, "沪深B股");
        public static readonly Block sh_sz_bj = new(-53, "沪深京A股");
        public static readonly Block sh_sz_close_fund = new(-54, "沪深封闭基金");
        public static readonly Block sh_t = new(-55, "上证风险警示");
        public static readonly Block shang_futures = new(-56, "上期所");
        public static readonly Block shang_night = new(-57, "上期所夜盘");
        public static readonly Block shanghai_gold_exchange = new(-58, "上海黄金");
        public static readonly Block sz_a = new(-59, "深证A股");
        public static readonly Block sz_b = new(-60, "深证B股");
        public static readonly Block sz_close_fund = new(-61, "深证封闭基金");
        public static readonly Block sz_t = new(-62, "深证风险警示");
        public static readonly Block t_zero_fund = new(-63, "T+0基金");
        public static readonly Block tie_bonds = new(-64, "铁路债");
        public static readonly Block zheng_shang_futures = new(-65, "郑商所");
        public static readonly Block zheng_shang_night = new(-66, "郑商所夜盘");
        public static readonly Block hk_cny = new(-67, "港股人民币柜台");
    }
}
