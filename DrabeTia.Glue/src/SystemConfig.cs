/*
 * Keeps four display preferences for the current user in a JSON file in the user config folder:
 * K-line zoom, cyclic page turning through the watch list, vertical scroll mode, and where added
 * stocks go. One process-wide instance is created lazily. The constructor reads the file once and
 * copies each recognised key straight into its backing field, so loading never writes back. Each
 * property setter goes through SaveAndSelfChanged, which stores the new value and rewrites the
 * whole file at once when the value differs. A separate interlocked flag lets one caller at a time
 * claim the settings for editing.
 */
using Avalonia;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Platform;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace DrabeTia.Glue
{
    /// <summary>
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
        // the names the lists use: a whole page per notch, or a few rows (one on the watch-assist panel)
        SingleXTable = Screen,
        rollByOne = Screen,
        PerLine = Group,
    }

    /// <summary>
    /// K线缩放方式（系统设置下拉框的序号）
    /// </summary>
    public enum EnumZoomKline
    {
        /// <summary>
        /// 鼠标滚轮缩放，Ctrl+滚轮切换
        /// </summary>
        ScrollZoom,
        WheelSwitchK = ScrollZoom,
        /// <summary>
        /// Ctrl+鼠标滚轮缩放，滚轮切换
        /// </summary>
        CleckZoom,
        WheelSwitchPriorityZoomK = CleckZoom,
    }

    /// <summary>
    /// 加自选股自动换分组的方式（系统设置下拉框的序号）
    /// </summary>
    public enum EnumAddStock
    {
    }

    public class SystemConfig
    {
        #region 系统参数状态锁
        /// <summary>
        /// 0 means free and 1 means claimed. It is only touched through Interlocked, so concurrent
        /// callers see a single winner.
        /// </summary>
        private int windowOpenUsingSource = 0;
        /// <summary>
        /// CAS锁,确定修改系统参数
        /// </summary>
        /// <returns></returns>
        public bool isSourceCanUse()
        {
            // Exchange writes 1 and returns the previous value, so only the caller that found 0
            // gets true. For example, the first call gets true and a second call gets false until
            // ReleaseSource resets the flag.
            return (0 == System.Threading.Interlocked.Exchange(ref windowOpenUsingSource, 1));
        }
        /// <summary>
        /// 修改结束,释放系统参数
        /// </summary>
        public void ReleaseSource()
        {
            // Resets the flag unconditionally, so only the caller that got true should call it;
            // any other caller would drop the current holder's claim.
            System.Threading.Interlocked.Exchange(ref windowOpenUsingSource, 0);
        }
        #endregion

        public static SystemConfig Instance { get { return _lazyInstance.Value; } }
        /// <summary>
        /// Lazy&lt;T&gt; with no factory uses the public parameterless constructor below. The file
        /// is therefore read on first access to Instance, and the default thread-safe mode builds
        /// the object once.
        /// </summary>
        static Lazy<SystemConfig> _lazyInstance = new Lazy<SystemConfig>();
        //(K线缩放)
        private EnumZoomKline _zoomKline;

        /// <summary>
        /// (是否循环翻页自选股 true:循环  false：非循环)
        /// </summary>
        private bool _isCyclePageTurning;

        /// <summary>
        /// 加自选股自动换分组的方式
        /// </summary>
        private EnumAddStock _addStock;

        //数据对象保存文件路径
        private static string systemConfigPath
        {
            // Rebuilt on every access from the user config folder, which the constructor creates
            // before reading.
            get { return Path.Combine(AppPath.UserConfigFolder, "SystemConfig.json"); }
        }

        /// <summary>
        /// 垂直滚动
        /// </summary>
        private EnumVerticalScroll _verticalScroll = EnumVerticalScroll.Screen;

        /// <summary>
        /// 加载json文件 否则采用先赋默认值
        /// </summary>
        public SystemConfig()
        {
            AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.UserConfigFolder));
            // With no file, every field keeps its initial value: zero values for the enums and the
            // bool, and Screen for vertical scroll.
            if (File.Exists(systemConfigPath))
            {
                string fs = System.IO.File.ReadAllText(systemConfigPath, System.Text.Encoding.UTF8);
                try
                {
                    var readData = JsonConvert.DeserializeObject(fs);
                    if (readData != null)
                    {
                        // A JSON document whose root is not an object makes this cast throw. That
                        // lands in the catch below, and all defaults stay.
                        var j = (Newtonsoft.Json.Linq.JObject)readData;
                        if (j != null)
                        {
                            Newtonsoft.Json.Linq.JToken o;
                            if (j.TryGetValue("ZoomKline", out o))
                            {
                                EnumZoomKline zoomKline;
                                // Enum.TryParse accepts either the member name or its number as
                                // text. Unknown text leaves the default in place instead of
                                // failing the whole load.
                                if (Enum.TryParse<EnumZoomKline>(o.ToString(), out zoomKline))
                                {
                                    _zoomKline = zoomKline;
                                }
                            }
                            Newtonsoft.Json.Linq.JToken pt;
                            if (j.TryGetValue("IsCyclePageTurning", out pt))
                            {
                                bool bs;
                                // Boolean.TryParse ignores case, so both the True produced by
                                // token text and a lower-case true parse.
                                if (Boolean.TryParse(pt.ToString(), out bs))
                                {
                                    _isCyclePageTurning = bs;
                                }
                            }
                            Newtonsoft.Json.Linq.JToken jo;
                            if (j.TryGetValue("VerticalScroll", out jo))
                            {
                                if (Enum.TryParse<EnumVerticalScroll>(jo.ToString(), out var s))
                                {
                                    _verticalScroll = s;
                                }
                            }
                            Newtonsoft.Json.Linq.JToken addStock;
                            if (j.TryGetValue("AddStock", out addStock))
                            {
                                if (Enum.TryParse<EnumAddStock>(addStock.ToString(), out var s))
                                {
                                    _addStock = s;
                                }
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown, so a corrupt file still yields a usable
                    // instance with defaults for every key not yet read.
                    Privotec.Core.Protocols.Logger.Error(e.GetMessageAndStackTrace(nameof(SystemConfig)), true);
                }

            }
        }

        //关联覆写，数据覆写到json文件
        private void SaveAndSelfChanged<T>(ref T source, T value)
        {
            // For the value-type properties here the null test always passes. The Equals test
            // skips the write when the value is unchanged, so assigning the same setting again
            // causes no file I/O.
            if (value != null &&
                !value.Equals(source))
            {
                // Assigned before serializing so the written JSON already holds the new value.
                // Serialization covers the public properties of this object, so the file always
                // holds the full set of settings.
                source = value;
                try
                {
                    string ds = JsonConvert.SerializeObject(this);
                    if (!File.Exists(systemConfigPath))
                    {
                        File.Create(systemConfigPath).Close();
                    }
                    // The path goes through the IFormulas service's AddAccess777Rule before the
                    // write, so an Avalonia locator with that service registered must exist.
                    MyAppBuilderDesktopExtensions.PlatfromFormulas?.AddAccess777Rule(systemConfigPath);
                    File.WriteAllText(systemConfigPath, ds, System.Text.Encoding.UTF8);
                }
                catch (Exception e)
                {
                    // On failure the in-memory value stays changed while the file keeps the old
                    // one until the next successful write.
                    Privotec.Core.Protocols.Logger.Error(e.GetMessageAndStackTrace(), true);

                }
            }
        }

        /// <summary>
        /// (K线缩放)
        /// </summary>
        [JsonProperty]//json反射机制
        public EnumZoomKline ZoomKline
        {
            get { return _zoomKline; }
            set { this.SaveAndSelfChanged(ref _zoomKline, value); }
        }

        /// <summary>
        /// (是否循环翻页自选股 true:循环  false：非循环)
        /// </summary>
        [JsonProperty]
        public bool IsCyclePageTurning
        {
            get { return _isCyclePageTurning; }
            set { this.SaveAndSelfChanged(ref _isCyclePageTurning, value); }
        }

        /// <summary>
        /// 垂直显示方式
        /// </summary>
        [JsonProperty]
        public EnumVerticalScroll VerticalScroll
        {
            get { return _verticalScroll; }
            set { this.SaveAndSelfChanged(ref _verticalScroll, value); }
        }

        /// <summary>
        /// 加股票自动向谁分组（更改的时候）
        /// </summary>
        public EnumAddStock AddStock
        {
            get { return _addStock; }
            set { this.SaveAndSelfChanged(ref _addStock, value); }
        }

    }
}
