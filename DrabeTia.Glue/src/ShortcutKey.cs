namespace DrabeTia.Glue
{
    /// <summary>
    /// 快捷键模型
    /// </summary>
    public class ShortcutKey
    {

        /// <summary>
        /// 功能名称
        /// </summary>
        public string Function { get; set; }

        /// <summary>
        /// 键值
        /// </summary>
        public object Key { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="function"></param>
        /// <param name="key"></param>
        public ShortcutKey(string function, string key)
        {
            Key = key;
            Function = function;
        }
    }
}
