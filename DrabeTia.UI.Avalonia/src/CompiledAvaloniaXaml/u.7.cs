/*
 * Builds two control templates and supplies the XML-namespace tables their building context needs.
 * Each Build method creates a XamlIlContext tied to a style resource URI and one namespace-info
 * provider singleton. It takes the root Style from the service provider when one is offered, then
 * creates controls between BeginInit and EndInit and binds their properties to the templated
 * parent. One template is a single ContentPresenter; the other nests an ItemsPresenter in a
 * ScrollViewer inside a Border. The bg, bh and bi classes hand out their namespace tables through
 * XmlNamespaces.
 */
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using System;
using System.Collections.Generic;

namespace CompiledAvaloniaXaml
{
    internal partial class u
    {
        public partial class bg : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Fills _services with one dictionary entry whose value lists CLR namespace and
            /// assembly pairs. This is the same list of 33 pairs that bh builds in its field
            /// initializer.
            /// </summary>
            public bg()
            {
                // Entries are pairs, not unique namespaces. Avalonia.Controls, Avalonia and
                // Avalonia.Animation each appear twice, paired with different assemblies, so a
                // reader of this list must not assume one assembly per namespace.
                _services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>() { { "", new List<AvaloniaXamlIlXmlNamespaceInfo>() {
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity" },
} }};
            }
            /// <summary>
            /// The static constructor runs before bg.Singleton is first read, such as by
            /// XamlClosure_1_dup15.Build. That read therefore always sees an instance whose
            /// constructor has already filled _services.
            /// </summary>
            static bg() => Singleton = new bg();
        }
        /// <summary>
        /// Builds the ContentControl.xaml template: a single ContentPresenter that mirrors the
        /// templated control's visual and content properties.
        /// </summary>
        private class XamlClosure_1_dup15
        {
            /// <summary>
            /// prov may be null. In that case the context is built without a root object, and only
            /// the presenter tree is produced.
            /// </summary>
            public static object Build(IServiceProvider prov)
            {
                // The context gets the caller's service provider, a one-element object array
                // holding bg.Singleton, and the resource URI of the style file. The Style type
                // argument fixes the type RootObject must have.
                XamlIlContext.Context<Avalonia.Styling.Style> context = new XamlIlContext.Context<Avalonia.Styling.Style>(prov, new object[]{
(object)bg.Singleton
}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ContentControl.xaml");
                // Without this guard, prov.GetService would throw a NullReferenceException when
                // Build is called with no provider.
                if (prov != null)
                {
                    // GetService returns null when the provider does not offer
                    // IRootObjectProvider, and the next check covers that case.
                    var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)prov.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    // If a root object is present but is not a Style, the cast throws
                    // InvalidCastException and no presenter is built.
                    if (rootObjectProvider != null)
                        context.RootObject = (Avalonia.Styling.Style)rootObjectProvider.RootObject;
                }
                // The presenter is the whole tree and is also the value returned to the caller.
                var presenter = new Avalonia.Controls.Presenters.ContentPresenter();
                // The presenter is recorded as the context's intermediate root before any of its
                // properties are set, so the context refers to it while it is being configured.
                context.IntermediateRoot = presenter;
                ((System.ComponentModel.ISupportInitialize)presenter).BeginInit();
                // The name is set on the control and registered in the context's name scope under
                // the same string. Lookups by "PART_ContentPresenter" find this presenter only if
                // the two strings stay identical.
                presenter.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", presenter);
                // Each TemplateBinding reads a property of the templated parent. Here the parent's
                // Background flows to the presenter's Background. Bind is called with a null
                // anchor.
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                // ContentTemplate comes from ContentControl rather than TemplatedControl, so this
                // binding only has a source when the templated parent is a ContentControl.
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
                // Both sides are cast to StyledProperty<object>, so source and target are bound
                // with the same property type.
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, (Avalonia.StyledProperty<object>)Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new Avalonia.Data.TemplateBinding((Avalonia.StyledProperty<object>)Avalonia.Controls.ContentControl.ContentProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                // The content alignments are copied from the parent, so the parent's
                // HorizontalContentAlignment and VerticalContentAlignment position the content
                // inside the presenter.
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(presenter, Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                ((System.ComponentModel.ISupportInitialize)presenter).EndInit();
                // EndInit has already run, so the returned presenter has finished initialization
                // with all eight bindings in place.
                return presenter;
            }
        }
        /// <summary>
        /// Holds the namespace table for the ContextMenu template. Unlike bg, the table and
        /// Singleton are set by field initializers instead of constructors.
        /// </summary>
        public class bh : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// The table is a Dictionary exposed through IReadOnlyDictionary, with one key whose
            /// value holds the same 33 namespace and assembly pairs listed for bg.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>() { { "", new List<AvaloniaXamlIlXmlNamespaceInfo>() {
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions" },
new AvaloniaXamlIlXmlNamespaceInfo() { ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity" },
} }};
            /// <summary>
            /// Singleton is a public, non-readonly static field. Code that assigns a different
            /// provider changes what later Build calls pass into their context.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new bh();
            /// <summary>
            /// The property is virtual, so a subclass can supply a different table without touching
            /// _services.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
                get
                {
                    // Each call returns the same dictionary instance held in _services; no copy is
                    // made.
                    return _services;
                }
            }
        }
        /// <summary>
        /// Builds the ContextMenu.xaml template, a Border that contains a ScrollViewer, which in
        /// turn contains the ItemsPresenter that shows the menu items.
        /// </summary>
        private class XamlClosure_1_dup16
        {
            /// <summary>
            /// Follows the same sequence as XamlClosure_1_dup15.Build: create the context, take the
            /// optional root Style, then build and initialize the controls.
            /// </summary>
            public static object Build(IServiceProvider prov)
            {
                // bh.Singleton is passed instead of bg.Singleton, so this template's context gets
                // bh's namespace table.
                XamlIlContext.Context<Avalonia.Styling.Style> context = new XamlIlContext.Context<Avalonia.Styling.Style>(prov, new object[]{
(object)bh.Singleton
}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ContextMenu.xaml");
                // A null prov skips root-object lookup, and the template is still built.
                if (prov != null)
                {
                    // A provider without IRootObjectProvider yields null, and RootObject is left
                    // unset.
                    var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)prov.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    // The cast requires the root object to be a Style; any other type throws.
                    if (rootObjectProvider != null)
                        context.RootObject = (Avalonia.Styling.Style)rootObjectProvider.RootObject;
                }
                // The border is the outer control and the return value. Children are attached to
                // it while it is still inside its BeginInit/EndInit bracket.
                var border = new Avalonia.Controls.Border();
                // The outer border, not the inner controls, becomes the context's intermediate
                // root.
                context.IntermediateRoot = border;
                ((System.ComponentModel.ISupportInitialize)border).BeginInit();
                // Background, BorderBrush and BorderThickness are taken from the templated parent,
                // so the menu's own brush settings paint this border.
                Avalonia.AvaloniaObjectExtensions.Bind(border, Avalonia.Controls.Border.BackgroundProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(border, Avalonia.Controls.Border.BorderBrushProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(border, Avalonia.Controls.Border.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                // Padding is set through Decorator.PaddingProperty, the Padding property Border
                // inherits from Decorator, while the source is TemplatedControl.PaddingProperty.
                Avalonia.AvaloniaObjectExtensions.Bind(border, Avalonia.Controls.Decorator.PaddingProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                // The scroll viewer starts its own BeginInit before it is attached as the border's
                // child. The matching EndInit calls run innermost first: itemsPresenter, then
                // scrollViewer, then border.
                var scrollViewer = new Avalonia.Controls.ScrollViewer();
                ((System.ComponentModel.ISupportInitialize)scrollViewer).BeginInit();
                border.Child = scrollViewer;
                // Classes.Parse turns the string into the style class "menuscroller", which style
                // selectors can use to target this ScrollViewer.
                scrollViewer.Classes = Avalonia.Controls.Classes.Parse("menuscroller");
                // The items presenter goes inside the scroll viewer, so a long item list scrolls
                // within the border instead of growing past it.
                var itemsPresenter = new Avalonia.Controls.Presenters.ItemsPresenter();
                ((System.ComponentModel.ISupportInitialize)itemsPresenter).BeginInit();
                scrollViewer.Content = itemsPresenter;
                // Naming and registering under "PART_ItemsPresenter" makes the presenter findable
                // through the context's name scope; the two strings must match.
                itemsPresenter.Name = "PART_ItemsPresenter";
                context.AvaloniaNameScope.Register("PART_ItemsPresenter", itemsPresenter);
                // The Items binding takes the parent's Items as the items to show. The target is
                // cast to AvaloniaProperty before Bind is called.
                Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, (Avalonia.AvaloniaProperty)Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemsProperty).ProvideValue(), null);
                // ItemsPanel and ItemTemplate also come from the parent ItemsControl, so the menu
                // decides the panel layout and how each item is drawn.
                Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsPanelProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue(), null);
                Avalonia.AvaloniaObjectExtensions.Bind(itemsPresenter, Avalonia.Controls.Presenters.ItemsPresenterBase.ItemTemplateProperty, new Avalonia.Data.TemplateBinding(Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue(), null);
                // Tab navigation mode Continue is attached to the items presenter.
                Avalonia.Input.KeyboardNavigation.SetTabNavigation(itemsPresenter, Avalonia.Input.KeyboardNavigationMode.Continue);
                ((System.ComponentModel.ISupportInitialize)itemsPresenter).EndInit();
                ((System.ComponentModel.ISupportInitialize)scrollViewer).EndInit();
                ((System.ComponentModel.ISupportInitialize)border).EndInit();
                // All three EndInit calls have run by this point, so the returned border holds an
                // initialized ScrollViewer and ItemsPresenter.
                return border;
            }
        }
        public partial class bi : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// _services has no initializer and no constructor assigns it, so XmlNamespaces returns
            /// null until it is assigned.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Singleton starts as null, like _services. A Build method that passed bi.Singleton
            /// would put a null entry into its context array.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// The getter returns _services unchanged, including when it is null.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
                get
                {
                    // No copy is made, so every caller sees any reassignment of _services.
                    return _services;
                }
            }
        }
    }
}
