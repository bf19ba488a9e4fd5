/*
 * Settings bound from the DataCenter configuration section: expiry values, cache options of type T
 * and refresh slices.
 */
namespace Privotec.Util
{
    public class CacheOptions<T>
    {
        public string Name { get; set; }
        public int ExpireSeconds { get; set; }
        public int MaxExpireSeed { get; set; }
        public T Caches { get; set; }
        public RefreshSliceOptions RefreshSlice { get; set; }
    }
}
