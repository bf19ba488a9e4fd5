namespace Privotec.Core
{
    /// <summary>A block (sector, market list or user group) by its id. Equal when the ids are.</summary>
    public sealed class Block : IEquatable<Block>
    {
        public int id { get; }
        public string name { get; }

        public Block(int id, string name)
        {
            this.id = id;
            this.name = name ?? string.Empty;
        }

        public bool IsBad => id == 0;

        /// <summary>Ids from here up name the user's own groups.</summary>
        public const int SelfBlockIdBase = 0x7F000000;

        /// <summary>The watch list and the user's own groups.</summary>
        public bool IsSelfBlock() => id == Blocks.my_favourite.id || id >= SelfBlockIdBase;

        /// <summary>The exchange a futures block lists: the old id of its market, 0 for other blocks.</summary>
        public int GetExchangeIdByBlock()
        {
            var market = id == Blocks.shang_futures.id || id == Blocks.shang_night.id ? Markets.ShangHaiFutures
                : id == Blocks.da_shang_futures.id || id == Blocks.da_shang_night.id ? Markets.DaLianFutures
                : id == Blocks.zheng_shang_futures.id || id == Blocks.zheng_shang_night.id ? Markets.ZhengZhouFutures
                : id == Blocks.GuangZhouFutures.id ? Markets.GuangZhouFutures
                : id == Blocks.ShanghaiEngery.id ? Markets.UCTF
                : id == Blocks.index_futures.id || id == Blocks.jinrong_futures.id ? Markets.IndexFuture
                : null;
            return market?.Info.OldID ?? 0;
        }

        public override string ToString() => name;
        public bool Equals(Block other) => other is not null && other.id == id;
        public override bool Equals(object obj) => obj is Block b && Equals(b);
        public override int GetHashCode() => id;
        public static bool operator ==(Block a, Block b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Block a, Block b) => !(a == b);
    }
}
