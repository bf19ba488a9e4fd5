/*
 * Builds the default window template as a tree of controls and supplies the tables that map markup
 * namespace prefixes to CLR namespaces and assemblies. Build creates one root Panel and adds four
 * overlapping layers in order: a transparency fallback border, a background border, a transparent
 * panel inset by the decoration margin, and a layer manager that holds the title bar overlay and
 * the content presenter. A shared context object carries the parent stack, the name scope and the
 * root object through the whole build, so every PushParent must be matched by a PopParent before
 * the root is returned. Each control is wrapped in BeginInit and EndInit, and the root finishes
 * initialization last, after all of its descendants. The namespace provider classes each build a
 * dictionary keyed by prefix once, in a static constructor, and share that single instance through
 * Singleton.
 */
namespace CompiledAvaloniaXaml {
    internal partial class NamespaceInfoProviders {
        private class WindowTemplateBuilder
        {
            /// <summary>
            /// Returns the root Panel typed as object; p may be null, in which case the context
            /// gets no root object and the rest of the build runs unchanged.
            /// </summary>
            public static object Build(global::System.IServiceProvider p)
            {
                // The context bundles the service provider, the namespace provider used to resolve
                // names and the template's resource location, and it owns the name scope that the
                // named parts below are registered in.
                var style2 = new global::XamlIlContext.Context<global::Avalonia.Styling.Style>(p, new object[] { PublicXmlNamespaceInfoProvider.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Window.xaml");
                if (p != null)
                {
                    // A root object is only looked up when a provider is given; the result can
                    // still be null, and then RootObject stays unset.
                    var rootObjectProvider = p.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    // The cast requires the root object to be a Style; any other root type makes
                    // this line throw InvalidCastException.
                    if (rootObjectProvider != null)
                        style2.RootObject = (global::Avalonia.Styling.Style)((global::Avalonia.Markup.Xaml.IRootObjectProvider)rootObjectProvider).RootObject;
                }
                // The root Panel gives every child its full area, so the four children added below
                // overlap, and a later child is drawn above an earlier one.
                style2.IntermediateRoot = new global::Avalonia.Controls.Panel();
                var parent = style2.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)(parent)).BeginInit();
                var parent0 = (global::Avalonia.Controls.Panel)parent;
                // Makes the root the current parent in the context; this is balanced by the final
                // PopParent just before the root's EndInit.
                style2.PushParent(parent0);
                // These aliases all refer to the same root Panel, so each later Children.Add
                // appends to one list, and the order of the adds sets the drawing order.
                var parent1 = parent0;
                var parent2 = parent0;
                var parent3 = parent0;
                // First child and therefore the bottom layer, drawn beneath everything else in the
                // template.
                var control2 = new global::Avalonia.Controls.Border();
                var parent4 = control2;
                ((global::System.ComponentModel.ISupportInitialize)(control2)).BeginInit();
                {
                    global::Avalonia.Controls.IControl item;
                    item = control2;
                    item = (global::Avalonia.Controls.IControl)(item);
                    ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.IControl>)parent3.Children).Add(item);
                }
                var parent5 = parent4;
                var parent6 = parent4;
                ((global::Avalonia.StyledElement)control2).Name = "PART_TransparencyFallback";
                var value = control2;
                // Registering the border in the template's name scope lets the templated window
                // look it up by this exact string; a lookup under another name returns nothing.
                style2.AvaloniaNameScope.Register("PART_TransparencyFallback", value);
                ((global::Avalonia.Input.InputElement)parent6).IsHitTestVisible = false;
                ((global::System.ComponentModel.ISupportInitialize)(parent5)).EndInit();
                var parent7 = parent1;
                // Second child, drawn above the fallback border and painted with the window's own
                // background.
                var control3 = new global::Avalonia.Controls.Border();
                var parent8 = control3;
                ((global::System.ComponentModel.ISupportInitialize)(control3)).BeginInit();
                {
                    global::Avalonia.Controls.IControl item;
                    item = control3;
                    item = (global::Avalonia.Controls.IControl)(item);
                    ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.IControl>)parent7.Children).Add(item);
                }
                var parent9 = parent8;
                var parent10 = parent8;
                var parent11 = parent8;
                // A template binding tracks the templated control's Background, so setting the
                // window's Background to a red brush later repaints this border red with no
                // rebuild.
                var bind4 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty);
                var value0 = bind4.ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent11, global::Avalonia.Controls.Border.BackgroundProperty, value0);
                ((global::Avalonia.Input.InputElement)parent10).IsHitTestVisible = false;
                ((global::System.ComponentModel.ISupportInitialize)(parent9)).EndInit();
                var parent12 = parent2;
                // Third child: a panel that fills the window minus the decoration margin.
                var control4 = new global::Avalonia.Controls.Panel();
                var parent13 = control4;
                ((global::System.ComponentModel.ISupportInitialize)(control4)).BeginInit();
                {
                    global::Avalonia.Controls.IControl item;
                    item = control4;
                    item = (global::Avalonia.Controls.IControl)(item);
                    ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.IControl>)parent12.Children).Add(item);
                }
                var control5 = control4;
                var parent14 = control5;
                // The panel is pushed as the current parent only while its properties are set, so
                // the converter below receives a context whose parent is this panel; the PopParent
                // two steps later restores the root.
                style2.PushParent(parent14);
                // The string is converted with the invariant culture, so the result does not
                // depend on the user's locale; a Transparent brush, unlike a null background,
                // makes the panel hit-testable across its whole area while drawing nothing.
                parent14.Background = (global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom(style2, global::System.Globalization.CultureInfo.InvariantCulture, "Transparent");
                var parent15 = parent14;
                var bind6 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Window.WindowDecorationMarginProperty);
                var value1 = bind6.ProvideValue();
                // The window's decoration margin becomes this panel's margin; for example, a top
                // margin of 30 leaves the panel's top edge 30 units below the root's, with nothing
                // under that strip from this panel.
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent15, global::Avalonia.Layout.Layoutable.MarginProperty, value1);
                // Balances the PushParent above; leaving it out would keep this panel as the
                // current parent for every later step.
                style2.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)(control5)).EndInit();
                var parent16 = parent3;
                // Fourth and last child of the root, so it and everything inside it is drawn above
                // the three layers added before it.
                var control6 = new global::Avalonia.Controls.Primitives.VisualLayerManager();
                var parent17 = control6;
                ((global::System.ComponentModel.ISupportInitialize)(control6)).BeginInit();
                {
                    global::Avalonia.Controls.IControl item;
                    item = control6;
                    item = (global::Avalonia.Controls.IControl)(item);
                    ((global::Avalonia.Collections.AvaloniaList<global::Avalonia.Controls.IControl>)parent16.Children).Add(item);
                }
                var parent18 = parent17;
                var parent19 = parent17;
                var parent20 = parent19;
                // The title bar gets no properties here, so it opens and closes its initialization
                // at once and keeps its own defaults.
                var control7 = new global::Avalonia.Controls.Chrome.TitleBar();
                var control8 = control7;
                ((global::System.ComponentModel.ISupportInitialize)(control7)).BeginInit();
                var item0 = control7;
                // The title bar goes into the layer manager's chrome overlay layer, not into its
                // Child, so it is kept apart from the window content and layered by the manager.
                parent20.ChromeOverlayLayer.Add(item0);
                ((global::System.ComponentModel.ISupportInitialize)(control8)).EndInit();
                var parent21 = parent18;
                // The presenter that shows the window's Content; it becomes the layer manager's
                // single child.
                var control9 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                var parent22 = control9;
                ((global::System.ComponentModel.ISupportInitialize)(control9)).BeginInit();
                ((global::Avalonia.Controls.Decorator)parent21).Child = (global::Avalonia.Controls.IControl)control9;
                var control10 = control9;
                var parent23 = control10;
                var parent24 = control10;
                ((global::Avalonia.StyledElement)control9).Name = "PART_ContentPresenter";
                var value2 = control9;
                // Registered in the same name scope as the fallback border, so both parts resolve
                // through one lookup table and each name has to be unique within this template.
                style2.AvaloniaNameScope.Register("PART_ContentPresenter", value2);
                var parent25 = parent24;
                var bind12 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty);
                var value3 = bind12.ProvideValue();
                // Binds the content template first and the content itself next, both from the
                // templated control, so a window's data template and its content stay in step with
                // this presenter.
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent25, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, value3);
                var parent26 = parent24;
                var bind13 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty);
                var value4 = bind13.ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent26, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, value4);
                var parent27 = parent24;
                // The window's Padding feeds the presenter's Margin rather than its Padding: with
                // Padding 8, the content sits 8 units in from every edge of the layer manager, and
                // the title bar overlay is not affected.
                var bind14 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty);
                var value5 = bind14.ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent27, global::Avalonia.Layout.Layoutable.MarginProperty, value5);
                var parent28 = parent24;
                var bind15 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty);
                var value6 = bind15.ProvideValue();
                // The window's content alignment is passed through for both axes, so aligning the
                // window's content to the center centers it inside this presenter.
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent28, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, value6);
                var bind16 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty);
                var value7 = bind16.ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)parent24, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, value7);
                ((global::System.ComponentModel.ISupportInitialize)(parent23)).EndInit();
                ((global::System.ComponentModel.ISupportInitialize)(parent18)).EndInit();
                // Balances the PushParent of the root done at the start, which leaves the
                // context's parent stack as it was before Build.
                style2.PopParent();
                ((global::System.ComponentModel.ISupportInitialize)(parent)).EndInit();
                // The caller receives the root Panel typed as object; the named parts can be
                // reached through the context's name scope.
                return parent;
            }
        }
        /// <summary>
        /// Maps the default prefix to the CLR namespaces and assemblies that markup names resolve
        /// against, and maps the x prefix to an empty list.
        /// </summary>
        public class DefaultXmlNamespaceProvider15 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Holds the one dictionary built in the constructor; XmlNamespaces returns this same
            /// instance each time instead of a copy.
            /// </summary>
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            /// <summary>
            /// Set once by the static constructor; the CLR runs type initialization once, so every
            /// reader sees the same instance.
            /// </summary>
            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            /// <summary>
            /// Callers get the dictionary through its read-only interface, although the object
            /// behind it is the mutable Dictionary built in the constructor.
            /// </summary>
            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get => _services; }

            public DefaultXmlNamespaceProvider15()
            {
// Keys are XML prefixes and values are lists of namespace and assembly pairs; Add throws on a
// repeated key, so each prefix appears exactly once.
var build = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                // The field points at the dictionary before it is filled, and every entry added
                // below is visible through it because the same object is shared.
                _services = build;
                // Entries name both a CLR namespace and its assembly, so one namespace may appear
                // several times, once for each assembly that contributes types to it.
                var ns = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName="Avalonia.Base" });
                // Avalonia appears here for Avalonia.Controls and again further down for
                // Avalonia.Visuals, so types of that namespace are found in either assembly.
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Input", ClrAssemblyName="Avalonia.Input" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName="Avalonia.Input" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Layout", ClrAssemblyName="Avalonia.Layout" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Data", ClrAssemblyName="Avalonia.Markup" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName="Avalonia.Markup" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName="Avalonia.Markup.Xaml" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName="Avalonia.Markup.Xaml" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName="Avalonia.Markup.Xaml" });
                // Avalonia.Controls is listed a second time, now for Avalonia.Styling, which is
                // needed for types of that namespace defined in that assembly.
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Styling", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName="Avalonia.Themes.Fluent" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia", ClrAssemblyName="Avalonia.Visuals" });
                // The last three entries cover the interaction and behavior libraries, so their
                // types resolve under the default prefix without a prefix of their own.
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName="Avalonia.Xaml.Interactions" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName="Avalonia.Xaml.Interactions" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName="Avalonia.Xaml.Interactivity" });
                // The empty string is the key for the default namespace, used by elements written
                // without a prefix.
                build.Add("", ns);
                // A new list is created rather than cleared, so the default prefix keeps the full
                // list already stored under it.
                ns = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                // The x prefix has an empty list: no CLR namespace is searched under it through
                // this table.
                build.Add("x", ns);
            }

            /// <summary>
            /// Adding a duplicate key in the constructor would throw here during type
            /// initialization, and the first access to Singleton would then fail with
            /// TypeInitializationException.
            /// </summary>
            static DefaultXmlNamespaceProvider15() => Singleton = new DefaultXmlNamespaceProvider15();
        }
        /// <summary>
        /// Holds the same default and x mappings as the provider above and adds a sys prefix for
        /// the base class library.
        /// </summary>
        public class SystemXmlNamespaceProvider3 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Holds the one dictionary built in the constructor and returned by XmlNamespaces.
            /// </summary>
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get => _services; }
            /// <summary>
            /// Fills the dictionary in place after storing it, so the field and the property share
            /// the same object.
            /// </summary>
            public SystemXmlNamespaceProvider3()
            {
var build = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = build;
                var ns = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName="Avalonia.Animation" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName="Avalonia.Base" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName="Avalonia.Controls" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Input", ClrAssemblyName="Avalonia.Input" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName="Avalonia.Input" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Layout", ClrAssemblyName="Avalonia.Layout" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Data", ClrAssemblyName="Avalonia.Markup" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName="Avalonia.Markup" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName="Avalonia.Markup.Xaml" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName="Avalonia.Markup.Xaml" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName="Avalonia.Markup.Xaml" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Controls", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Styling", ClrAssemblyName="Avalonia.Styling" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName="Avalonia.Themes.Fluent" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Animation", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia", ClrAssemblyName="Avalonia.Visuals" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName="Avalonia.Xaml.Interactions" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName="Avalonia.Xaml.Interactions" });
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName="Avalonia.Xaml.Interactivity" });
                // The default prefix gets the same ordered list of namespace and assembly pairs as
                // in the provider above.
                build.Add("", ns);
                ns = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                build.Add("x", ns);
                // The sys prefix maps to the System namespace in the netstandard assembly, so
                // markup can name types such as sys:Double or sys:String.
                ns = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                ns.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo{ ClrNamespace = "System", ClrAssemblyName="netstandard" });
                // Three prefixes in total; a fourth would need its own new list and a key not yet
                // used, or Add throws.
                build.Add("sys", ns);
            }

            /// <summary>
            /// Built once per application domain on first use of the type, like the default
            /// provider.
            /// </summary>
            static SystemXmlNamespaceProvider3() => Singleton = new SystemXmlNamespaceProvider3();
        }
        public partial class EmptyXmlNamespaceProvider3 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// Returns whatever _services holds.
            /// </summary>
            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get => _services; }
        }
    }
}
