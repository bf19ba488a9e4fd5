/*
 * Provides one lazily created settings object whose constructor loads four options from a UTF-8
 * JSON file in the user config folder. Each setter writes the whole object back to that file when
 * its value changes. A separate one-slot flag is taken with isSourceCanUse and freed with
 * ReleaseSource, so only one caller holds it at a time. Read and write errors are logged rather
 * than thrown.
 */
using Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Platform;
using Privotec.Core.Protocols;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace DrabeTia.Glue
{/// <summary>
 /// K 线垂直滚动选项
 /// </summary>
    public enum EnumVerticalScroll
    {
        /// <summary>
        /// 单个 K 线显示期间的数据数量
        /// </summary>
        Group,
        /// <summary>
        /// 整个 kline chart 窗口显示的数据数量
        /// </summary>
        Screen,
    }

    /// <summary>
    /// 系统配置
    /// </summary>
    public class SystemConfig
    {
        /// <summary>
        /// 0 means free and 1 means taken; it is only changed through Interlocked, so concurrent
        /// callers see a single winner.
        /// </summary>
        private int windowOpenUsingSource;

        /// <summary>
        /// 检测源是否被使用，为取消使用（当前操作如果用完资源，则释放），可以直接拿来使用
        /// </summary>
        public bool isSourceCanUse()
        {
            // Sets the flag to 1 and reports whether it was 0 before, so the first caller gets
            // true and later callers get false until ReleaseSource runs.
            return Interlocked.Exchange(ref windowOpenUsingSource, 1) == 0;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void ReleaseSource()
        {
            // Resets the flag unconditionally, even if this caller never took it.
            Interlocked.Exchange(ref windowOpenUsingSource, 0);
        }

        /// <summary>
        /// Created on first access through Lazy's default constructor, which runs the file-reading
        /// constructor once.
        /// </summary>
        public static SystemConfig Instance { get => _lazyInstance.Value; }

        private static string systemConfigPath => Path.Combine(AppPath.UserConfigFolder, "SystemConfig.json");

        private EnumVerticalScroll _verticalScroll = EnumVerticalScroll.Screen;

        public SystemConfig()
        {
            // Makes sure the folder exists before the read here and the later writes in
            // SaveAndSelfChanged.
            AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.UserConfigFolder));
            if (File.Exists(systemConfigPath))
            {
                var str = File.ReadAllText(systemConfigPath, Encoding.UTF8);
                try
                {
                    // JSON that is not an object is ignored. Each key is parsed on its own, so a
                    // missing or invalid entry keeps its field default while the other keys still
                    // load.
                    if (JsonConvert.DeserializeObject(str) is JObject obj)
                    {
                        if (obj.TryGetValue(nameof(ZoomKline), out JToken jtoken) && Enum.TryParse(jtoken.ToString(), out EnumZoomKline value))
                        {
                            _zoomKline = value;
                        }
                        if (obj.TryGetValue(nameof(IsCyclePageTurning), out jtoken) && bool.TryParse(jtoken.ToString(), out bool bolVal))
                        {
                            _isCyclePageTurning = bolVal;
                        }
                        if (obj.TryGetValue(nameof(VerticalScroll), out jtoken) && Enum.TryParse(jtoken.ToString(), out EnumVerticalScroll verticalScroll))
                        {
                            _verticalScroll = verticalScroll;
                        }
                        if (obj.TryGetValue(nameof(AddStock), out jtoken) && Enum.TryParse(jtoken.ToString(), out EnumAddStock AddStockValue))
                        {
                            _addStock = AddStockValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only logged; fields read before the error keep their loaded values and the
                    // rest keep their defaults.
                    Logger.Error(ex.GetMessageAndStackTrace(nameof(SystemConfig)), true);
                }
            }
        }

        /// <summary>
        /// Shared setter body. It skips null or unchanged values, so the file is written only on a
        /// real change. It then stores the value and serializes the whole instance, not just one
        /// field.
        /// </summary>
        private void SaveAndSelfChanged<T>(ref T source, T value)
        {
            if (value == null || value.Equals(source)) return;
            source = value;
            try
            {
                var str = JsonConvert.SerializeObject(this);
                if (!File.Exists(systemConfigPath))
                {
                    // Creates the file first so the access rule is applied to an existing path
                    // before the write.
                    File.Create(systemConfigPath).Close();
                }
                AvaloniaLocator.Current.GetService<IFormulas>().AddAccess777Rule(systemConfigPath);
                File.WriteAllText(systemConfigPath, str, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the new value stays in memory.
                Logger.Error(ex.GetMessageAndStackTrace(), true);
            }
        }
        private EnumZoomKline _zoomKline;
        /// <summary>
        /// k 线图，缩放选项
        /// </summary>
        [JsonProperty]
        public EnumZoomKline ZoomKline { get => _zoomKline; set => SaveAndSelfChanged(ref _zoomKline, value); }
        private bool _isCyclePageTurning;
        /// <summary>
        /// 是否循环翻看股票
        /// </summary>
        [JsonProperty]
        public bool IsCyclePageTurning { get => _isCyclePageTurning; set => SaveAndSelfChanged(ref _isCyclePageTurning, value); }

        /// <summary>
        /// K 线垂直滚动选项
        /// </summary>
        [JsonProperty]
        public EnumVerticalScroll VerticalScroll { get => _verticalScroll; set => SaveAndSelfChanged(ref _verticalScroll, value); }

        EnumAddStock _addStock;
        public EnumAddStock AddStock { get => _addStock; set => SaveAndSelfChanged(ref _addStock, value); }

        private static Lazy<SystemConfig> _lazyInstance = new Lazy<SystemConfig>();
    }
}
