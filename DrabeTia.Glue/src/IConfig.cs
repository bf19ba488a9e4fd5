/*
 * The contract every settings node of the user configuration keeps: export to and import from a
 * document node, merge a user node over a default one, and an updated flag that the owner reads to
 * decide whether to save.
 */
namespace DrabeTia.Glue
{
    /// <summary>
    /// 配置节点
    /// </summary>
    public interface IConfig<T>
    {
        /// <summary>
        /// 是否被修改过
        /// </summary>
        bool IsUpdated { get; set; }

        T ExportConfig();

        void ImportConfig(T config);

        /// <summary>
        /// 以默认配置为准，合并用户配置；用户配置可为null
        /// </summary>
        void ImportMergedConfig(T config_default, T config_user);

        void UpdatedMarkAs(bool updated, UpdateMethod method = UpdateMethod.Direct);
    }

    /// <summary>
    /// 标记更新的方式
    /// </summary>
    public enum UpdateMethod
    {
        /// <summary>
        /// 只标记自己
        /// </summary>
        Direct,
        /// <summary>
        /// 连同子节点一起标记
        /// </summary>
        Recursion,
    }
}
