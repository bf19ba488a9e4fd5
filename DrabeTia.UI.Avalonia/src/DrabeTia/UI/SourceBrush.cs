/*
 * Resolves brush keys to brushes from the active colour scheme's resource dictionary. SourceBrush
 * keeps one shared instance in Current. Its constructor finds the scheme dictionary through
 * PrivotecTheme.FindResourceDictionary, using BrushKeys.F1 and the application resources. It finds
 * it again each time PrivotecTheme.NewThemeColorChanged fires, so lookups follow scheme switches.
 * The string indexer does the lookup on the UI thread and falls back to Transparent, GetAllKeys
 * lists the dictionary's keys, and ModifyBrush replaces an existing entry in place. BrushKeys
 * supplies the key strings that callers pass to the indexer.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace DrabeTia.UI
{
    /// <summary>
    /// 来源画刷
    /// </summary>
    public class SourceBrush
    {
        /// <summary>
        /// 在修改之前，应当首先调用<see cref="PrivotecTheme.NewCustomColorScheme"/>设定好自定义配色的名称
        /// </summary>
        internal static SourceBrush Current { get; set; } = new SourceBrush();

        /// <summary>
        /// Dictionary of the active scheme, replaced whenever the scheme change event fires; while
        /// it is null the indexer returns Transparent for every key.
        /// </summary>
        ResourceDictionary resourceDictionary = null;
        /// <summary>
        /// Reached only through the initialiser of Current, which runs on first use of SourceBrush;
        /// Application.Current must already exist by then because its Resources are read here.
        /// </summary>
        private SourceBrush()
        {
            // BrushKeys.F1 is the key passed to pick the scheme dictionary out of the application
            // resources; the handler below repeats the same call, so both paths select the same
            // dictionary.
            var d = PrivotecTheme.FindResourceDictionary(BrushKeys.F1, global::Avalonia.Application.Current.Resources as ResourceDictionary);
            resourceDictionary = d;
            // Without this subscription the indexer would keep reading the scheme that was active
            // when Current was created.
            PrivotecTheme.NewThemeColorChanged += Theme_ThemeColorChanged;
        }

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            // Swaps the whole cached reference rather than copying entries, so reads after the
            // event come from the new scheme, while brush objects returned earlier are left as
            // they were.
            resourceDictionary = PrivotecTheme.FindResourceDictionary(BrushKeys.F1, global::Avalonia.Application.Current.Resources as ResourceDictionary);
        }

        /// <summary>
        /// 索引器(由于XAML限制，下标暂定为string类型)
        /// </summary>
        /// <param name="brushkey">画刷kye<see cref="BrushKeys"/></param>
        /// <returns>画刷；如果出错返回Transparent</returns>
        public IBrush this[string brushkey]
        {
            // Example: this[BrushKeys.DataRise] looks up "Brush.DataRise"; an IBrush entry is
            // returned as is, any other non-null entry is turned into text and parsed as a brush,
            // and a missing or null entry gives Transparent.
            get
            {
                // This guard runs on the calling thread before any dispatching, so a null
                // dictionary or a null or empty key returns at once without involving the UI
                // thread.
                if (resourceDictionary == null || string.IsNullOrEmpty(brushkey))
                    return Brushes.Transparent;
                bool access = Dispatcher.UIThread.CheckAccess();
                // Dispatcher.UIThread.Invoke runs the lookup on the UI thread and blocks the
                // caller until the brush comes back, so callers on other threads still read the
                // dictionary only on the UI thread.
                return Dispatcher.UIThread.Invoke(() =>
                    {
                        // The null check makes a key that is present but holds null behave like a
                        // missing key.
                        if (resourceDictionary.TryGetValue(brushkey, out object r) && r != null)
                        {
                            // Non-brush entries, such as a Color value or a colour string, are
                            // converted through their text form by Brush.Parse, which builds a new
                            // brush on every read.
                            if (r is IBrush brush)
                                return brush;
                            else
                                return Brush.Parse(r.ToString());
                        }
                        else
                            return Brushes.Transparent;
                    }
                );
            }
        }

        /// <summary>
        /// 获取当前颜色的所有key
        /// </summary>
        public IEnumerable<string> GetAllKeys()
        {
            // Keys are converted with ToString, and Select is deferred, so the keys are read when
            // the result is enumerated, from the dictionary that was cached when this method was
            // called.
            return resourceDictionary.Keys.Select(it => it.ToString());
        }

        /// <summary>
        /// 修改当前配色方案
        /// </summary>
        /// <param name="key">要修改的key</param>
        /// <param name="brush">修改后该key对应的画刷</param>
        public void ModifyBrush(string key, SolidColorBrush brush)
        {
            // Only keys that already exist are replaced; an unknown key is ignored, so this method
            // never adds entries to a scheme.
            if (resourceDictionary.ContainsKey(key))
            {
                // Remove followed by Add changes the active scheme dictionary itself, so every
                // later indexer read sees the new brush.
                resourceDictionary.Remove(key);
                resourceDictionary.Add(key, brush);
            }
        }
    }

    /// <summary>
    /// 画刷索引
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// The private constructor prevents instances; every key is read as a static property such
        /// as BrushKeys.F1.
        /// </summary>
        private BrushKeys() { }
        /// <summary>
        /// Unlike the other keys, this one has no "Brush." prefix, so it names a differently named
        /// resource.
        /// </summary>
        public static string FullInterval1 { get; } = "FullScreen.Interval1";
        
        /// <summary>
        /// Holds the same resource key as Yellow6, so both names resolve to one entry, and changing
        /// that entry changes both.
        /// </summary>
        public static string DrawLineModule { get; } = "Brush.Yellow6";
        /// <summary>
        /// 透明
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";
        /// <summary>
        /// 窗口背景
        /// </summary>
        public static string F1 { get; } = "Brush.F1";
        /// <summary>
        /// 板块背景色
        /// </summary>
        public static string F2 { get; } = "Brush.F2";
        /// <summary>
        /// 卡片背景色
        /// </summary>
        public static string F3 { get; } = "Brush.F3";
        /// <summary>
        /// 画图背景色
        /// </summary>
        public static string F4 { get; } = "Brush.F4";
        /// <summary>
        /// 主要文字颜色
        /// </summary>
        public static string T1 { get; } = "Brush.T1";
        /// <summary>
        /// 次要文字颜色
        /// </summary>
        public static string T2 { get; } = "Brush.T2";
        /// <summary>
        /// 标示文字颜色
        /// </summary>
        public static string T3 { get; } = "Brush.T3";
        /// <summary>
        /// 普通文字颜色
        /// </summary>
        public static string T4 { get; } = "Brush.T4";
        /// <summary>
        /// 主要线条颜色
        /// </summary>
        public static string C1 { get; } = "Brush.C1";
        /// <summary>
        /// 次要线条颜色
        /// </summary>
        public static string C2 { get; } = "Brush.C2";
        /// <summary>
        /// 标示线条颜色
        /// </summary>
        public static string C3 { get; } = "Brush.C3";
        /// <summary>
        /// 普通线条颜色
        /// </summary>
        public static string C4 { get; } = "Brush.C4";
        /// <summary>
        /// 主要分割线颜色
        /// </summary>
        public static string L1 { get; } = "Brush.L1";
        /// <summary>
        /// 次要分割线颜色
        /// </summary>
        public static string L2 { get; } = "Brush.L2";
        /// <summary>
        /// 标示分割线颜色
        /// </summary>
        public static string L3 { get; } = "Brush.L3";
        /// <summary>
        /// 普通分割线颜色
        /// </summary>
        public static string L4 { get; } = "Brush.L4";
        /// <summary>
        /// 行情上涨
        /// </summary>
        public static string DataRise { get; } = "Brush.DataRise";
        /// <summary>
        /// 行情平盘
        /// </summary>
        public static string DataUnchanged { get; } = "Brush.DataUnchanged";
        /// <summary>
        /// 行情下跌
        /// </summary>
        public static string DataFall { get; } = "Brush.DataFall";
        /// <summary>
        /// K线上涨
        /// </summary>
        public static string CandleRise { get; } = "Brush.CandleRise";
        /// <summary>
        /// K线下跌
        /// </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";
        /// <summary>
        /// 数据值
        /// </summary>
        public static string DataFieldValue { get; } = "Brush.DataFieldValue";
        /// <summary>
        /// 趋势线
        /// </summary>
        public static string DataTrendLine { get; } = "Brush.DataTrendLine";
        /// <summary>
        /// 移动平均线
        /// </summary>
        public static string DataAveLine { get; } = "Brush.DataAveLine";
        /// <summary>
        /// 自选证券名称
        /// </summary>
        public static string SelfSecurityName { get; } = "Brush.SelfSecurityName";
        /// <summary>
        /// 证券名称
        /// </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";
        /// <summary>
        /// 红色 0虚拟红1鲜艳红2朱砂红3宝玉红4珊瑚红5胭脂红6桃红7嫣红8绯红9橘红10火红
        /// </summary>
        public static string Red1 { get; } = "Brush.Red1";

        /// <summary>
        /// Each shade key is "Brush." followed by the property name, and this series runs up to
        /// Red10; the colour families below follow the same pattern.
        /// </summary>
        public static string Red2 { get; } = "Brush.Red2";

        public static string Red3 { get; } = "Brush.Red3";

        public static string Red4 { get; } = "Brush.Red4";

        public static string Red5 { get; } = "Brush.Red5";

        public static string Red6 { get; } = "Brush.Red6";

        public static string Red7 { get; } = "Brush.Red7";

        public static string Red8 { get; } = "Brush.Red8";

        public static string Red9 { get; } = "Brush.Red9";

        public static string Red10 { get; } = "Brush.Red10";
        /// <summary>
        /// 绿色 0虚拟绿1鲜艳绿2松石绿3氽翠绿4孔雀绿5碧绿6嫩绿7木绿8深绿9橄榄绿10茶绿
        /// </summary>
        public static string Green1 { get; } = "Brush.Green1";

        public static string Green2 { get; } = "Brush.Green2";

        public static string Green3 { get; } = "Brush.Green3";

        public static string Green4 { get; } = "Brush.Green4";

        public static string Green5 { get; } = "Brush.Green5";

        public static string Green6 { get; } = "Brush.Green6";

        public static string Green7 { get; } = "Brush.Green7";

        public static string Green8 { get; } = "Brush.Green8";

        public static string Green9 { get; } = "Brush.Green9";

        public static string Green10 { get; } = "Brush.Green10";
        /// <summary>
        /// 青色 0虚拟青1鲜艳青2空青3蔚蓝青4宾蓝青5苍蓝青6虞蓝青7深蓝青8靛蓝青9鸽蓝青10藏蓝青
        /// </summary>
        public static string Blue1 { get; } = "Brush.Blue1";

        public static string Blue2 { get; } = "Brush.Blue2";

        public static string Blue3 { get; } = "Brush.Blue3";

        public static string Blue4 { get; } = "Brush.Blue4";

        public static string Blue5 { get; } = "Brush.Blue5";

        public static string Blue6 { get; } = "Brush.Blue6";

        public static string Blue7 { get; } = "Brush.Blue7";

        public static string Blue8 { get; } = "Brush.Blue8";

        public static string Blue9 { get; } = "Brush.Blue9";

        public static string Blue10 { get; } = "Brush.Blue10";

        /// <summary>
        /// DarkBlue1 to DarkBlue10 are a separate series from Blue, with their own resource keys.
        /// </summary>
        public static string DarkBlue1 { get; } = "Brush.DarkBlue1";

        public static string DarkBlue2 { get; } = "Brush.DarkBlue2";

        public static string DarkBlue3 { get; } = "Brush.DarkBlue3";

        public static string DarkBlue4 { get; } = "Brush.DarkBlue4";

        public static string DarkBlue5 { get; } = "Brush.DarkBlue5";

        public static string DarkBlue6 { get; } = "Brush.DarkBlue6";

        public static string DarkBlue7 { get; } = "Brush.DarkBlue7";

        public static string DarkBlue8 { get; } = "Brush.DarkBlue8";

        public static string DarkBlue9 { get; } = "Brush.DarkBlue9";

        public static string DarkBlue10 { get; } = "Brush.DarkBlue10";
        /// <summary>
        /// 天青 0虚拟天青色1半天青色2金天青色3湖天青色4油天青色5雾天青色6水天青色7玉天青色8梅天青色9冰天青色10晓天青色
        /// </summary>
        public static string Cyan1 { get; } = "Brush.Cyan1";

        public static string Cyan2 { get; } = "Brush.Cyan2";

        public static string Cyan3 { get; } = "Brush.Cyan3";

        public static string Cyan4 { get; } = "Brush.Cyan4";

        public static string Cyan5 { get; } = "Brush.Cyan5";

        public static string Cyan6 { get; } = "Brush.Cyan6";

        public static string Cyan7 { get; } = "Brush.Cyan7";

        public static string Cyan8 { get; } = "Brush.Cyan8";

        public static string Cyan9 { get; } = "Brush.Cyan9";

        public static string Cyan10 { get; } = "Brush.Cyan10";
        /// <summary>
        /// 黄色 0虚拟黄1尚黄2杏黄3樱草黄4缃黄5鹅黄6葡萄黄7象牙黄8橘黄色9香蕉黄10橙黄色
        /// </summary>
        public static string Yellow1 { get; } = "Brush.Yellow1";

        public static string Yellow2 { get; } = "Brush.Yellow2";

        public static string Yellow3 { get; } = "Brush.Yellow3";

        public static string Yellow4 { get; } = "Brush.Yellow4";

        public static string Yellow5 { get; } = "Brush.Yellow5";

        public static string Yellow6 { get; } = "Brush.Yellow6";

        public static string Yellow7 { get; } = "Brush.Yellow7";

        public static string Yellow8 { get; } = "Brush.Yellow8";

        public static string Yellow9 { get; } = "Brush.Yellow9";

        public static string Yellow10 { get; } = "Brush.Yellow10";

        /// <summary>
        /// Gold1 to Gold10 are distinct keys from Yellow1 to Yellow10.
        /// </summary>
        public static string Gold1 { get; } = "Brush.Gold1";

        public static string Gold2 { get; } = "Brush.Gold2";

        public static string Gold3 { get; } = "Brush.Gold3";

        public static string Gold4 { get; } = "Brush.Gold4";

        public static string Gold5 { get; } = "Brush.Gold5";

        public static string Gold6 { get; } = "Brush.Gold6";

        public static string Gold7 { get; } = "Brush.Gold7";

        public static string Gold8 { get; } = "Brush.Gold8";

        public static string Gold9 { get; } = "Brush.Gold9";

        public static string Gold10 { get; } = "Brush.Gold10";
        /// <summary>
        /// 橙(橘)色 0虚拟橙1柑橘色2橘红色3桔黄色4橙黄色5橙色6深橙色7黄橙色8金橙色9熟橙色10杏红
        /// </summary>
        public static string Orange1 { get; } = "Brush.Orange1";

        public static string Orange2 { get; } = "Brush.Orange2";

        public static string Orange3 { get; } = "Brush.Orange3";

        public static string Orange4 { get; } = "Brush.Orange4";

        public static string Orange5 { get; } = "Brush.Orange5";

        public static string Orange6 { get; } = "Brush.Orange6";

        public static string Orange7 { get; } = "Brush.Orange7";

        public static string Orange8 { get; } = "Brush.Orange8";

        public static string Orange9 { get; } = "Brush.Orange9";

        public static string Orange10 { get; } = "Brush.Orange10";
        /// <summary>
        /// 粉 0虚拟粉1嫣粉色2妃色3水粉色4杏粉色5薄粉色6红粉色7玫瑰红8海棠红9珊瑚粉色10品红
        /// </summary>
        public static string Pink1 { get; } = "Brush.Pink1";

        public static string Pink2 { get; } = "Brush.Pink2";

        public static string Pink3 { get; } = "Brush.Pink3";

        public static string Pink4 { get; } = "Brush.Pink4";

        public static string Pink5 { get; } = "Brush.Pink5";

        public static string Pink6 { get; } = "Brush.Pink6";

        public static string Pink7 { get; } = "Brush.Pink7";

        public static string Pink8 { get; } = "Brush.Pink8";

        public static string Pink9 { get; } = "Brush.Pink9";

        public static string Pink10 { get; } = "Brush.Pink10";
        /// <summary>
        /// 紫(品)色 0虚拟紫1藕荷色2丁香色3芍药色4牡丹色5紫色6紫烟色7藕色8蒿灰色9青蓝色10藏青色
        /// </summary>
        public static string Purple1 { get; } = "Brush.Purple1";

        public static string Purple2 { get; } = "Brush.Purple2";

        public static string Purple3 { get; } = "Brush.Purple3";

        public static string Purple4 { get; } = "Brush.Purple4";

        public static string Purple5 { get; } = "Brush.Purple5";

        public static string Purple6 { get; } = "Brush.Purple6";

        public static string Purple7 { get; } = "Brush.Purple7";

        public static string Purple8 { get; } = "Brush.Purple8";

        public static string Purple9 { get; } = "Brush.Purple9";

        public static string Purple10 { get; } = "Brush.Purple10";
        /// <summary>
        /// 灰(银)色 0虚拟灰1银色2雪色3鼠灰4灰绿5铁灰6铅灰7深灰8墨灰9胶灰10黎色
        /// </summary>
        public static string Gray1 { get; } = "Brush.Gray1";

        public static string Gray2 { get; } = "Brush.Gray2";

        public static string Gray3 { get; } = "Brush.Gray3";

        public static string Gray4 { get; } = "Brush.Gray4";

        public static string Gray5 { get; } = "Brush.Gray5";

        public static string Gray6 { get; } = "Brush.Gray6";

        public static string Gray7 { get; } = "Brush.Gray7";

        public static string Gray8 { get; } = "Brush.Gray8";

        public static string Gray9 { get; } = "Brush.Gray9";

        /// <summary>
        /// Last key of the Gray series; these properties only name resources, so whether a key
        /// resolves depends on the entries of the active scheme.
        /// </summary>
        public static string Gray10 { get; } = "Brush.Gray10";
    }

}
