/*
 * List helpers the grid view models call: add an item only when the list does not hold it yet.
 */
namespace Privotec.Core.Extension
{
    public static class ListExtension
    {
        public static bool TryAddWithoutDuplicates<T>(this List<T> list, T item)
        {
            if (list.Contains(item)) return false;
            list.Add(item);
            return true;
        }
    }
}
