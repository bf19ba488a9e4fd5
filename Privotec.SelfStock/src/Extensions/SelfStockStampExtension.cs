/*
 * Reads the watch-list server's answer to a "get" (also what the service keeps in SelfStockV3.txt):
 * key=value items joined by '&' — errorcode, errormsg, version, updatetime (yyyyMMddHHmmss), count
 * and selfstock, the list as "code|code|…,market|market|…" with each market's old numeric id, the
 * same form the upload sends. A text without a version (an error, or nothing) gives VersionNumber -1.
 * The list is read only when the version is newer than current_version; the text is kept whole in
 * SourceString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Common.Extensions;

namespace Privotec.SelfStock.Extensions
{
    public static class SelfStockStampExtension
    {
        public static Task<SelfStockStamp> ParseSecurities(this string source, long current_version)
        {
            var kvs = (source ?? string.Empty).ParseKeyValueString(true, '&', '\r', '\n');
            var stamp = new SelfStockStamp
            {
                SourceString = source,
                Version = kvs.GetValueOrDefault("version"),
                ReturnCount = kvs.GetValueOrDefault("count"),
                ErrorCode = kvs.GetValueOrDefault("errorcode"),
                ErrorMessage = kvs.GetValueOrDefault("errormsg"),
            };
            if (DateTime.TryParseExact(kvs.GetValueOrDefault("updatetime"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            {
                stamp.UpdateTime = time;
            }
            if (stamp.VersionNumber > current_version && kvs.TryGetValue("selfstock", out var list))
            {
                var parts = list.Split(',');
                var codes = parts[0].Split('|');
                var markets = parts.Length > 1 ? parts[1].Split('|') : Array.Empty<string>();
                for (int i = 0; i < codes.Length && i < markets.Length; i++)
                {
                    if (int.TryParse(markets[i], out var oldId) && codes[i].Length > 0)
                    {
                        stamp.Securities.Add(new Security(Market.ParseFromOldID(oldId), codes[i]));
                    }
                }
            }
            return Task.FromResult(stamp);
        }
    }
}
