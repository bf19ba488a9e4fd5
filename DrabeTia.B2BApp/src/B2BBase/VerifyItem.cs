/*
 * Holds one login verification choice, a verify type with its display text, where the text falls
 * back to empty when printed.
 */
namespace DrabeTia.B2BApp.B2BBase
{
    public struct VerifyItem
    {
        public VerifyItem(VerifyType type, string text)
        {
            Type = type;
            Text = text;
        }
        public VerifyType Type { get; set; }
        public string Text { get; set; }
        public override string ToString()
        {
            return Text ?? string.Empty;
        }
        /// <summary>
        /// Equality looks only at the type and ignores the text.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is VerifyItem && ((VerifyItem)obj).Type.Equals(Type);
        }
        public override int GetHashCode() => base.GetHashCode();
    }
}
