/*
 * Builds the menu's visual tree and supplies the lists of code namespaces that markup names are
 * resolved against. MenuTemplateBuilder.Build creates a Border and binds its background, border
 * brush, border thickness and padding to the menu it is applied to. Inside the Border it places an
 * ItemsPresenter named PART_ItemsPresenter, which takes the menu's items, items panel and item
 * template. Each namespace provider builds, once, a dictionary that maps a prefix key to a list of
 * namespace-and-assembly pairs and shares it through a static Singleton. Build passes
 * DefaultXmlNamespaceProvider6.Singleton to its context, and C# runs that type's static
 * constructor before the field is first read, so the provider is always ready.
 */
namespace CompiledAvaloniaXaml
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Avalonia.Styling;
    using Avalonia.Controls;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Data;
    using Avalonia.Input;
    using Avalonia.Markup.Xaml;
    using Avalonia.Markup.Xaml.XamlIl.Runtime;
    internal partial class NamespaceInfoProviders
    {
        public partial class DefaultXmlNamespaceProvider6 : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Fills one dictionary with a single entry, keyed by the empty string, that lists
            /// every namespace-and-assembly pair. The dictionary is stored in _services before it
            /// is filled. Because the same object is filled afterwards, XmlNamespaces returns the
            /// complete map once construction has finished.
            /// </summary>
            public DefaultXmlNamespaceProvider6()
            {
                // The concrete Dictionary is kept so entries can be added; _services exposes it
                // only through the read-only interface.
                var services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = services;
                // resolver is only a second name for services, so every Add below fills the
                // dictionary that _services already holds.
                var resolver = services;
                {
                    // Collects every namespace that a name registered under the empty key may come
                    // from; the list is built fully before it is added.
                    var __ns = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                    {
                        // ns starts at its default value and is given a new instance before each
                        // pair is set, so every list entry is its own object and setting one pair
                        // never changes an earlier one.
                        var ns = default(AvaloniaXamlIlXmlNamespaceInfo);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // Each pair names a namespace and the assembly that holds it; a type is
                        // found only when both parts match where it actually lives.
                        ns.ClrNamespace = "Avalonia.Animation";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation.Easings";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation.Animators";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Data.Converters";
                        ns.ClrAssemblyName = "Avalonia.Base";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // The Avalonia namespace is listed here for Avalonia.Controls and again
                        // further down for Avalonia.Visuals, because one namespace can be spread
                        // over several assemblies and each pair names only one place to look.
                        ns.ClrNamespace = "Avalonia";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Embedding";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Presenters";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Primitives";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Shapes";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Templates";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Notifications";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Chrome";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Input";
                        ns.ClrAssemblyName = "Avalonia.Input";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Input.GestureRecognizers";
                        ns.ClrAssemblyName = "Avalonia.Input";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Layout";
                        ns.ClrAssemblyName = "Avalonia.Layout";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // Avalonia.Data is paired with Avalonia.Markup here, while
                        // Avalonia.Data.Converters above is paired with Avalonia.Base; each
                        // namespace needs its own pair even when the names are similar.
                        ns.ClrNamespace = "Avalonia.Data";
                        ns.ClrAssemblyName = "Avalonia.Markup";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Data";
                        ns.ClrAssemblyName = "Avalonia.Markup";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.Styling";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.Templates";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // Avalonia.Controls appears a second time, now for the Avalonia.Styling
                        // assembly, so types of that namespace found in either assembly can be
                        // resolved.
                        ns.ClrNamespace = "Avalonia.Controls";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.LogicalTree";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Styling";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // Adds the Fluent theme assembly, so its types can be named with the same
                        // key as the core controls.
                        ns.ClrNamespace = "Avalonia.Themes.Fluent";
                        ns.ClrAssemblyName = "Avalonia.Themes.Fluent";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // Avalonia.Animation is listed again for Avalonia.Visuals, in addition to
                        // its first pair with the Avalonia.Animation assembly at the top of the
                        // list.
                        ns.ClrNamespace = "Avalonia.Animation";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media.Imaging";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media.Transformation";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        // The last three pairs add the Avalonia.Xaml.Interactions and
                        // Avalonia.Xaml.Interactivity assemblies, so their types resolve under the
                        // same key as the built-in controls.
                        ns.ClrNamespace = "Avalonia.Xaml.Interactions";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactions";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Xaml.Interactions.Core";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactions";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Xaml.Interactivity";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactivity";
                        __ns.Add(ns);
                        // Dictionary.Add throws ArgumentException if the key is already present,
                        // so each key is registered exactly once; the prefixed provider below
                        // repeats this list under the same key and then adds further keys.
                        resolver.Add("", __ns);
                    }
                }
            }
            /// <summary>
            /// C# runs the static constructor once, before any static member is first used, so
            /// Singleton is set before Build reads it and every caller shares this one instance.
            /// </summary>
            static DefaultXmlNamespaceProvider6() => Singleton = new DefaultXmlNamespaceProvider6();
        }
        /// <summary>
        /// Turns the menu template into controls; it keeps no state of its own, so every Build call
        /// returns a new tree that is separate from earlier ones.
        /// </summary>
        private class MenuTemplateBuilder
        {
            /// <summary>
            /// Creates the Border, binds its look to the menu, adds the named presenter and returns
            /// the Border. prov may be null; in that case no root object is attached and everything
            /// else still runs.
            /// </summary>
            public static object Build(IServiceProvider prov)
            {
                // The context carries the service provider, the namespace provider used to resolve
                // names and the resource URI of the markup; its name scope is where
                // PART_ItemsPresenter is registered below.
                var __context = new XamlIlContext.Context<global::Avalonia.Styling.Style>(prov, new object[] { DefaultXmlNamespaceProvider6.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Menu.xaml");
                object __resourcesOwner;
                // Both null checks matter: a missing provider, or a provider that offers no root
                // object service, leaves RootObject unset instead of throwing.
                if (prov != null)
                {
                    __resourcesOwner = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (__resourcesOwner != null)
                    {
                        // The service is replaced by the object it provides, so from here on
                        // __resourcesOwner holds the root object itself.
                        __resourcesOwner = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)__resourcesOwner).RootObject;
                        // The cast assumes the root object is a Style; a root of any other type
                        // makes this line throw InvalidCastException.
                        __context.RootObject = (global::Avalonia.Styling.Style)__resourcesOwner;
                    }
                }
                // The Border is both the context's intermediate root and the value returned at the
                // end, so both refer to the same object.
                __context.IntermediateRoot = new global::Avalonia.Controls.Border();
                var __returnValue = (global::Avalonia.Controls.Border)__context.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)__returnValue).BeginInit();
                // __ret through __ret7 all refer to the same Border; each alias only marks the
                // step that sets the next property.
                var __ret = __returnValue;
                var __ret2 = __ret;
                var __ret3 = __ret2;
                // A TemplateBinding follows the menu's value, so changing the menu's Background
                // repaints this Border without rebuilding it; brush and thickness below follow the
                // same pattern.
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret3, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                var __ret4 = __ret2;
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret4, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                var __ret5 = __ret2;
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret5, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                var __ret6 = __ret2;
                // Padding is set on the Border, a Decorator, so the presenter sits inside it; for
                // example, a thickness of 1 and a padding of 4 leave 5 units between the outer
                // edge and the items on each side.
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret6, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Decorator.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                var __ret7 = __ret2;
                // This presenter shows the menu's items. BeginInit puts off its initialisation
                // until the matching EndInit, after all its properties and bindings have been set.
                var __ret8 = new global::Avalonia.Controls.Presenters.ItemsPresenter();
                var __ret9 = __ret8;
                ((global::System.ComponentModel.ISupportInitialize)__ret8).BeginInit();
                ((global::Avalonia.Controls.Decorator)__ret7).Child = __ret9;
                // __ret8 through __ret14 all refer to the same presenter, already attached as the
                // Border's Child.
                var __ret10 = __ret8;
                var __ret11 = __ret8;
                // The name is set on the control and also registered in the context's name scope
                // under the same string; the two must stay equal for a lookup by name to return
                // this presenter.
                __ret10.Name = "PART_ItemsPresenter";
                var __value = (object)__ret10;
                // The registered value is the presenter itself, boxed to object, not a copy.
                __context.AvaloniaNameScope.Register("PART_ItemsPresenter", __value);
                var __ret12 = __ret11;
                // Items, ItemsPanel and ItemTemplate flow straight from the menu, as an
                // ItemsControl, to the presenter, so the presenter lays out the menu's own items
                // with the menu's panel and template.
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret12, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsProperty).ProvideValue(), null);
                var __ret13 = __ret11;
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret13, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsPanelProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue(), null);
                var __ret14 = __ret11;
                global::Avalonia.AvaloniaObjectExtensions.Bind(__ret14, (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue(), null);
                // Continue navigation lets Tab move through the items and then on past the
                // presenter, instead of wrapping back to the first item.
                global::Avalonia.Input.KeyboardNavigation.SetTabNavigation(__ret11, global::Avalonia.Input.KeyboardNavigationMode.Continue);
                ((global::System.ComponentModel.ISupportInitialize)__ret10).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)__ret3).EndInit();
                // EndInit has closed the presenter first and the Border second, in the reverse
                // order of their BeginInit calls, so the tree returned here is fully initialised.
                return __returnValue;
            }
        }
        /// <summary>
        /// Holds the same default list as DefaultXmlNamespaceProvider6 plus lists for the prefixes
        /// x, conv and sys; lookups go through the XmlNamespaces property.
        /// </summary>
        public class PrefixedXmlNamespaceProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Null until the constructor assigns it; being internal, it can be read directly by
            /// other code in the same assembly.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Returns the stored map without copying it; being virtual, a derived provider can
            /// return a different map.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
            /// <summary>
            /// Assigned only by the static constructor below.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// Adds four entries in turn: the empty key with the full list, x with an empty list,
            /// conv with the converters namespace, and sys with System from netstandard.
            /// </summary>
            public PrefixedXmlNamespaceProvider()
            {
                var services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = services;
                var resolver = services;
                {
                    // Same contents and order as the default list in DefaultXmlNamespaceProvider6,
                    // so names under the empty key resolve the same way with either provider.
                    var __ns = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                    {
                        var ns = default(AvaloniaXamlIlXmlNamespaceInfo);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation.Easings";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation.Animators";
                        ns.ClrAssemblyName = "Avalonia.Animation";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Data.Converters";
                        ns.ClrAssemblyName = "Avalonia.Base";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Embedding";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Presenters";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Primitives";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Shapes";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Templates";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Notifications";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls.Chrome";
                        ns.ClrAssemblyName = "Avalonia.Controls";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Input";
                        ns.ClrAssemblyName = "Avalonia.Input";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Input.GestureRecognizers";
                        ns.ClrAssemblyName = "Avalonia.Input";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Layout";
                        ns.ClrAssemblyName = "Avalonia.Layout";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Data";
                        ns.ClrAssemblyName = "Avalonia.Markup";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Data";
                        ns.ClrAssemblyName = "Avalonia.Markup";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.Styling";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Markup.Xaml.Templates";
                        ns.ClrAssemblyName = "Avalonia.Markup.Xaml";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Controls";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.LogicalTree";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Styling";
                        ns.ClrAssemblyName = "Avalonia.Styling";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Themes.Fluent";
                        ns.ClrAssemblyName = "Avalonia.Themes.Fluent";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Animation";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media.Imaging";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Media.Transformation";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia";
                        ns.ClrAssemblyName = "Avalonia.Visuals";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Xaml.Interactions";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactions";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Xaml.Interactions.Core";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactions";
                        __ns.Add(ns);
                        ns = new AvaloniaXamlIlXmlNamespaceInfo();
                        ns.ClrNamespace = "Avalonia.Xaml.Interactivity";
                        ns.ClrAssemblyName = "Avalonia.Xaml.Interactivity";
                        __ns.Add(ns);
                        // Registers the full list under the empty key; each later block adds a
                        // different key, so no Add here can collide with another.
                        resolver.Add("", __ns);
                    }
                    {
                        // x gets an empty list, so a lookup for that prefix finds the key but has
                        // no namespaces to search.
                        __ns = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                        resolver.Add("x", __ns);
                    }
                    {
                        // A new list is made for each prefix and __ns is reassigned rather than
                        // cleared, so the lists already stored in the dictionary stay unchanged.
                        __ns = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                        {
                            var ns = default(AvaloniaXamlIlXmlNamespaceInfo);
                            ns = new AvaloniaXamlIlXmlNamespaceInfo();
                            // conv resolves only to Avalonia.Controls.Converters in the
                            // Avalonia.Controls assembly; a name under this prefix is not looked
                            // up in any other namespace.
                            ns.ClrNamespace = "Avalonia.Controls.Converters";
                            ns.ClrAssemblyName = "Avalonia.Controls";
                            __ns.Add(ns);
                        }
                        // Adds the converters list under conv; this is the only pair a
                        // conv-prefixed name can resolve through.
                        resolver.Add("conv", __ns);
                    }
                    {
                        __ns = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                        {
                            var ns = default(AvaloniaXamlIlXmlNamespaceInfo);
                            ns = new AvaloniaXamlIlXmlNamespaceInfo();
                            // sys exposes the System namespace from the netstandard assembly, so
                            // base types such as String or Double can be named with this prefix.
                            ns.ClrNamespace = "System";
                            ns.ClrAssemblyName = "netstandard";
                            __ns.Add(ns);
                        }
                        // The last entry; after it the dictionary holds four keys.
                        resolver.Add("sys", __ns);
                    }
                }
            }
            /// <summary>
            /// Creates the single shared instance the first time the type is used, in the same way
            /// as DefaultXmlNamespaceProvider6.
            /// </summary>
            static PrefixedXmlNamespaceProvider() => Singleton = new PrefixedXmlNamespaceProvider();
        }
        public partial class DefaultXmlNamespaceProvider7 : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Same shape as the other providers: _services backs XmlNamespaces, and Singleton
            /// holds the shared instance.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// Returns whatever _services holds, which is null until it is assigned.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }
    }
}
