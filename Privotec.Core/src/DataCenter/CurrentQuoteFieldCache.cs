using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    /// <summary>
    /// One field of securities (a name, say) as the quote server has it today: asked once per
    /// security and field, then answered from memory.
    /// </summary>
    public class CurrentQuoteFieldCache
    {
        public static CurrentQuoteFieldCache Instance { get; } = new CurrentQuoteFieldCache();

        private readonly ConcurrentDictionary<(Security, Field), object> _values = new();

        /// <summary>The field's value of each code of the market that the server knows.</summary>
        public async Task<Dictionary<Security, object>> GetQuoteFieldAsync(DataCenter dataCenter, Market market, QuoteField field, List<Code> codes)
        {
            var securities = (codes ?? new List<Code>()).Select(c => new Security(market, c)).ToList();
            var missing = securities.Where(s => !_values.ContainsKey((s, field))).ToList();
            if (missing.Count > 0)
            {
                var rsp = await dataCenter.RequestRealtimeV2(missing, new[] { QuoteFields.full_code, field });
                foreach (var (security, row) in new RealtimeReplyData(rsp, missing, new[] { field }).data)
                    if (row.TryGetValue(field, out var value) && value is not null)
                        _values[(security, field)] = value;
            }
            var result = new Dictionary<Security, object>();
            foreach (var security in securities)
                if (_values.TryGetValue((security, field), out var value))
                    result[security] = value;
            return result;
        }
    }
}
