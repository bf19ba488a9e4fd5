/*
 * Builds the style set for tree view items: one base style gives each TreeViewItem its padding,
 * transparent background, indent converter and control template, and later styles reach into that
 * template by part name to style the expander toggle, the header presenter and the
 * SelectionBorder. The selection border's background is chosen by the item's selected state
 * combined with the border's hover and focus states, using dynamic resources so brushes follow
 * theme changes. Build wraps Populate for callers that need a fresh collection.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Theme
{
    internal static partial class TreeViewItemStyles
    {
        public static void Populate(global::Avalonia.Styling.Styles styles)
        {
            // Base style for every TreeViewItem; the later styles select parts by name inside the
            // template it installs.
            var itemStyle = new Style(x => x.OfType<TreeViewItem>());
            // Stored under a key so the item's template can look it up; with Indent 16 and Left
            // set, a nesting level of 3 becomes a left margin of 48.
            itemStyle.Resources.Add("LeftMarginConverter", new MarginMultiplierConverter { Indent = 16, Left = true });
            itemStyle.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(2, 2, 2, 2)));
            itemStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brush.Parse("Transparent")));
            // The template is built on demand by BuildItemTemplate each time a matching item is
            // templated.
            itemStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = (Func<IServiceProvider, object>)BuildItemTemplate
            }));
            styles.Add(itemStyle);

            // Replaces the template of the toggle named "expander" inside the item template.
            var expanderStyle = new Style(x => x.OfType<TreeViewItem>().Template().OfType<ToggleButton>().Name("expander"));
            expanderStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = (Func<IServiceProvider, object>)BuildExpanderTemplate
            }));
            styles.Add(expanderStyle);

            var headerStyle = new Style(x => x.OfType<TreeViewItem>().Template().OfType<ContentPresenter>().Name("PART_HeaderPresenter"));
            headerStyle.Setters.Add(new Setter(ContentPresenter.PaddingProperty, new Thickness(2, 2, 2, 2)));
            styles.Add(headerStyle);

            // In Avalonia the later-added matching style wins, so the selected variants below
            // override this hover brush.
            var hoverStyle = new Style(x => x.OfType<TreeViewItem>().Template().OfType<Border>().Name("SelectionBorder").Class(":pointerover"));
            hoverStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ThemeControlHighlightMidBrush")));
            styles.Add(hoverStyle);

            var selectedStyle = new Style(x => x.OfType<TreeViewItem>().Class(":selected").Template().OfType<Border>().Name("SelectionBorder"));
            selectedStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush4")));
            styles.Add(selectedStyle);

            var selectedFocusStyle = new Style(x => x.OfType<TreeViewItem>().Class(":selected").Template().OfType<Border>().Name("SelectionBorder").Class(":focus"));
            selectedFocusStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush3")));
            styles.Add(selectedFocusStyle);

            // Selected with hover, or with focus, gives the same brush.
            var selectedHoverStyle = new Style(x => x.OfType<TreeViewItem>().Class(":selected").Template().OfType<Border>().Name("SelectionBorder").Class(":pointerover"));
            selectedHoverStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush3")));
            styles.Add(selectedHoverStyle);

            // Added last so that when hover and focus apply together on a selected item, this
            // brush wins over both single-state styles.
            var selectedHoverFocusStyle = new Style(x => x.OfType<TreeViewItem>().Class(":selected").Template().OfType<Border>().Name("SelectionBorder").Class(":pointerover").Class(":focus"));
            selectedHoverFocusStyle.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush2")));
            styles.Add(selectedHoverFocusStyle);

            var checkedExpanderStyle = new Style(x => x.OfType<TreeViewItem>().Template().OfType<ToggleButton>().Name("expander").Class(":checked"));
            // A checked (expanded) toggle is rotated 45 degrees.
            checkedExpanderStyle.Setters.Add(new Setter(Visual.RenderTransformProperty, new RotateTransform { Angle = 45 }));
            styles.Add(checkedExpanderStyle);

            // Items with no children hide their expander.
            var emptyExpanderStyle = new Style(x => x.OfType<TreeViewItem>().Class(":empty").Template().OfType<ToggleButton>().Name("expander"));
            emptyExpanderStyle.Setters.Add(new Setter(Visual.IsVisibleProperty, false));
            styles.Add(emptyExpanderStyle);
        }

        /// <summary>
        /// Returns a new collection; use Populate to add the same styles to an existing one.
        /// </summary>
        public static global::Avalonia.Styling.Styles Build()
        {
            var styles = new global::Avalonia.Styling.Styles();
            Populate(styles);
            return styles;
        }
    }
}
