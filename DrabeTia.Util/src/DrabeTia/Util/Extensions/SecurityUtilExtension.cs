/*
 * Checks a security for a bad market or code, and builds a fixed list of six index securities.
 */
using System.Collections.Generic;
using Privotec.Core;


namespace DrabeTia.Util.Extensions
{
    public static class SecurityUtilExtension
    {
        public static bool IsBadSecurity(this Security security)
        {

            // A null security passes null to both checks instead of throwing. The || skips the
            // code check once the market is judged bad.
            return Market.IsNullOrBad(security?.Market) || Privotec.Core.Code.IsNullOrBad(security?.Code);

        }
        
        public static List<Security> GetSecurityIndexList()
        {
            
            return new List<Security>()
            {
                releated_securites.sh_index, releated_securites.sh_kc50_index, releated_securites.sh_old_index,
                releated_securites.sz_index, releated_securites.sz_small_market, releated_securites.sz_cyb_market
            };
        }
    }
}
