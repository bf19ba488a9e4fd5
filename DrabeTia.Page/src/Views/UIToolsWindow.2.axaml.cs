/*
 * Shows a window of theme brushes and lets them be written back or reset. The constructor loads
 * the markup and then fills a wrap panel with one UIItem for each theme brush key containing
 * "Brush". SaveUI walks those items and writes each item's OriginalColor into the theme where it
 * differs. Reset applies a fixed dark color scheme to the application resources.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Threading;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI;

namespace DrabeTia.Page.Views
{
    public class UIToolsWindow : Window
    {
        public UIToolsWindow()
        {
            // Must run before InitTools, because FindControl only finds the panel once the markup
            // is loaded.
            this.InitializeComponent();
            DataContext = this;
            this.InitTools();
        }

        private void InitTools()
        {
            var wrapPanel = this.FindControl<WrapPanel>("wrapPanel");
            // Drops anything the markup placed in the panel, so it holds only the generated items.
            wrapPanel.Children.Clear();
            var allKeys = Theme.Brushes.GetAllKeys();
            List<IControl> list = new List<IControl>();
            foreach (var item in allKeys)
            {
                // The match is case-sensitive, so a key such as "AccentBrush" is kept but
                // "accentbrush" is not.
                if(item.Contains("Brush"))
                {
                    list.Add(new UIItem(item));
                }
            }
            wrapPanel.Children.AddRange(list);
        }

        public void SaveUI()
        {
            var wrapPanel = this.FindControl<WrapPanel>("wrapPanel");
            foreach (var item in wrapPanel.Children)
            {
                var control = item as UIItem;
                if(control != null)
                {
                    // Compares as text, so only items whose OriginalColor differs from the brush's
                    // string form are rewritten; Color.Parse throws if that text is not a color.
                    if(control.OriginalColor != Theme.Brushes[control.Key].ToString())
                    {
                        Theme.Brushes.ModifyBrush(control.Key ,new SolidColorBrush(Color.Parse(control.OriginalColor), 1.0));
                    }
                }
            }
        }

        public void Reset()
        {
            var theme = new StringBuilder();
            theme.Append("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColorsDark.xaml");
            var uri = new Uri(theme.ToString());
            var resource = new ResourceInclude()
            {
                Source = uri
            };
            // The scheme file is loaded as a merged dictionary inside a new dictionary, which
            // ApplyColorScheme then applies to the application's resources.
            var md = new ResourceDictionary();
            md.MergedDictionaries.Add(resource);
            Theme.ApplyColorScheme(Avalonia.Application.Current.Resources, md);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
