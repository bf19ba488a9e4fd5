/*
 * Loads one colour scheme from a resource file: the constructor turns the file at the Uri into a
 * ResourceDictionary through PrivotecTheme and reads the scheme's name from it. The Modify methods
 * write into that dictionary, and Clone reloads from ColorUri.
 */
using System;
using Avalonia.Controls;
using Avalonia.Media;

namespace DrabeTia.UI
{
    /// <summary>
    /// <para>配色方案</para>
    /// <para>一套颜色方案。具体表现为：一个.axaml文本文件，通过<see cref="PrivotecTheme.LoadResourceDictionaryFromUri(Uri)"/>将文件转换为<see cref="ResourceDictionary"/>。
    /// <see cref="ResourceDictionary"/>是一个颜色Key到颜色的字典，从而实现颜色的索引支持</para>
    /// </summary>
    public class ThemeColorScheme
    {
        /// <summary>
        /// 方案对应的文件路径
        /// </summary>
        internal Uri ColorUri { get; private set; }
        internal ThemeColorScheme(Uri uri)
        {
            ColorUri = uri;
            ResourceDictionary = PrivotecTheme.LoadResourceDictionaryFromUri(uri);
            UniqueName = PrivotecTheme.LoadNamesFromResourceDictioanry(ResourceDictionary);
        }

        internal ThemeColorScheme Clone()
        {
            // Reloads from ColorUri instead of copying ResourceDictionary, so edits made on this
            // instance are absent from the clone.
            return new ThemeColorScheme(this.ColorUri);
        }
        public void ModifyBrush(string brushkey, string Targetbrushkey)
        {
            // Copies only the target brush's colour into a new brush at opacity 1.
            ResourceDictionary[brushkey] = new SolidColorBrush((ResourceDictionary[Targetbrushkey] as SolidColorBrush).Color, 1);
        }
        public void ModifyBrush(string brushkey, SolidColorBrush TargetBrush)
        {
            // A null or empty key, or a null brush, changes nothing.
            if (string.IsNullOrEmpty(brushkey) || TargetBrush == null)
            {

            }
            else
                ResourceDictionary[brushkey] = TargetBrush;
        }
        public void ModifyColor(string ColorKey, Color TargetColor)
        {
            ResourceDictionary[ColorKey] = TargetColor;
        }
        public MuiString2 UniqueName { get; private set; }
        public ResourceDictionary ResourceDictionary { get; private set; }
    }
}
