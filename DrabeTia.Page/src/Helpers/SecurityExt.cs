/*
 * Maps a trading-phase code to a market status for securities whose parent market is the Shanghai
 * or Shenzhen index. The code is matched on its first two characters or its first character. Any
 * other market, any unmatched code, or a code shorter than two characters gives Unkown.
 */
using Privotec.Core;


namespace DrabeTia.Page.Helpers
{
    public static class SecurityExt
    {
        public static MarketStatus GetMarketStatus(this Security localSecurity, string stopbrand)
        {
            if (localSecurity.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                // Length is checked before Substring, so a one-character code is Unkown even when
                // its first character would match. For example, "E" gives Unkown while "E1" gives
                // Closed.
                if (stopbrand == null || stopbrand.Length < 2)
                {
                    return MarketStatus.Unkown;
                }
                string pre = stopbrand.Substring(0, 2);
                if (pre == "C1")
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'E')
                {
                    return MarketStatus.Closed;
                }
                if (stopbrand[0] == 'U')
                {
                    return MarketStatus.CallAuction;
                }

            }
             
            else if (localSecurity.Market.ParentMarket == Markets.ShenzhenIndex)
            {
                if (stopbrand == null || stopbrand.Length < 2)
                {
                    return MarketStatus.Unkown;
                }
                string pre = stopbrand.Substring(0, 2);
                if (pre == "O0")
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'C')
                {
                    return MarketStatus.CallAuction;
                }
                if (stopbrand[0] == 'E')
                {
                    return MarketStatus.Closed;
                }
            }
            // Reached for other markets and for codes that fell through every check above.
            return MarketStatus.Unkown;
        }
    }

}
