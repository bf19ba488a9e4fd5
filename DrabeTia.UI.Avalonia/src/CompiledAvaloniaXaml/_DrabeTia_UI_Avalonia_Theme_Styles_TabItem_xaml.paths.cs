/*
 * Builds the presenter and panel that make up the tab item and tab strip templates, and the
 * namespace tables used while they load. Each provider class (ci, cj, ck) exposes a read-only
 * dictionary through XmlNamespaces and a static Singleton. The ci and cj constructors fill that
 * dictionary with one entry that maps to a list of CLR namespace and assembly pairs. Each Build
 * method creates a XamlIlContext.Context over a Styles root, passing one provider singleton and
 * the resource URI of its source file, and takes the root object from the service provider when
 * one is given. It then creates one control, sets it up and returns it. The TabItem builder passes
 * ci's singleton, and both TabStrip builders pass cj's.
 */
namespace CompiledAvaloniaXaml
{
    partial class u
    {
        public partial class ci : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Each instance builds its own table. The 33 pairs go into a single list, and a CLR
            /// namespace may be listed under more than one assembly. For example, Avalonia.Controls
            /// is paired with both the Avalonia.Controls and Avalonia.Styling assemblies, so both
            /// pairs are kept for that namespace.
            /// </summary>
            public ci()
            {
                // A mutable Dictionary is built here but stored in a field typed as
                // IReadOnlyDictionary, so callers that go through XmlNamespaces can only read it.
                var ms = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                // The field is assigned before the list is added, but it points to this same
                // dictionary object. Once the constructor returns, the field holds the finished
                // entry.
                _services = ms;
                // A List keeps the order of the Add calls below and does not merge repeats. A
                // namespace paired with a second assembly stays a separate item.
                var asi = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation.Easings"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation.Animators"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Base", ClrNamespace = "Avalonia.Data.Converters"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Embedding"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Presenters"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Primitives"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Shapes"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Templates"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Notifications"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Chrome"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Input", ClrNamespace = "Avalonia.Input"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Input", ClrNamespace = "Avalonia.Input.GestureRecognizers"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Layout", ClrNamespace = "Avalonia.Layout"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup", ClrNamespace = "Avalonia.Data"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup", ClrNamespace = "Avalonia.Markup.Data"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.Styling"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.Templates"});
                // This is the second Avalonia.Controls namespace entry, this time under the
                // Avalonia.Styling assembly. The earlier entry names the Avalonia.Controls
                // assembly.
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.Controls"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.LogicalTree"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.Styling"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Themes.Fluent", ClrNamespace = "Avalonia.Themes.Fluent"});
                // Avalonia.Animation is listed again here, now under Avalonia.Visuals. It already
                // appears above under the Avalonia.Animation assembly.
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Animation"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media.Imaging"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media.Transformation"});
                // The bare Avalonia namespace also appears twice: here under Avalonia.Visuals, and
                // earlier under Avalonia.Controls.
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactions", ClrNamespace = "Avalonia.Xaml.Interactions"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactions", ClrNamespace = "Avalonia.Xaml.Interactions.Core"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactivity", ClrNamespace = "Avalonia.Xaml.Interactivity"});
                // Dictionary.Add throws ArgumentException on a duplicate key. Each constructor
                // call makes a new dictionary and adds one key, so this call cannot hit a
                // duplicate.
                ms.Add("", asi);
            }

            /// <summary>
            /// The static constructor runs once, before the first access to any static member of
            /// ci. That means Singleton is already set when a Build method reads u.ci.Singleton.
            /// </summary>
            static ci()
            {
                // Every context built with ci shares this one instance and therefore the same
                // namespace table.
                Singleton = new u.ci();
            }
        }
        
        
        #nullable enable
        
        /// <summary>
        /// The class holds no state; its static Build method can be called any number of times, and
        /// each call returns a new presenter.
        /// </summary>
        private class TabItemContentPresenterClosure
        {
            /// <summary>
            /// The p parameter may be null. In that case the context gets no root object, and the
            /// presenter is still created and bound the same way. The result is returned as object.
            /// </summary>
            public static object Build(global::System.IServiceProvider? p)
            {
                // The context receives the service provider, an array holding ci's singleton, and
                // the TabItem.xaml resource URI. The generic argument fixes the root type to
                // Styles.
                XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(p, new object[] { global::CompiledAvaloniaXaml.u.ci.Singleton, }, @"avares://DrabeTia.UI.Avalonia/Theme/Styles/TabItem.xaml");
                // With no service provider there is nothing to ask for a root, so the lookup is
                // skipped.
                if (p != null)
                {
                    // This yields null if the provider has no IRootObjectProvider, and the "as"
                    // cast also turns a service of another type into null. Either way RootObject
                    // stays unset.
                    var __parentIPCached = p.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    // This is an explicit cast, so a non-null root object that is not a Styles
                    // throws InvalidCastException here.
                    if (__parentIPCached != null) context.RootObject = (global::Avalonia.Styling.Styles)__parentIPCached.RootObject;
                }
                
                    {
                        // This presenter shows the tab's header, not its Content (see the
                        // ContentTemplate and Content bindings below).
                        var __xamlIlParent0 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                        // The presenter is recorded as the context's intermediate root before
                        // initialization begins, so the context refers to it from the start of
                        // setup.
                        context.IntermediateRoot = __xamlIlParent0;
                        // BeginInit is paired with EndInit at the end. Naming, registration and
                        // all bindings happen in between, so the control finishes initializing
                        // only once they are in place.
                        __xamlIlParent0.BeginInit();
                        // By the PART_ naming convention, a templated control looks up required
                        // parts of its template by name.
                        __xamlIlParent0.Name = @"PART_ContentPresenter";
                        // The name is registered in the context's name scope as well as set on the
                        // control, so a lookup through that scope resolves to this instance.
                        context.AvaloniaNameScope.Register(@"PART_ContentPresenter", __xamlIlParent0);
                        // The presenter is held as IAvaloniaObject because the
                        // AvaloniaObjectExtensions.Bind calls below take that type.
                        global::Avalonia.IAvaloniaObject __xamlIlParent1 = __xamlIlParent0;
                        {
                            var __xamlIlParent2 = __xamlIlParent1;
                            // Each TemplateBinding reads a property of the templated parent, here
                            // the tab item. Background, BorderBrush and BorderThickness are copied
                            // straight across.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                            // The parent's HeaderTemplate is bound to this presenter's
                            // ContentTemplate, so header data is drawn with the header template.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderTemplateProperty).ProvideValue(), null);
                            // The parent's Header is bound to Content. This is why the presenter
                            // displays the header object rather than the item's Content.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.HeaderedContentControl.HeaderProperty).ProvideValue(), null);
                            // VerticalAlignment is bound to the parent's own VerticalAlignment,
                            // not to a content-alignment property.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty).ProvideValue(), null);
                            // The horizontal and vertical content alignment of the parent's
                            // ContentControl flow to the presenter, which positions the header
                            // inside its bounds.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                            // The parent's Margin is also used as the presenter's Margin, so one
                            // Thickness applies both outside the item and around the presenter.
                            // For example, a Margin of 4 puts 4 outside the item and another 4
                            // around the presenter.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Layout.Layoutable.MarginProperty).ProvideValue(), null);
                            // The Padding set on the tab item becomes the space between the
                            // presenter's border and the header.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent2, global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                        }
                        // EndInit closes the BeginInit above. The control should not be returned
                        // before this call.
                        __xamlIlParent0.EndInit();
                        // The caller receives the finished presenter as object and places it in
                        // the tab item's visual tree.
                        return __xamlIlParent0;
                    }
                
            }
        }
        
    }
}
namespace CompiledAvaloniaXaml
{
    partial class u
    {
        /// <summary>
        /// This class holds the namespace table that both TabStrip builders pass to their contexts.
        /// </summary>
        public class cj : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// The field holds the table that XmlNamespaces returns. It is set in the constructor.
            /// </summary>
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// A static field initializer creates the single shared instance the first time the
            /// type is used. It has the same effect as ci's static constructor.
            /// </summary>
            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new u.cj();
            /// <summary>
            /// The getter is virtual and returns the stored table without copying it, so every
            /// caller sees the same dictionary.
            /// </summary>
            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get => _services; }
            /// <summary>
            /// This fills the table with the same 33 pairs, in the same order, as ci's constructor,
            /// all under a single key.
            /// </summary>
            public cj()
            {
                var ms = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = ms;
                var asi = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation.Easings"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Animation", ClrNamespace = "Avalonia.Animation.Animators"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Base", ClrNamespace = "Avalonia.Data.Converters"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Embedding"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Presenters"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Primitives"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Shapes"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Templates"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Notifications"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Controls", ClrNamespace = "Avalonia.Controls.Chrome"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Input", ClrNamespace = "Avalonia.Input"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Input", ClrNamespace = "Avalonia.Input.GestureRecognizers"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Layout", ClrNamespace = "Avalonia.Layout"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup", ClrNamespace = "Avalonia.Data"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup", ClrNamespace = "Avalonia.Markup.Data"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.Styling"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Markup.Xaml", ClrNamespace = "Avalonia.Markup.Xaml.Templates"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.Controls"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.LogicalTree"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Styling", ClrNamespace = "Avalonia.Styling"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Themes.Fluent", ClrNamespace = "Avalonia.Themes.Fluent"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Animation"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media.Imaging"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia.Media.Transformation"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Visuals", ClrNamespace = "Avalonia"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactions", ClrNamespace = "Avalonia.Xaml.Interactions"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactions", ClrNamespace = "Avalonia.Xaml.Interactions.Core"});
                asi.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrAssemblyName = "Avalonia.Xaml.Interactivity", ClrNamespace = "Avalonia.Xaml.Interactivity"});
                // This is the only key added, so the dictionary ends up with exactly one entry
                // pointing to the list above.
                ms.Add("", asi);
            }
        }
        
        
        #nullable enable
        
        /// <summary>
        /// Like the TabItem builder, this class has no fields. Each Build call produces a new
        /// ItemsPresenter for the tab strip's template.
        /// </summary>
        private class TabStripItemsPresenterClosure
        {
            /// <summary>
            /// The null handling of p, and the way the root object is found, match the TabItem
            /// builder. Only the namespace provider, the URI and the control built differ.
            /// </summary>
            public static object Build(global::System.IServiceProvider? p)
            {
                // This context uses cj's singleton and the TabStrip.xaml URI, so anything resolved
                // during this build uses cj's table.
                XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(p, new object[] { global::CompiledAvaloniaXaml.u.cj.Singleton, }, @"avares://DrabeTia.UI.Avalonia/Theme/Styles/TabStrip.xaml");
                if (p != null)
                {
                    // If the provider has no root object service, RootObject stays unset and the
                    // build continues.
                    var __parentIPCached = p.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    // As in the TabItem builder, a root that is not a Styles throws
                    // InvalidCastException at this cast.
                    if (__parentIPCached != null) context.RootObject = (global::Avalonia.Styling.Styles)__parentIPCached.RootObject;
                }
                
                    {
                        // The ItemsPresenter displays the tab strip's items using the panel and
                        // item template bound below.
                        var __xamlIlParent3 = new global::Avalonia.Controls.Presenters.ItemsPresenter();
                        context.IntermediateRoot = __xamlIlParent3;
                        __xamlIlParent3.BeginInit();
                        // The name PART_ItemsPresenter follows the part-naming convention, and the
                        // next line registers the presenter under that name in the context's name
                        // scope.
                        __xamlIlParent3.Name = @"PART_ItemsPresenter";
                        context.AvaloniaNameScope.Register(@"PART_ItemsPresenter", __xamlIlParent3);
                        global::Avalonia.IAvaloniaObject __xamlIlParent4 = __xamlIlParent3;
                        {
                            var __xamlIlParent5 = __xamlIlParent4;
                            // The Items of the tab strip, read from ItemsControl through the
                            // templated parent, become the presenter's items.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent5, global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsProperty).ProvideValue(), null);
                            // The strip's ItemsPanel template is passed through, so whatever panel
                            // the strip specifies is the one the presenter uses to lay out the
                            // items.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent5, global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemsPanelProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemsPanelProperty).ProvideValue(), null);
                            // The ItemTemplate flows from the strip as well, so every item is
                            // drawn with the strip's template rather than one set here.
                            global::Avalonia.AvaloniaObjectExtensions.Bind(__xamlIlParent5, global::Avalonia.Controls.Presenters.ItemsPresenterBase.ItemTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty).ProvideValue(), null);
                        }
                        // EndInit runs after all three bindings are attached, closing the
                        // BeginInit above.
                        __xamlIlParent3.EndInit();
                        return __xamlIlParent3;
                    }
                
            }
        }
        
        /// <summary>
        /// This builds the panel that lays out tab strip items. It needs no bindings and no name.
        /// </summary>
        private class TabStripItemsPanelClosure
        {
            /// <summary>
            /// The signature and root handling match the other builders. The panel is returned as
            /// object.
            /// </summary>
            public static object Build(global::System.IServiceProvider? p)
            {
                // This context also uses cj's singleton and the TabStrip.xaml URI, the same pair
                // the ItemsPresenter builder uses.
                XamlIlContext.Context<global::Avalonia.Styling.Styles> context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(p, new object[] { global::CompiledAvaloniaXaml.u.cj.Singleton, }, @"avares://DrabeTia.UI.Avalonia/Theme/Styles/TabStrip.xaml");
                if (p != null)
                {
                    var __parentIPCached = p.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider)) as global::Avalonia.Markup.Xaml.IRootObjectProvider;
                    if (__parentIPCached != null) context.RootObject = (global::Avalonia.Styling.Styles)__parentIPCached.RootObject;
                }
                
                    {
                        // No properties are set on the WrapPanel, so it keeps its default
                        // horizontal orientation. Items are laid out left to right and move to a
                        // new row when the width runs out.
                        var __xamlIlParent0 = new global::Avalonia.Controls.WrapPanel();
                        // The panel becomes the intermediate root in the same way as the
                        // presenters in the other builders.
                        context.IntermediateRoot = __xamlIlParent0;
                        __xamlIlParent0.BeginInit();
                        // Nothing happens between BeginInit and EndInit, but the two calls are
                        // still paired so that initialization completes.
                        __xamlIlParent0.EndInit();
                        return __xamlIlParent0;
                    }
                
            }
        }
        
        public partial class ck : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// This field is typed like the _services fields of cj, and XmlNamespaces below exposes
            /// it.
            /// </summary>
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Unlike cj's Singleton, this declaration has no initializer.
            /// </summary>
            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// The getter returns _services as it is and is virtual, the same as cj's
            /// XmlNamespaces.
            /// </summary>
            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get => _services; }
        }
        
    }
}
