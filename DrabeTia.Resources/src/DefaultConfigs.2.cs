/*
 * Exposes two default JSON configurations, each read afresh from its embedded file on every
 * property access.
 */
namespace DrabeTia.Resources
{
    public static class DefaultConfigs
    {
        public static string Chips => Resources.GetStringByPath("DefaultConfigs/ChipsConfig.json");
        public static string SelfBlock => Resources.GetStringByPath("DefaultConfigs/SelfBlockConfig.json");
    }
}
