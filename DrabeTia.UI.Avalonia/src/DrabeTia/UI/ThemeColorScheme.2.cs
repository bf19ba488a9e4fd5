/*
 * Wraps one editable colour scheme. It loads a resource dictionary from a URI and reads its
 * multilingual name from that dictionary, then lets callers overwrite brush and colour entries in
 * place.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.UI.Properties;
using DrabeTia.Util.NotificationService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.XPath;

namespace DrabeTia.UI
{
    public class ThemeColorScheme
    {
        internal Uri ColorUri { get; private set; }// 主题颜色所在的资源文件目录
        internal ThemeColorScheme(Uri uri)
        {         
            this.ColorUri = uri;
            this.ResourceDictionary = Theme.LoadResourceDictionaryFromUri(uri);
            this.UniqueName = Theme.LoadNamesFromResourceDictioanry(ResourceDictionary);
        }
        internal ThemeColorScheme Clone() =>new ThemeColorScheme(ColorUri);
        public void ModifyBrush(string brushkey, string Targetbrushkey)
        {
            // Copies only the colour of the SolidColorBrush under Targetbrushkey into a new brush
            // at opacity 1, so a half-transparent source becomes opaque. A value that is not a
            // SolidColorBrush makes the cast null, and reading Color then throws.
            ResourceDictionary[brushkey] = new SolidColorBrush(((ResourceDictionary as IDictionary<object,object>)[Targetbrushkey] as SolidColorBrush).Color, 1);
        }
        public void ModifyBrush(string brushkey, SolidColorBrush TargetBrush)
        {
            // A null or empty key, or a null brush, is ignored; any other key is added or
            // replaced.
            if (string.IsNullOrEmpty(brushkey) || TargetBrush == null)
            {
                return;
            }

            ResourceDictionary[brushkey] = TargetBrush;
        }
        public void ModifyColor(string ColorKey, Color TargetColor)
        {
            ResourceDictionary[ColorKey]= TargetColor;
        }
        public MuiString2 UniqueName { get; private set; }
        public ResourceDictionary ResourceDictionary { get; private set; }
    }
}
