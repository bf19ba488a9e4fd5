/*
 * Builds the Avalonia styles for ComboBox, ComboBoxItem, ContentControl and ContextMenu. Each
 * Populate method adds setters to a Style or Styles that the caller supplies, and the matching
 * Build method creates an empty container, fills it and returns it. The service provider is only
 * forwarded to the deferred template factories. Theme colours, thicknesses and sizes are named by
 * DynamicResourceExtension keys, which are looked up when the style is applied rather than fixed
 * here.
 */
namespace CompiledAvaloniaXaml {
    using System;
    using System.ComponentModel;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Markup.Xaml.Templates;
    using Avalonia.Markup.Xaml.XamlIl.Runtime;
    using Avalonia.Media;
    using Avalonia.Styling;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class u {
        /// <summary>
        /// Appends three styles in order: the base ComboBox style, then pointer-over and disabled
        /// styles that apply only while their pseudo-class is active. Existing entries in the
        /// passed collection are kept.
        /// </summary>
        public static void PopulateComboBoxStyles(IServiceProvider serviceProvider, Styles styles)
        {
            var comboBox = new Style(x => x.OfType<ComboBox>());
            comboBox.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent));
            comboBox.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderMidBrush")));
            comboBox.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new DynamicResourceExtension("ThemeBorderThickness")));
            comboBox.Setters.Add(new Setter(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            comboBox.Setters.Add(new Setter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            comboBox.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 4, 4, 4)));
            // Written as a double literal to match the double type of MinHeight.
            comboBox.Setters.Add(new Setter(Layoutable.MinHeightProperty, 20d));
            comboBox.Setters.Add(new Setter(ComboBox.PlaceholderForegroundProperty, new DynamicResourceExtension("ThemeForegroundBrush")));
            // The template content is wrapped in a deferred factory, so the closure's Build runs
            // when the template is applied, with the captured service provider, and not while the
            // style is created.
            comboBox.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(u.XamlClosure_1_dup13.Build, serviceProvider)
            }));
            styles.Add(comboBox);

            // The selector moves from a ComboBox with :pointerover into that control's template
            // and matches a Border named "border". It matches nothing if the template has no
            // Border with that name.
            var pointerOver = new Style(x => x.OfType<ComboBox>().Class(":pointerover").Template().OfType<Border>().Name("border"));
            pointerOver.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderHighBrush")));
            styles.Add(pointerOver);

            var disabled = new Style(x => x.OfType<ComboBox>().Class(":disabled").Template().OfType<Border>().Name("border"));
            // Opacity is set on the template's border rather than on the ComboBox itself.
            disabled.Setters.Add(new Setter(Visual.OpacityProperty, new DynamicResourceExtension("ThemeDisabledOpacity")));
            styles.Add(disabled);
        }

        /// <summary>
        /// Returns a new collection, so each call produces separate style instances.
        /// </summary>
        public static Styles BuildComboBoxStyles(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateComboBoxStyles(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Adds the base item style and then five state styles in order of increasing specificity.
        /// When several of them set Background on the same presenter, the style added later takes
        /// precedence.
        /// </summary>
        public static void PopulateComboBoxItemStyles(IServiceProvider serviceProvider, Styles styles)
        {
            var comboBoxItem = new Style(x => x.OfType<ComboBoxItem>());
            comboBoxItem.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent));
            comboBoxItem.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(2, 2, 2, 2)));
            comboBoxItem.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            comboBoxItem.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            comboBoxItem.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(u.XamlClosure_1_dup14.Build, serviceProvider)
            }));
            styles.Add(comboBoxItem);

            var pointerOver = new Style(x => x.OfType<ComboBoxItem>().Class(":pointerover").Template().OfType<ContentPresenter>());
            pointerOver.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ThemeControlHighlightMidBrush")));
            styles.Add(pointerOver);

            // For example, an item that is both :selected and :focus matches this style and the
            // next one. The next one is added later, so its ThemeAccentBrush3 wins.
            var selected = new Style(x => x.OfType<ComboBoxItem>().Class(":selected").Template().OfType<ContentPresenter>());
            selected.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush4")));
            styles.Add(selected);

            var selectedFocus = new Style(x => x.OfType<ComboBoxItem>().Class(":selected").Class(":focus").Template().OfType<ContentPresenter>());
            selectedFocus.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush3")));
            styles.Add(selectedFocus);

            var selectedPointerOver = new Style(x => x.OfType<ComboBoxItem>().Class(":selected").Class(":pointerover").Template().OfType<ContentPresenter>());
            selectedPointerOver.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush3")));
            styles.Add(selectedPointerOver);

            // An item that is selected, focused and under the pointer matches all five state
            // styles. This one is added last, so ThemeAccentBrush2 is used.
            var selectedFocusPointerOver = new Style(x => x.OfType<ComboBoxItem>().Class(":selected").Class(":focus").Class(":pointerover").Template().OfType<ContentPresenter>());
            selectedFocusPointerOver.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush2")));
            styles.Add(selectedFocusPointerOver);
        }

        public static Styles BuildComboBoxItemStyles(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateComboBoxItemStyles(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Works on a Style the caller already has. Its selector is replaced and setters are
        /// appended to any it already holds.
        /// </summary>
        public static void PopulateContentControlStyle(IServiceProvider serviceProvider, Style style)
        {
            // Building from a null Selector produces a root type selector, the same result as the
            // lambda form used above.
            style.Selector = default(Selector).OfType<ContentControl>();
            style.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(u.XamlClosure_1_dup15.Build, serviceProvider)
            }));
        }

        public static Style BuildContentControlStyle(IServiceProvider serviceProvider)
        {
            var style = new Style();
            PopulateContentControlStyle(serviceProvider, style);
            return style;
        }

        public static void PopulateContextMenuStyle(IServiceProvider serviceProvider, Style style)
        {
            style.Selector = default(Selector).OfType<ContextMenu>();
            style.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderMidBrush")));
            // Unlike the ComboBox, the border width here is a fixed one pixel on each side, not a
            // theme resource.
            style.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1, 1, 1, 1)));
            style.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 2, 4, 2)));
            // FontSize and FontWeight are inherited properties, so these values reach text inside
            // the menu's items unless a descendant overrides them.
            style.Setters.Add(new Setter(TextBlock.FontSizeProperty, new DynamicResourceExtension("FontSizeNormal")));
            style.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Normal));
            style.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(u.XamlClosure_1_dup16.Build, serviceProvider)
            }));
        }

        /// <summary>
        /// Creates a new Style on each call; the selector is assigned by the Populate call.
        /// </summary>
        public static Style BuildContextMenuStyle(IServiceProvider serviceProvider)
        {
            var style = new Style();
            PopulateContextMenuStyle(serviceProvider, style);
            return style;
        }
    }
}
