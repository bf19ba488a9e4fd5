/*
 * The option products of the option page and what it learned of their chains. The products are a
 * file of the information server (a JSON array of OptionKind), read once and kept. For each
 * underlying the page hands back the strikes of its calls and puts; the security grids then show
 * an option's strike and call/put flag from them when a snapshot lacks those.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    public class OptionKindClass
    {
        public const string OptionKindFile = "/option/optionkinds.json";

        private static readonly OptionKindClass instance = new OptionKindClass();
        private List<OptionKind> kinds;
        private readonly ConcurrentDictionary<Security, (double strike, string flag)> options = new();

        public static OptionKindClass Getinstance() => instance;

        /// <summary>The option products; an unreadable file gives none and is read again next time.</summary>
        public async Task<List<OptionKind>> GetOptionKindList()
        {
            if (kinds is null)
            {
                var text = new InfoServerFileReplyData(await DataCenter.Current.RequestInfoServerFileV2(OptionKindFile)).data;
                try
                {
                    kinds = JsonConvert.DeserializeObject<List<OptionKind>>(text);
                }
                catch (JsonException e)
                {
                    Logger.Warning("OptionKindClass: " + e.Message);
                }
            }
            return kinds ?? new List<OptionKind>();
        }

        /// <summary>Keeps the strikes of an underlying's calls and puts.</summary>
        public void SaveOptionLinkInfo(Security underlying, Dictionary<Security, double> calls, Dictionary<Security, double> puts)
        {
            foreach (var (option, strike) in calls ?? new())
                options[option] = (strike, "C");
            foreach (var (option, strike) in puts ?? new())
                options[option] = (strike, "P");
        }

        /// <summary>The strike or call/put flag of an option whose underlying was saved; false for other fields.</summary>
        public bool GetOptionSpecialFieldValue(Security option, QuoteField field, ref object value)
        {
            if (option is null || !options.TryGetValue(option, out var known))
                return false;
            if (field == QuoteFields.option_exercise_price)
                value = known.strike;
            else if (field == QuoteFields.option_callput_flag)
                value = known.flag;
            else
                return false;
            return true;
        }
    }
}
