/*
 * Maps a security's suspension flag to a market status, using separate code sets for Shanghai and
 * Shenzhen parent markets; any other market, a null or one-character flag, or an unmatched code
 * yields Unkown.
 */
using Privotec.Core;
using Privotec.Core.DataModel;

namespace DrabeTia.Page.Helpers {
    public static class SecurityExt {
        // 根据停牌标志解析市场交易状态
        public static MarketStatus GetMarketStatus(this Security localSecurity, string stopbrand) {
            if (localSecurity.Market.ParentMarket == Markets.ShanghaiIndex) {
                if (stopbrand == null || stopbrand.Length < 2)
                    return MarketStatus.Unkown;
                // Only the first two characters are compared, so longer flags starting with "C1"
                // still match.
                if (stopbrand.Substring(0, 2) == "C1")
                    return MarketStatus.CallAuction;
                if (stopbrand[0] == 'E')
                    return MarketStatus.Closed;
                if (stopbrand[0] == 'U')
                    return MarketStatus.CallAuction;
            } else if (localSecurity.Market.ParentMarket == Markets.ShenzhenIndex) {
                if (stopbrand == null || stopbrand.Length < 2)
                    return MarketStatus.Unkown;
                if (stopbrand.Substring(0, 2) == "O0")
                    return MarketStatus.CallAuction;
                // In Shenzhen any flag starting with 'C' means call auction, whereas Shanghai
                // accepts only "C1".
                if (stopbrand[0] == 'C')
                    return MarketStatus.CallAuction;
                if (stopbrand[0] == 'E')
                    return MarketStatus.Closed;
            }
            return MarketStatus.Unkown;
        }
    }
}
