/*
 * Builds the Avalonia style sets for three tab controls: TabItem, TabStrip and TabStripItem. The
 * methods pp, pr and pt each fill a caller-supplied Styles collection. Each one creates a context
 * tied to the resource URI it is loading, makes the collection its root, and appends Style objects
 * whose selectors name a control type and, for state styles, pseudo-classes. The methods pq, ps
 * and pu each create an empty Styles, fill it through the matching method and return it. Setters
 * hold either literal values, dynamic resource references resolved against theme keys, or control
 * templates whose content is built later from the captured context.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml {
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class u
    {
        /// <summary>
        /// Appends seven TabItem styles: a base style followed by state overrides. Avalonia applies
        /// styles in collection order, so a later matching style overrides the setters of an
        /// earlier one. For example, a selected item under the pointer matches :pointerover (F4,
        /// C2) and then the selected styles (F4, C1), so its foreground ends as C1.
        /// </summary>
        public static void pp(IServiceProvider serviceProvider, Styles styles)
        {
            // The root and intermediate root are both the styles collection, so anything resolved
            // through this context sees that collection as the document root.
            var context = new global::XamlIlContext.Context<Styles>(serviceProvider, new object[] { u.ci.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/TabItem.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            // Wraps one setter whose value is a DynamicResourceExtension for resourceKey. The
            // setter is pushed as the current parent so ProvideValue sees it as the target. The
            // value is a lookup of the key rather than a fixed object, so a change to that
            // resource later updates the property.
            Setter DynamicSetter(AvaloniaProperty property, string resourceKey)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                var resource = new DynamicResourceExtension((object)resourceKey);
                context.ProvideTargetProperty = XamlIlHelpers.lv();
                setter.Value = resource.ProvideValue(context);
                // The target property is cleared and the parent popped right after ProvideValue,
                // so the next setter built on this shared context does not see this setter as its
                // target.
                context.ProvideTargetProperty = null;
                context.PopParent();
                return setter;
            }

            // The styles collection is the outermost parent, under every Style pushed below. The
            // matching pop comes just before the name scope is completed.
            context.PushParent(styles);

            var tabItem = new Style();
            context.PushParent(tabItem);
            // OfType matches TabItem itself, not types derived from it.
            tabItem.Selector = Selectors.OfType(null, typeof(TabItem));
            tabItem.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F3"));
            // Setters with literal values need no parent push, because nothing on them reads the
            // context.
            tabItem.Setters.Add(new Setter
            {
                Property = TemplatedControl.FontSizeProperty,
                Value = 12d,
            });
            tabItem.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C2"));
            tabItem.Setters.Add(new Setter
            {
                Property = ContentControl.HorizontalContentAlignmentProperty,
                Value = HorizontalAlignment.Center,
            });
            tabItem.Setters.Add(new Setter
            {
                Property = ContentControl.VerticalContentAlignmentProperty,
                Value = VerticalAlignment.Center,
            });
            tabItem.Setters.Add(new Setter
            {
                Property = Layoutable.VerticalAlignmentProperty,
                Value = VerticalAlignment.Top,
            });
            // Thickness arguments are left, top, right and bottom: 8 of horizontal padding on each
            // side and 2 vertically.
            tabItem.Setters.Add(new Setter
            {
                Property = TemplatedControl.PaddingProperty,
                Value = new Thickness(8d, 2d, 8d, 2d),
            });
            tabItem.Setters.Add(new Setter
            {
                Property = Layoutable.MarginProperty,
                Value = new Thickness(0d, 0d, 0d, 0d),
            });
            // The template content is a factory that captures the context. Build runs only when
            // the template is applied to a control, not while these styles are assembled.
            tabItem.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(u.XamlClosure_1_dup42.Build), context),
                },
            });
            context.PopParent();
            styles.Add(tabItem);

            var disabled = new Style();
            context.PushParent(disabled);
            // Class narrows the base selector to TabItems that carry the :disabled pseudo-class.
            disabled.Selector = Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":disabled");
            disabled.Setters.Add(DynamicSetter(Visual.OpacityProperty, "ThemeDisabledOpacity"));
            // The background repeats the base F3 value, so a disabled item changes only opacity
            // and foreground (C3), even when it also matches a later state style.
            disabled.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F3"));
            disabled.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C3"));
            context.PopParent();
            styles.Add(disabled);

            // Hover raises the background from F3 to F4 and keeps the base C2 foreground.
            var pointerOver = new Style();
            context.PushParent(pointerOver);
            pointerOver.Selector = Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":pointerover");
            pointerOver.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F4"));
            pointerOver.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C2"));
            context.PopParent();
            styles.Add(pointerOver);

            // Selected items use the F4 background and the C1 foreground.
            var selected = new Style();
            context.PushParent(selected);
            selected.Selector = Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":selected");
            selected.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F4"));
            selected.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C1"));
            context.PopParent();
            styles.Add(selected);

            var selectedFocus = new Style();
            context.PushParent(selectedFocus);
            // Nested Class calls require both pseudo-classes at once (TabItem:selected:focus). The
            // setters are the same as for :selected alone.
            selectedFocus.Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":selected"), ":focus");
            selectedFocus.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F4"));
            selectedFocus.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C1"));
            context.PopParent();
            styles.Add(selectedFocus);

            var selectedPointerOver = new Style();
            context.PushParent(selectedPointerOver);
            selectedPointerOver.Selector = Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":selected"), ":pointerover");
            selectedPointerOver.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F4"));
            selectedPointerOver.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C1"));
            context.PopParent();
            styles.Add(selectedPointerOver);

            var selectedFocusPointerOver = new Style();
            context.PushParent(selectedFocusPointerOver);
            // The three-deep chain matches only an item that is selected, focused and under the
            // pointer at the same time. It still yields F4 and C1.
            selectedFocusPointerOver.Selector = Selectors.Class(Selectors.Class(Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":selected"), ":focus"), ":pointerover");
            selectedFocusPointerOver.Setters.Add(DynamicSetter(TemplatedControl.BackgroundProperty, "PalleteBrush.Background.F4"));
            selectedFocusPointerOver.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "PalleteBrush.Foreground.C1"));
            context.PopParent();
            styles.Add(selectedFocusPointerOver);

            context.PopParent();
            // Runs after every parent has been popped, once all objects for this resource exist.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a new collection filled by pp; the same serviceProvider is passed on.
        /// </summary>
        public static Styles pq(IServiceProvider serviceProvider)
        {
            Styles styles = new Styles();
            u.pp(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Appends two TabStrip styles. Unlike pp and pt, this method never pushes parents, because
        /// every setter holds a literal value or a deferred template and no markup extension reads
        /// the parent stack.
        /// </summary>
        public static void pr(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new global::XamlIlContext.Context<Styles>(serviceProvider, new object[] { u.cj.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/TabStrip.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            var tabStrip = new Style
            {
                Selector = Selectors.OfType(null, typeof(TabStrip)),
            };
            tabStrip.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(u.XamlClosure_1_dup43.Build), context),
                },
            });
            // The items panel template is deferred like the control template, so the panel is
            // created only when the strip lays out its items.
            tabStrip.Setters.Add(new Setter
            {
                Property = ItemsControl.ItemsPanelProperty,
                Value = new ItemsPanelTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(u.XamlClosure_2_dup68.Build), context),
                },
            });
            styles.Add(tabStrip);

            // The Child combinator matches a TabStripItem whose parent is a TabStrip. Items placed
            // elsewhere get no margin from this style.
            var tabStripChild = new Style
            {
                Selector = Selectors.OfType(Selectors.Child(Selectors.OfType(null, typeof(TabStrip))), typeof(TabStripItem)),
            };
            // 16 on every side, applied to each matching item.
            tabStripChild.Setters.Add(new Setter
            {
                Property = Layoutable.MarginProperty,
                Value = new Thickness(16d, 16d, 16d, 16d),
            });
            styles.Add(tabStripChild);

            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a new collection filled by pr.
        /// </summary>
        public static Styles ps(IServiceProvider serviceProvider)
        {
            Styles styles = new Styles();
            u.pr(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Appends a TabStripItem base style and a :selected override that changes only the
        /// foreground.
        /// </summary>
        public static void pt(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new global::XamlIlContext.Context<Styles>(serviceProvider, new object[] { u.ck.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/TabStripItem.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;

            // Same pattern as the helper in pp: it pushes the setter, resolves the dynamic
            // resource, then clears the target and pops.
            Setter DynamicSetter(AvaloniaProperty property, string resourceKey)
            {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                var resource = new DynamicResourceExtension((object)resourceKey);
                context.ProvideTargetProperty = XamlIlHelpers.lv();
                setter.Value = resource.ProvideValue(context);
                context.ProvideTargetProperty = null;
                context.PopParent();
                return setter;
            }

            context.PushParent(styles);

            var tabStripItem = new Style();
            context.PushParent(tabStripItem);
            tabStripItem.Selector = Selectors.OfType(null, typeof(TabStripItem));
            // The background is parsed from text instead of coming from a resource, so this setter
            // is pushed by hand around the conversion.
            var background = new Setter();
            context.PushParent(background);
            background.Property = TemplatedControl.BackgroundProperty;
            // BrushConverter parses "Transparent" with the invariant culture and receives the
            // context as its descriptor context. The result is cast to IBrush.
            background.Value = (IBrush)new BrushConverter().ConvertFrom(context, CultureInfo.InvariantCulture, "Transparent")!;
            context.PopParent();
            tabStripItem.Setters.Add(background);
            // Font size comes from a resource key here, unlike TabItem's literal 12.
            tabStripItem.Setters.Add(DynamicSetter(TemplatedControl.FontSizeProperty, "FontSizeLarge"));
            tabStripItem.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "ThemeForegroundLowBrush"));
            tabStripItem.Setters.Add(new Setter
            {
                Property = TemplatedControl.TemplateProperty,
                Value = new ControlTemplate
                {
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(u.XamlClosure_1_dup44.Build), context),
                },
            });
            context.PopParent();
            styles.Add(tabStripItem);

            // Appended after the base style so that its foreground replaces
            // ThemeForegroundLowBrush on selected items.
            var selected = new Style();
            context.PushParent(selected);
            selected.Selector = Selectors.Class(Selectors.OfType(null, typeof(TabStripItem)), ":selected");
            selected.Setters.Add(DynamicSetter(TemplatedControl.ForegroundProperty, "ThemeForegroundBrush"));
            context.PopParent();
            styles.Add(selected);

            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a new collection filled by pt.
        /// </summary>
        public static Styles pu(IServiceProvider serviceProvider)
        {
            Styles styles = new Styles();
            u.pt(serviceProvider, styles);
            return styles;
        }
    }
}
