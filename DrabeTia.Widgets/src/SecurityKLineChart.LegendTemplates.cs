/*
 * Builds the chart legend in code: a template for the row that holds the entries, and a per-entry
 * template of four text blocks bound by property name to the entry object. InitializeComponent
 * loads the markup. Each template call builds fresh controls, so every entry gets its own panel
 * and bindings.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using Privotec.Sdk;
using Privotec.Core.Common;
using DrabeTia.Glue;
using Privotec.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using DrabeTia.Resources;

namespace DrabeTia.Widgets
{
    public partial class SecurityKLineChart : PrivotecControl
    {
        /// <summary>
        /// Static because the row panel needs no state from the control; each build yields a new
        /// horizontal StackPanel, so entries flow left to right.
        /// </summary>
        private static ITemplate<Panel> CreateLegendItemsPanel()
        {
            return new FuncTemplate<Panel>(() => new StackPanel
            {
                Orientation = Orientation.Horizontal
            });
        }

        private IDataTemplate CreateLegendItemTemplate()
        {
            // The item argument is not read: bindings have no explicit source, so they resolve
            // against the inherited data context, which is the legend entry.
            return new FuncDataTemplate<object>((item, scope) =>
            {
                var panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Height = 20,
                    Margin = new Thickness(4, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Bottom
                };
                // Hiding this panel removes the whole entry, from name to arrow, from the row's
                // layout.
                panel.Bind(Visual.IsVisibleProperty, new Binding("IsVisible"));

                var nameText = new TextBlock { VerticalAlignment = VerticalAlignment.Bottom };
                nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
                nameText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(nameText);

                var separatorText = new TextBlock { Text = ":", VerticalAlignment = VerticalAlignment.Bottom };
                separatorText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(separatorText);

                var contentText = new TextBlock { VerticalAlignment = VerticalAlignment.Bottom };
                contentText.Bind(TextBlock.TextProperty, new Binding("Content"));
                contentText.Bind(TextBlock.ForegroundProperty, new Binding("Brush"));
                panel.Children.Add(contentText);

                var arrowText = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Bottom,
                    FontSize = 10,
                    FontWeight = FontWeight.Bold
                };
                arrowText.Bind(TextBlock.TextProperty, new Binding("Arrow"));
                // The converter is looked up in this control's resources each time an entry is
                // built; anything that is not an IValueConverter gives null, and the arrow colour
                // then binds unconverted.
                arrowText.Bind(TextBlock.ForegroundProperty, new Binding("Arrow")
                {
                    Converter = this.FindResource("ArrowColorConver_C") as IValueConverter
                });
                panel.Children.Add(arrowText);

                return panel;
            });
        }
    }
}
