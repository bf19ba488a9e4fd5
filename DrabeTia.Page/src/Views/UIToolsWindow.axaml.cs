/*
 * Lists one editor item per theme brush key in a wrap panel, writes changed colours back into the
 * theme brushes and re-applies the dark colour scheme from an embedded resource. The window is its
 * own data context, so the Save and Reset buttons reach SaveUI and Reset by reflection binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;
using DrabeTia.UI.Avalonia.CommonControls;

namespace DrabeTia.Page.Views
{
 public class UIToolsWindow : WindowImplBase
    {
        
        public UIToolsWindow()
        {
            // Must run before InitTools, because FindControl only finds wrapPanel once the XAML is
            // loaded.
            this.InitializeComponent();
            this.DataContext = this;
            InitTools();
        }

        void InitTools()
        {
            var panel = this.FindControl<WrapPanel>("wrapPanel");
            panel.Children.Clear();
            //主题色列表
            var keys = PrivotecTheme.Brushes.GetAllKeys();
            List<Control> dynamicControls = new List<Control>();
            foreach (var item in keys)
            {
                if (item.Contains("Brush"))
                {
                    dynamicControls.Add(new UIItem(item));
                }
            }

            panel.Children.AddRange(dynamicControls);
        }

        public void SaveUI()
        {
            var panel = this.FindControl<WrapPanel>("wrapPanel");

            foreach(var item in panel.Children)
            {
                if(item is UIItem uiItem)
                {
                    // Compares strings: the item's OriginalColor against the brush's ToString
                    // form; only differing items write a SolidColorBrush parsed from OriginalColor
                    // back into the theme.
                    if (uiItem.OriginalColor != PrivotecTheme.Brushes[uiItem.Key].ToString())
                    {
                        //保存
                        PrivotecTheme.Brushes.ModifyBrush(uiItem.Key, new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse(uiItem.OriginalColor)));                        
                    }
                }
            }

        }

        public void Reset()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColorsDark.xaml");
            var ri = new Uri(sb.ToString());
            // The scheme file is wrapped in a ResourceInclude merged into a fresh dictionary,
            // which ApplyColorScheme applies to the application resources.
            ResourceInclude resInclude = new ResourceInclude(ri) { Source = ri };
            var resDic = new ResourceDictionary();
            resDic.MergedDictionaries.Add(resInclude);
            PrivotecTheme.ApplyColorScheme(Avalonia.Application.Current.Resources, resDic);
        }
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
        }
    }
}
