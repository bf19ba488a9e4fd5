namespace Privotec.Core
{
    /// <summary>A security's code within its market (e.g. 601375). Equal when the text is.</summary>
    public sealed class Code : IEquatable<Code>
    {
        private readonly string value;

        public Code(string code) => value = code?.Trim() ?? string.Empty;

        public static readonly Code BadCode = new Code(string.Empty);

        public static bool IsNullOrBad(Code code) => code is null || code.value.Length == 0;

        public override string ToString() => value;
        public bool Equals(Code other) => other is not null && other.value == value;
        public override bool Equals(object obj) => obj is Code c && Equals(c);
        public override int GetHashCode() => value.GetHashCode();
        public static bool operator ==(Code a, Code b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Code a, Code b) => !(a == b);
    }
}
