/*
 * Which rule blocks a security falls in. A rule block lists, per market, the code patterns of its
 * securities (a market without patterns takes all its codes); InitMarketIni loads them from the
 * quote servers' block tree. IsSecurity hands back the block's rules; the named checks ask the
 * blocks of the STAR market, ChiNext, convertible bonds, REITs and Hong Kong's RMB counters.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Privotec.Core;

namespace Privotec.Sdk
{
    /// <summary>A code pattern of a rule block.</summary>
    public class RegexInfo
    {
        public RegexInfo(string pattern)
        {
            Pattern = pattern;
            Regex = new Regex(pattern, RegexOptions.Compiled);
        }

        public string Pattern { get; }
        public Regex Regex { get; }
    }

    public class SecurityToBlock
    {
        public static SecurityToBlock Instance { get; } = new SecurityToBlock();

        private Dictionary<int, Dictionary<Market, List<RegexInfo>>> _rules = new();

        /// <summary>Takes the rule blocks of the block tree's rows (id, markets, code prefixes).</summary>
        internal void Load(JArray rows)
        {
            var rules = new Dictionary<int, Dictionary<Market, List<RegexInfo>>>();
            foreach (var row in rows.OfType<JObject>().Where(r => r["markets"] is JArray { Count: > 0 }))
            {
                var patterns = row["prefix"]?.Values<string>().Select(p => new RegexInfo("^" + Regex.Escape(p))).ToList() ?? new List<RegexInfo>();
                rules[(int)row["id"]] = row["markets"].Values<string>().Distinct().ToDictionary(Market.Parse, _ => patterns);
            }
            _rules = rules;
        }

        /// <summary>Whether the security is of the block: its market is one of the block's and its code
        /// matches one of that market's patterns. rules gets the block's rules, null for an unknown block.</summary>
        public bool IsSecurity(Security security, Block block, out Dictionary<Market, List<RegexInfo>> rules)
        {
            rules = block is null ? null : _rules.GetValueOrDefault(block.id);
            if (rules is null || Security.IsNullOrBad(security) || !rules.TryGetValue(security.Market, out var patterns))
                return false;
            var code = security.Code.ToString();
            return patterns.Count == 0 || patterns.Any(p => p.Regex.IsMatch(code));
        }

        private bool Is(Security security, Block block) => IsSecurity(security, block, out _);

        public bool IsKCBSecurity(Security security) => Is(security, Blocks.KCB);
        public bool IsCYBSecurity(Security security) => Is(security, Blocks.cyb);
        public bool IsKZZSecurity(Security security) => Is(security, Blocks.kezhuan_bonds);
        public bool IsREITs(Security security) => Is(security, Blocks.reits_hs);
        public bool IsHKCNYSecurity(Security security) => Is(security, Blocks.hk_cny);
    }
}
