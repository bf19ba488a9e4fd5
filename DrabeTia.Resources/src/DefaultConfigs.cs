/*
 * Returns embedded default chip and self-block JSON configurations as text, reread on each access.
 */
namespace DrabeTia.Resources
{
    public static class DefaultConfigs
    { 
        public static string Chips => Resources.GetStringByPath("DefaultConfigs/ChipsConfig.json");

        public static string SelfBlock => Resources.GetStringByPath("DefaultConfigs/SelfBlockConfig.json");
    }
}
