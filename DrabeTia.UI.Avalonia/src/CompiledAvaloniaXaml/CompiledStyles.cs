/*
 * Builds Avalonia style trees in code for list box items, menus, menu items and the native menu
 * bar, each tied to a resource path recorded in its own XamlIl context. Each Populate method sets
 * up a context over the caller's root object. While a style or setter's values are resolved, that
 * object is pushed as the current parent, and it is popped afterwards. Each Populate method ends
 * by completing the context's name scope. Each Build method allocates an empty root and passes it
 * to its Populate counterpart. Shared helpers turn brush strings into brushes, resource keys into
 * dynamic-resource values and build delegates into deferred control templates.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    internal partial class CompiledStyles
    {
        /// <summary>
        /// Adds one base ListBoxItem style and then five state styles that recolor the
        /// ContentPresenter inside the item's template. Order matters because a later matching
        /// Avalonia style overrides an earlier one. For example, an item that is selected, focused
        /// and hovered matches the last four entries, and the final one (T2) wins over the
        /// selected-and-hovered T1.
        /// </summary>
        public static void PopulateListBoxItemStyles(IServiceProvider serviceProvider, Styles root)
        {
            // The URI passed here is the base location the context carries for the styles it
            // builds.
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { bq.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ListBoxItem.xaml");
            // Both roots point at the caller's collection, so anything asking the context for its
            // root during later template building gets this object.
            context.RootObject = root;
            context.IntermediateRoot = root;
            // Pushed first and popped near the end, so every nested push below has the collection
            // beneath it on the parent stack.
            context.PushParent(root);

            var itemStyle = new Style();
            context.PushParent(itemStyle);
            itemStyle.Selector = Selectors.OfType(null, typeof(ListBoxItem));
            itemStyle.Setters.Add(CreateBrushSetter(context, TemplatedControl.BackgroundProperty, "Transparent"));
            itemStyle.Setters.Add(CreateBrushSetter(context, TemplatedControl.BorderBrushProperty, "Transparent"));
            // A one-pixel border is always reserved with a transparent brush, so a state that only
            // changes BorderBrush does not change the item's size.
            itemStyle.Setters.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(1d, 1d, 1d, 1d) });
            itemStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(0d, 0d, 0d, 0d) });
            // Built inline without pushing the setter or template as parents. The content factory
            // captures the context and runs when a ListBoxItem applies the template.
            itemStyle.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_1_dup25.Build, context) }
            });
            // Popped before the next style is created so the stack is back to just the collection.
            context.PopParent();
            root.Add(itemStyle);

            // Selector reads: a ContentPresenter in the template of a ListBoxItem that has the
            // :pointerover pseudo-class.
            root.Add(CreatePresenterBackgroundStyle(context,
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(ListBoxItem)), ":pointerover")), typeof(ContentPresenter)),
                "PalleteBrush.Background.T1"));

            root.Add(CreatePresenterBackgroundStyle(context,
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(ListBoxItem)), ":selected")), typeof(ContentPresenter)),
                "PalleteBrush.Background.T2"));

            root.Add(CreatePresenterBackgroundStyle(context,
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(ListBoxItem)), ":selected"), ":focus")), typeof(ContentPresenter)),
                "PalleteBrush.Background.T2"));

            root.Add(CreatePresenterBackgroundStyle(context,
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(ListBoxItem)), ":selected"), ":pointerover")), typeof(ContentPresenter)),
                "PalleteBrush.Background.T1"));

            // Most specific selector, with three pseudo-classes, added last so it decides the
            // selected, focused and hovered case.
            root.Add(CreatePresenterBackgroundStyle(context,
                Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(ListBoxItem)), ":selected"), ":focus"), ":pointerover")), typeof(ContentPresenter)),
                "PalleteBrush.Background.T2"));

            // Pops the collection pushed at the start, balancing the stack before the name scope
            // is finished.
            context.PopParent();
            CompleteNameScope(context, root);
        }

        public static Styles BuildListBoxItemStyles(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateListBoxItemStyles(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Does not push the root; it only assigns a Menu type selector and a template whose
        /// content is built lazily from the captured context.
        /// </summary>
        public static void PopulateMenuStyle(IServiceProvider serviceProvider, Style root)
        {
            var context = new XamlIlContext.Context<Style>(serviceProvider, new object[] { br.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Menu.xaml");
            context.RootObject = root;
            context.IntermediateRoot = root;
            root.Selector = Selectors.OfType(null, typeof(Menu));
            root.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate { Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_1_dup26.Build, context) }
            });
            CompleteNameScope(context, root);
        }

        public static Style BuildMenuStyle(IServiceProvider serviceProvider)
        {
            var style = new Style();
            PopulateMenuStyle(serviceProvider, style);
            return style;
        }

        public static void PopulateMenuItemStyles(IServiceProvider serviceProvider, Styles root)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { bs.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/MenuItem.xaml");
            context.RootObject = root;
            context.IntermediateRoot = root;
            context.PushParent(root);

            // Registered in the collection's resources under a string key, before any style is
            // built, so templates created in this context can refer to the converter by that key.
            root.Resources.Add("KeyGestureConverter", new PlatformKeyGestureConverter());

            var itemStyle = new Style();
            context.PushParent(itemStyle);
            itemStyle.Selector = Selectors.OfType(null, typeof(MenuItem));
            itemStyle.Setters.Add(CreateBrushSetter(context, TemplatedControl.BackgroundProperty, "Transparent"));
            itemStyle.Setters.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(1d, 1d, 1d, 1d) });
            itemStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(6d, 0d, 6d, 0d) });
            // Template for ordinary menu items; the separator and top-level styles below replace
            // it for their own matches.
            itemStyle.Setters.Add(CreateTemplateSetter(context, XamlClosure_1_dup27.Build));
            context.PopParent();
            root.Add(itemStyle);

            var separatorStyle = new Style();
            context.PushParent(separatorStyle);
            // Matches menu items carrying the :separator class and swaps in a separate template
            // for them.
            separatorStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(MenuItem)), ":separator");
            separatorStyle.Setters.Add(CreateTemplateSetter(context, XamlClosure_2_dup63.Build));
            context.PopParent();
            root.Add(separatorStyle);

            var topLevelStyle = new Style();
            context.PushParent(topLevelStyle);
            // Matches MenuItems that are direct children of a Menu, that is, the top-level bar
            // entries. Added after the general style, so its padding and template take precedence
            // for them.
            topLevelStyle.Selector = Selectors.OfType(Selectors.Child(Selectors.OfType(null, typeof(Menu))), typeof(MenuItem));
            topLevelStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = new Thickness(6d, 0d, 6d, 0d) });
            topLevelStyle.Setters.Add(CreateTemplateSetter(context, XamlClosure_3_dup76.Build));
            context.PopParent();
            root.Add(topLevelStyle);

            // Targets the ItemsPresenter named PART_ItemsPresenter in a MenuItem template. It is
            // not pushed as a parent because its only setter holds a plain Thickness.
            var itemsPresenterStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(MenuItem))), typeof(ItemsPresenter)), "PART_ItemsPresenter")
            };
            itemsPresenterStyle.Setters.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(2d, 2d, 2d, 2d) });
            root.Add(itemsPresenterStyle);

            var selectedStyle = new Style();
            context.PushParent(selectedStyle);
            // Targets the Border named root inside the template of a selected MenuItem; both
            // brushes are looked up by resource key.
            selectedStyle.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(MenuItem)), ":selected")), typeof(Border)), "root");
            selectedStyle.Setters.Add(CreateDynamicResourceSetter(context, Border.BackgroundProperty, "ThemeAccentBrush4"));
            selectedStyle.Setters.Add(CreateDynamicResourceSetter(context, Border.BorderBrushProperty, "ThemeAccentBrush"));
            context.PopParent();
            root.Add(selectedStyle);

            // Hides the Path named rightArrow for items with the :empty class. It needs no context
            // services, so it is not pushed either.
            var emptyStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(MenuItem)), ":empty")), typeof(Avalonia.Controls.Shapes.Path)), "rightArrow")
            };
            emptyStyle.Setters.Add(new Setter { Property = Visual.IsVisibleProperty, Value = false });
            root.Add(emptyStyle);

            var disabledStyle = new Style();
            context.PushParent(disabledStyle);
            disabledStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(MenuItem)), ":disabled");
            // Opacity comes from a resource key, so the disabled look follows whatever value the
            // active theme defines.
            disabledStyle.Setters.Add(CreateDynamicResourceSetter(context, Visual.OpacityProperty, "ThemeDisabledOpacity"));
            context.PopParent();
            root.Add(disabledStyle);

            context.PopParent();
            CompleteNameScope(context, root);
        }

        public static Styles BuildMenuItemStyles(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateMenuItemStyles(serviceProvider, styles);
            return styles;
        }

        public static void PopulateNativeMenuBarStyle(IServiceProvider serviceProvider, Style root)
        {
            var context = new XamlIlContext.Context<Style>(serviceProvider, new object[] { bt.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/NativeMenuBar.xaml");
            context.RootObject = root;
            context.IntermediateRoot = root;
            context.PushParent(root);
            root.Selector = Selectors.OfType(null, typeof(NativeMenuBar));
            // The converter is stored with Default set to true before the template setter is
            // added.
            root.Resources.Add("AvaloniaThemesDefaultNativeMenuBarInverseBooleanValueConverter", new Avalonia.Themes.Default.InverseBooleanValueConverter { Default = true });
            root.Setters.Add(CreateTemplateSetter(context, XamlClosure_1_dup28.Build));
            context.PopParent();
            CompleteNameScope(context, root);
        }

        public static Style BuildNativeMenuBarStyle(IServiceProvider serviceProvider)
        {
            var style = new Style();
            PopulateNativeMenuBarStyle(serviceProvider, style);
            return style;
        }

        public static Styles BuildStyles(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            oo(serviceProvider, styles);
            return styles;
        }

        private static Style CreatePresenterBackgroundStyle<TRoot>(XamlIlContext.Context<TRoot> context, Selector selector, string resourceKey)
            where TRoot : class
        {
            var style = new Style();
            context.PushParent(style);
            style.Selector = selector;
            style.Setters.Add(CreateDynamicResourceSetter(context, ContentPresenter.BackgroundProperty, resourceKey));
            context.PopParent();
            return style;
        }

        /// <summary>
        /// Converts a brush string such as Transparent through BrushConverter, using the invariant
        /// culture and the context as the converter's type descriptor context. The setter is the
        /// current parent during conversion. The cast throws if the converter returns something
        /// other than a brush.
        /// </summary>
        private static Setter CreateBrushSetter<TRoot>(XamlIlContext.Context<TRoot> context, AvaloniaProperty property, string brush)
            where TRoot : class
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            setter.Value = (IBrush)new BrushConverter().ConvertFrom(context, CultureInfo.InvariantCulture, brush);
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Wraps a DynamicResourceExtension so the setter's value is resolved by key when the style
        /// applies, rather than now.
        /// </summary>
        private static Setter CreateDynamicResourceSetter<TRoot>(XamlIlContext.Context<TRoot> context, AvaloniaProperty property, string resourceKey)
            where TRoot : class
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            var extension = new DynamicResourceExtension(resourceKey);
            // The target property is set only around ProvideValue and cleared right after, so a
            // later markup extension in the same context does not see a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.lv();
            var binding = extension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            setter.Value = binding;
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Pushes the setter and then the template, and pops them in reverse order, so the
        /// template's parent chain runs through the setter to whatever was current before.
        /// </summary>
        private static Setter CreateTemplateSetter<TRoot>(XamlIlContext.Context<TRoot> context, Func<IServiceProvider, object> buildContent)
            where TRoot : class
        {
            var setter = new Setter();
            context.PushParent(setter);
            setter.Property = TemplatedControl.TemplateProperty;
            var template = new ControlTemplate();
            context.PushParent(template);
            // The delegate is not run here; the factory stores it with the context and builds the
            // content when the template is applied.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(buildContent, context);
            context.PopParent();
            setter.Value = template;
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Attaches the context's name scope to the root only when the root is a StyledElement. In
        /// every case it then marks the scope complete.
        /// </summary>
        private static void CompleteNameScope<TRoot>(XamlIlContext.Context<TRoot> context, object root)
            where TRoot : class
        {
            if (root is StyledElement element)
            {
                NameScope.SetNameScope(element, context.AvaloniaNameScope);
            }

            context.AvaloniaNameScope.Complete();
        }
    }
}
