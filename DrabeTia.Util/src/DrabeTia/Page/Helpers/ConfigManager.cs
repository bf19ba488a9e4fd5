/*
 * Keeps one settings object of type T as indented UTF-8 JSON in the per-account config folder, and
 * holds the last saved value in Setting. Load returns Setting once it is set. Otherwise Load reads
 * the file, or, when there is no file and a default JSON string was given, parses the default and
 * writes it out through Save. Save makes sure the file exists, applies the platform access rule to
 * it, writes it, and then updates Setting. Both methods log failures as warnings and swallow them.
 */
using Privotec.Core.Protocols;
using DrabeTia.Util;
using Newtonsoft.Json;
using DrabeTia.Util.Platform;

namespace DrabeTia.Page.Helpers
{
  /// <summary>
  /// 配置文件存储
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class ConfigManager<T> where T : class
  {
    private readonly string _configFileName;
    public T Setting { get; private set; }

    /// <summary>
    /// 配置文件存储
    /// </summary>
    /// <param name="configName">配置文件名称</param>
    /// <param name="defaultConfig">默认初始配置</param>
    public ConfigManager(string configName, string defaultConfig = "")
    {
      // The folder is resolved once, at construction, so the account logged in at that moment
      // decides which per-user folder is used; AppPath.UserConfigFolder also creates that folder.
      _configFileName = Path.Combine(AppPath.UserConfigFolder, configName);
      _defaultConfig = defaultConfig;
    }
    private readonly string _defaultConfig;

    /// <summary>
    /// 保存配置文件
    /// </summary>
    public void Save(T config)
    {
      try
      {
        var result = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented);
        if (!File.Exists(_configFileName))
        {
          // 不存在文件，将信息写到文件中
          File.Create(_configFileName).Close();
        }
        MyAppBuilderDesktopExtensions.PlatfromFormulas?.AddAccess777Rule(_configFileName);
        File.WriteAllText(_configFileName, result, System.Text.Encoding.UTF8);
        // Setting changes only after the write succeeds, so a failed save leaves the previous
        // cached value in place.
        Setting = config;
      }
      catch (Exception ex)
      {
        Logger.Warning("配置保存失败：" + ex.Message);
      }
    }

    /// <summary>
    /// 加载配置文件
    /// </summary>
    public T Load()
    {
      // Only Save sets Setting, so a value read from the file is not cached, and each Load reads
      // the file again until a Save happens.
      if (Setting is not null)
        return Setting;
      // Stays null when there is neither a file nor a default, or when reading or parsing throws.
      T result = default;
      try
      {
        if (File.Exists(_configFileName))
        {
          var strList = File.ReadAllText(_configFileName, System.Text.Encoding.UTF8);
          result = JsonConvert.DeserializeObject<T>(strList);
        }
        else
        {
          if (!string.IsNullOrWhiteSpace(_defaultConfig))
          {
            result = JsonConvert.DeserializeObject<T>(_defaultConfig);
            // Writing the default also caches it, so later Load calls return it without parsing
            // again.
            Save(result);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Warning("加载配置文件失败：" + ex.Message + ex.StackTrace);
      }
      return result;
    }
  }
}
