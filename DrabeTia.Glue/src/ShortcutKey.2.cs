/*
 * Pairs a function name with its key; the constructor takes the key as text, although Key is typed
 * as object.
 */
namespace DrabeTia.Glue
{
    #region 2.2具体数据结构

    using Newtonsoft.Json.Linq;

    #region 2.2.1配置结构

    public class ShortcutKey
    {
        public string Function { get; set; }

        public object Key { get; set; }

        public ShortcutKey(string function, string key)
        {
            this.Key = key;
            this.Function = function;
        }
    }

    #endregion

    #endregion
}
