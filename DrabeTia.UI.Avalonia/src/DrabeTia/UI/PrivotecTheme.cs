/*
 * Colour-scheme access: Brushes looks brushes up by key in the active scheme, FindResourceDictionary
 * finds the dictionary that holds a key (looking into merged dictionaries and the loaded content of
 * ResourceIncludes), and ApplyColorScheme puts a scheme in place of the merged dictionary that holds
 * the current one and raises NewThemeColorChanged.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;

namespace DrabeTia.UI
{
    public static class PrivotecTheme
    {
        public static SourceBrush Brushes => SourceBrush.Current;

        public static event EventHandler NewThemeColorChanged;

        public static ResourceDictionary FindResourceDictionary(string key, ResourceDictionary dictionary)
        {
            if (dictionary == null)
                return null;
            if (dictionary.ContainsKey(key))
                return dictionary;
            foreach (var provider in dictionary.MergedDictionaries)
            {
                var found = FindResourceDictionary(key, AsDictionary(provider));
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void ApplyColorScheme(IResourceDictionary resources, ResourceDictionary scheme)
        {
            var merged = resources.MergedDictionaries;
            int index = merged.Count;
            for (int i = 0; i < merged.Count; i++)
            {
                if (FindResourceDictionary(BrushKeys.F1, AsDictionary(merged[i])) != null)
                {
                    index = i;
                    merged.RemoveAt(i);
                    break;
                }
            }
            merged.Insert(index, scheme);
            NewThemeColorChanged?.Invoke(null, EventArgs.Empty);
        }

        private static ResourceDictionary AsDictionary(IResourceProvider provider) => provider switch
        {
            ResourceDictionary d => d,
            ResourceInclude include => include.Loaded as ResourceDictionary,
            _ => null,
        };
    }
}
