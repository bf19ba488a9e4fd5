using Newtonsoft.Json;

namespace Privotec.Core
{
    /// <summary>What a market is: its four-or-more letter id, its numeric id of the older protocol,
    /// its name, how many shares one volume unit counts and the market it belongs to.</summary>
    public class MarketInfo
    {
        public string ID { get; internal set; }
        public int OldID { get; internal set; }
        public string Name { get; internal set; }
        public uint ShareCountPerUnit { get; internal set; } = 1;
        /// <summary>Decimals of a price in the market.</summary>
        public uint DecimalDigits => collection_profile.GetCodeDecimal(new Security(Market.Parse(ID), "0"));
        internal string ParentID { get; set; }
        public bool IsBad => string.IsNullOrEmpty(ID);
    }

    /// <summary>A market, named by its id (e.g. USHA). Two markets are equal when their ids are;
    /// a market parsed from a string is the known one of that id, or a new one carrying the id.</summary>
    [JsonConverter(typeof(MarketJsonConverter))]
    public sealed class Market : IEquatable<Market>
    {
        private static readonly Dictionary<string, Market> byId = new();
        private static readonly Dictionary<int, Market> byOldId = new();

        public MarketInfo Info { get; }

        private Market(MarketInfo info) => Info = info;

        internal static Market Register(string id, int oldId, string name, uint unit = 1, string parent = null)
        {
            var market = new Market(new MarketInfo { ID = id, OldID = oldId, Name = name, ShareCountPerUnit = unit, ParentID = parent });
            lock (byId)
            {
                byId[id] = market;
                if (oldId != 0)
                    byOldId.TryAdd(oldId, market);
            }
            return market;
        }

        public static readonly Market BadMarket = new Market(new MarketInfo { ID = string.Empty, Name = string.Empty });

        /// <summary>The market of the id; an unknown id gives a market of its own, an empty one BadMarket.</summary>
        public static Market Parse(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return BadMarket;
            id = id.Trim();
            _ = Markets.All;
            lock (byId)
            {
                if (!byId.TryGetValue(id, out var market))
                    byId[id] = market = new Market(new MarketInfo { ID = id, Name = id });
                return market;
            }
        }

        public static Market ParseFromOldID(int oldId)
        {
            _ = Markets.All;
            lock (byId)
                return byOldId.TryGetValue(oldId, out var market) ? market : BadMarket;
        }

        public static bool IsNullOrBad(Market market) => market is null || market.Info.IsBad;

        public bool IsBad() => Info.IsBad;

        /// <summary>The main market this one belongs to (the A-share market of the risk-warning board, …), else itself.</summary>
        public Market ParentMarket => Info.ParentID is null ? this : Parse(Info.ParentID);

        public int ParentOldId => ParentMarket.Info.OldID;

        /// <summary>The numeric id where the market has one, else its id.</summary>
        public string OldIdOrNewMarket => Info.OldID != 0 ? Info.OldID.ToString() : Info.ID;

        public override string ToString() => Info.ID;
        public bool Equals(Market other) => other is not null && other.Info.ID == Info.ID;
        public override bool Equals(object obj) => obj is Market m && Equals(m);
        public override int GetHashCode() => Info.ID.GetHashCode();
        public static bool operator ==(Market a, Market b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Market a, Market b) => !(a == b);
    }

    internal class MarketJsonConverter : JsonConverter<Market>
    {
        public override Market ReadJson(JsonReader reader, Type objectType, Market existingValue, bool hasExistingValue, JsonSerializer serializer)
            => reader.Value is null ? null : Market.Parse(reader.Value.ToString());

        public override void WriteJson(JsonWriter writer, Market value, JsonSerializer serializer)
            => writer.WriteValue(value?.ToString());
    }
}
