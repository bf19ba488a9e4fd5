/*
 * Serves brushes of the current colour scheme by key through one shared instance. Its constructor
 * and the theme's colour-changed handler both search the application resources for the dictionary
 * that holds the F1 brush key. Reads, key listing and edits therefore always go to the dictionary
 * that was found most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;


namespace DrabeTia.UI
{
    public class SourceBrush
    {
        internal static SourceBrush Current { get; set; } = new SourceBrush();
        ResourceInclude resourceInclude;
        private SourceBrush()
        {       
            resourceInclude = Theme.FindResourceDictionary(BrushKeys.F1, global::Avalonia.Application.Current.Resources as ResourceDictionary);
            Theme.NewThemeColorChanged += Theme_ThemeColorChanged;
        }
        private void Theme_ThemeColorChanged(object sender,EventArgs e)
        {
            resourceInclude = Theme.FindResourceDictionary(BrushKeys.F1, global::Avalonia.Application.Current.Resources as ResourceDictionary);
        }
        public IBrush this[string brushkey]
        {
            get
            {
                // A null or empty key gives a transparent brush without touching the dictionary.
                if (string.IsNullOrEmpty(brushkey))
                {
                    return Brushes.Transparent;
                }
                return resourceInclude.Loaded[brushkey] as IBrush;
            }
        }
        public IEnumerable<string> GetAllKeys()
        {
            return resourceInclude.Loaded.Keys.Select<object,string>(it=>it.ToString());
        }
        public void ModifyBrush(string key,SolidColorBrush brush)
        {
            // Keys that are not already present are ignored, so this can only replace existing
            // brushes and never add new ones.
            if (resourceInclude.Loaded.ContainsKey(key))
            {
                resourceInclude.Loaded[key] = brush;
            }
        }
    }
}
