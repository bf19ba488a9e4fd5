namespace Privotec.Core.Extension
{
    public static class EnumerableExtension
    {
        /// <summary>The item at the index, when the index lies within the list.</summary>
        public static bool TryEnumerable<T>(this IList<T> list, int index, out T value)
        {
            var found = list is not null && index >= 0 && index < list.Count;
            value = found ? list[index] : default;
            return found;
        }
    }
}
