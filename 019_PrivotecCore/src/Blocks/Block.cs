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

        public static readonly Block BadBlock = new Block(0, string.Empty);

        public bool IsBad() => id == 0;

        public override string ToString() => name;
        public bool Equals(Block other) => other is not null && other.id == id;
        public override bool Equals(object obj) => obj is Block b && Equals(b);
        public override int GetHashCode() => id;
        public static bool operator ==(Block a, Block b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Block a, Block b) => !(a == b);
    }
}
