/*
 * Builds the process-wide IConfiguration once, in the static constructor. It reads two optional
 * Appsettings.xml files: one from a folder given by a path callback (or the product's
 * privotec/data folder), then one beside the application binaries, which wins on shared keys. If
 * any DefaultConfig key is missing, the built-in defaults are added as the lowest-priority source
 * and the configuration is built again. The DataCenter section is then bound into CacheOptions.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Memory;
using Microsoft.Extensions.Caching.Memory;
using Privotec.Core.Protocols;

namespace Privotec.Util
{
    public static class ConfigurationManager
    {
        public static CacheOptions<MemoryCacheOptions> CacheOptions = new CacheOptions<MemoryCacheOptions>();
        public static IConfiguration Configuration;

        /// <summary>
        /// Every key here is also required: if any one is missing from the built configuration, the
        /// fallback in the static constructor is used.
        /// </summary>
        private static Dictionary<string, string> DefaultConfig = new Dictionary<string, string>()
        {
            {"Hosts:Upass","http://upass.example"},
            {"Hosts:Auth","http://auth.example"},
            {"Hosts:SelfStock","http://selfstock.example"},

            //根节点
            {"DataCenter:Name", "Center"},

            //一级缓存存续时间（x秒）
            {"DataCenter:ExpireSeconds", "10"},

            //用来疏散瞬间缓存失效的分散时间-1（随机） MaxExpireSeed=2 则ExpireSeconds =15 ，一级缓存存在时间会变为[15,17]秒之间随机数
            {"DataCenter:MaxExpireSeed", "2"},

            //二级缓存，存储Http请求结果
            {"DataCenter:Caches:SizeLimit", "1024"},
            {"DataCenter:Caches:ExpirationScanFrequency", "60"},
            {"DataCenter:Caches:CompactionPercentage", "0.05"},

            {"DataCenter:RefreshSlice:SelfWatchList", "1000" },
            {"Logs:SaveLimitDays","10" }
        };

        static ConfigurationManager()
        {
            ConfigurationBuilder builder = new ConfigurationBuilder();
            try
            {
                // Null when no callback is registered, which leads to the product-path fallback.
                string iFinDFolder = Core.Conf.JGBMethodImpl.GetIFinDPathCallBack?.Invoke(Core.Conf.EPathType.PathTypeConf);
                if (string.IsNullOrEmpty(iFinDFolder))
                {
                    iFinDFolder = Path.Combine(PrivotecHelper.GetProductPath(), "privotec", "data");
                }
                //先加载读用户配置文件，后加载程序中的配置文件，这样如果存在相同的key，保证是配置文件中的覆盖你用户中的
                builder.AddXmlFile(Path.Combine(iFinDFolder, "Appsettings.xml"), true, false)
                                .AddXmlFile(Path.Combine(AppContext.BaseDirectory, "Appsettings.xml"), true, false);
                // Both files are optional (true) and are not watched for changes (false).
                Configuration = builder.Build();
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(ConfigurationManager)} Message:{e.Message}, stacktrace:{e.StackTrace}");
                // On failure every file source is dropped, so only the defaults can remain.
                // Configuration stays null if Build threw, which IsConfigExists treats as missing.
                builder.Sources.Clear();
            }
            finally
            {
                //测试环境没有配置文件，一些配置从开发平台获取，所以用到的配置需要本部赋初值
                if (!IsConfigExists())
                {
                    Logger.Error($"{nameof(ConfigurationManager)} Use Default Config");
                    // Index 0 is the lowest priority, so keys that exist in the files still win.
                    // Example: a file that has Hosts:Auth but lacks Logs:SaveLimitDays keeps its
                    // own Hosts:Auth and gets "10" for the missing key.
                    builder.Sources.Insert(0, new MemoryConfigurationSource { InitialData = DefaultConfig });
                    Configuration = builder.Build();
                }
                // Maps DataCenter:ExpireSeconds to CacheOptions.ExpireSeconds and
                // DataCenter:Caches:SizeLimit to CacheOptions.Caches.SizeLimit.
                ConfigurationBinder.Bind(Configuration.GetSection("DataCenter"), CacheOptions);
            }
        }

        /// <summary>
        /// 检查配置文件是否有效
        /// </summary>
        private static bool IsConfigExists()
        {
            if(Configuration == null) 
            {
                return false;
            }
            foreach (string k in DefaultConfig.Keys)
            {
                // A section exists when it has a value or child keys.
                if (!Configuration.GetSection(k).Exists())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
