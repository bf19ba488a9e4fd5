/*
 * Lazily creates one instance of T for each T through Activator with nonPublic set to true, so T
 * may have a private constructor.
 */
namespace DrabeTia.Util
{
    /// <summary>
    /// 单例基类，该类为泛型，可以用于任何类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Singleton<T> where T : class
    {
        static volatile Lazy<T> instance;

        /// <summary>
        /// 获取该静态类的唯一实例
        /// </summary>
        public static T GetInstance()
        {
            if (instance == null)
            {
                // A double-checked lock on typeof(T) stores only one Lazy; that Lazy then runs the
                // constructor once.
                lock (typeof(T))
                {
                    if (instance == null)
                    {
                        instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));
                    }
                }
            }

            return instance.Value;
        }
    }
}
