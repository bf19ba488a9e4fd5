using Newtonsoft.Json;

namespace Privotec.Core
{
    /// <summary>A security: its market and its code. Its string form is the market id followed by
    /// the code, e.g. USHA601375; the market id is the first four letters.</summary>
    [JsonConverter(typeof(SecurityJsonConverter))]
    public sealed class Security : IEquatable<Security>
    {
        public const int MarketIdLength = 4;

        public Market Market { get; }
        public Code Code { get; }

        public Security(Market market, Code code)
        {
            Market = market ?? Market.BadMarket;
            Code = code ?? Code.BadCode;
        }

        public Security(Market market, string code) : this(market, new Code(code)) { }

        public Security(string market, string code) : this(Market.Parse(market), new Code(code)) { }

        /// <summary>From the string form; a text too short for a market and a code gives a bad security.</summary>
        public Security(string fullCode)
        {
            fullCode = fullCode?.Trim() ?? string.Empty;
            var split = SplitAt(fullCode);
            if (split > 0 && split < fullCode.Length)
            {
                Market = Market.Parse(fullCode.Substring(0, split));
                Code = new Code(fullCode.Substring(split));
            }
            else
            {
                Market = Market.BadMarket;
                Code = Code.BadCode;
            }
        }

        /// <summary>A registered market id longer than four letters (UKQBYG…) is matched whole.</summary>
        private static int SplitAt(string fullCode)
        {
            foreach (var market in Markets.All)
            {
                var id = market.Info.ID;
                if (id.Length > MarketIdLength && fullCode.Length > id.Length && fullCode.StartsWith(id, StringComparison.Ordinal))
                    return id.Length;
            }
            return fullCode.Length > MarketIdLength ? MarketIdLength : -1;
        }

        public static readonly Security BadSecurity = new Security(Market.BadMarket, Code.BadCode);

        public static Security FromString(string fullCode) => new Security(fullCode);

        public static bool IsNullOrBad(Security security) => security is null || security.IsBad();

        public bool IsGood() => !this.IsBad();

        /// <summary>The code as shown to a user.</summary>
        public string DisplayString => Code.ToString();

        /// <summary>A security of a market the terminal does not know; the watch list keeps but does not show it.</summary>
        public bool isUnsurpport => !Markets.All.Contains(Market);

        /// <summary>The index securities the charts compare with.</summary>
        public static List<Security> GetSecurityIndexList() => new()
        {
            releated_securites.sh_index, releated_securites.sh_kc50_index, releated_securites.sh_old_index,
            releated_securites.sz_index, releated_securites.sz_small_market, releated_securites.sz_cyb_market,
        };

        public uint GetCodeDecimal() => collection_profile.GetCodeDecimal(this);

        public override string ToString() => this.IsBad() ? string.Empty : Market + Code.ToString();
        public bool Equals(Security other) => other is not null && Market == other.Market && Code == other.Code;
        public override bool Equals(object obj) => obj is Security s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(Market, Code);
        public static bool operator ==(Security a, Security b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Security a, Security b) => !(a == b);
    }

    internal class SecurityJsonConverter : JsonConverter<Security>
    {
        public override Security ReadJson(JsonReader reader, Type objectType, Security existingValue, bool hasExistingValue, JsonSerializer serializer)
            => reader.Value is null ? null : new Security(reader.Value.ToString());

        public override void WriteJson(JsonWriter writer, Security value, JsonSerializer serializer)
            => writer.WriteValue(value?.ToString());
    }

    public static class SecurityBadExtension
    {
        /// <summary>Bad: no security (an unset field), or a bad market or code.</summary>
        public static bool IsBad(this Security security) => security is null || Market.IsNullOrBad(security.Market) || Code.IsNullOrBad(security.Code);
    }
}
