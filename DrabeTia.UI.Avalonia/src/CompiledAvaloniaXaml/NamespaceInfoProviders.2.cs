/*
 * Builds the visual tree for a button's template: a Border with rounded corners that wraps a
 * ContentPresenter, where almost every visual property of both parts is template-bound to the
 * button that owns the template. The button's Background, BorderBrush, BorderThickness, Margin,
 * Content, ContentTemplate, Foreground and content alignments therefore flow into these parts,
 * while corner radius and padding stay fixed. Build runs inside a markup context that carries a
 * namespace provider, which maps a markup namespace key to the code namespaces and assemblies the
 * theme markup may use. Build first takes the root Styles object from the service provider when
 * one is offered, then creates the border and its presenter, registers each named part and returns
 * the border. Two provider classes hold the same map, and each exposes one shared instance through
 * a static Singleton field.
 */
using System;
using Avalonia.Data;

namespace CompiledAvaloniaXaml
{
    #pragma warning disable 1591
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class NamespaceInfoProviders
    {
        /// <summary>
        /// Implements the namespace info provider interface. The map is built once per instance in
        /// the constructor and handed out through XmlNamespaces, so every reader of one instance
        /// sees the same dictionary object.
        /// </summary>
        public class AvaloniaXmlNamespaceProvider : Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Internal rather than private, so any code in the same assembly can replace the map.
            /// XmlNamespaces reads this field on every access, so a replacement shows up on the
            /// next read.
            /// </summary>
            internal System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Expression-bodied, so it returns the stored dictionary itself, not a snapshot. It is
            /// virtual, so a subclass may serve a different map.
            /// </summary>
            public virtual System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
            public AvaloniaXmlNamespaceProvider()
            {
                // The only key maps to one ordered list of namespace and assembly pairs. A
                // namespace can appear under more than one assembly: Avalonia.Controls is paired
                // with both Avalonia.Controls and Avalonia.Styling, Avalonia with both
                // Avalonia.Controls and Avalonia.Visuals, and Avalonia.Animation with both
                // Avalonia.Animation and Avalonia.Visuals. The list is therefore not unique by
                // namespace, and removing one pair can hide the types that live in that assembly.
                _services = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> {
        { "", new System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent" }, 
new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals" },
              new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity" }                    }},
            };
            }
            /// <summary>
            /// Created when the class is first used. Build passes this instance into every context
            /// it makes. The field is public and not readonly, so it can be reassigned, and later
            /// Build calls would then carry the new provider.
            /// </summary>
            public static Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new AvaloniaXmlNamespaceProvider();
        }
        /// <summary>
        /// Private and nested, so only code inside NamespaceInfoProviders, across all parts of the
        /// partial class, can call Build.
        /// </summary>
        private class ButtonTemplateBuilder
        {
            /// <summary>
            /// Each call returns a new, independent border and presenter pair, so one template can
            /// serve any number of buttons. The services argument may be null: the tree is still
            /// built, only without a root object on the context. The result is typed object but is
            /// always the Border.
            /// </summary>
            public static object Build(IServiceProvider services)
            {
                // The context gets the shared namespace provider as its only extra service, plus a
                // base resource address, so relative lookups made through this context resolve
                // against the theme's style file.
                var context = new global::XamlIlContext.Context<Avalonia.Styling.Styles>
                (services, new object[] { AvaloniaXmlNamespaceProvider.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Button.xaml");
                // Reused as a scratch slot. It first holds the service returned by the provider,
                // then the real root, and later each named element just before that element is
                // registered.
                object rootObject;
                // With null services this block is skipped and context.RootObject keeps whatever
                // value the context starts with.
                if (services != null)
                {
                    // GetService returns null when no root provider is offered, and that case is
                    // handled by the next check.
                    rootObject = services.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (rootObject != null)
                    {
                        rootObject = ((Avalonia.Markup.Xaml.IRootObjectProvider)rootObject).RootObject;
                        // A direct cast. If the root object is anything other than Styles, it
                        // throws InvalidCastException and no tree is returned.
                        context.RootObject = (Avalonia.Styling.Styles)rootObject;
                    }
                }
                // The border is set as the intermediate root before any child exists, so the
                // context points at the element under construction for the whole build.
                context.IntermediateRoot = new Avalonia.Controls.Border();
                var border = (Avalonia.Controls.Border)context.IntermediateRoot;
                ((System.ComponentModel.ISupportInitialize)(border)).BeginInit();
                {
                    // The name is set and the border is registered under the same name in the
                    // context's name scope, so template lookups by "border" find this instance.
                    border.Name = (System.String)"border";
                    rootObject = border;
                    context.AvaloniaNameScope.Register((System.String)"border", rootObject);
                    // Arguments are top-left, top-right, bottom-right and bottom-left, so all four
                    // corners get the same fixed radius of 2. It is not bound to anything on the
                    // button.
                    border.CornerRadius = new Avalonia.CornerRadius((System.Double)2, (System.Double)2, (System.Double)2, (System.Double)2);
                    // Each TemplateBinding is created fresh and turned into an IBinding with
                    // ProvideValue before each Bind call. The shared variable only holds the most
                    // recent binding, and no binding object is reused across targets.
                    IBinding binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue();
                    // The null last argument passes no anchor, so the binding resolves its
                    // templated parent from the border's own place in the tree once the template
                    // is applied.
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(border), Avalonia.Controls.Border.BorderThicknessProperty, binding, null);
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(border), Avalonia.Controls.Border.BackgroundProperty, binding, null);
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(border), Avalonia.Controls.Border.BorderBrushProperty, binding, null);
                    // The same Margin property is used on both sides, so the button's Margin value
                    // is copied onto the border inside the template.
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Layout.Layoutable.MarginProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(border), Avalonia.Layout.Layoutable.MarginProperty, binding, null);
                    // BeginInit is called before the presenter is attached as the border's child,
                    // so its property setup is batched until EndInit. The presenter's EndInit runs
                    // before the border's, which closes the inner element's initialisation before
                    // the outer one's.
                    Avalonia.Controls.Presenters.ContentPresenter presenter = new Avalonia.Controls.Presenters.ContentPresenter();
                    ((System.ComponentModel.ISupportInitialize)(presenter)).BeginInit();
                    ((Avalonia.Controls.Decorator)border).Child = presenter;
                    // The templated control locates its content host by this exact name, so
                    // renaming it cuts the link between the button's content and this presenter.
                    presenter.Name = (System.String)"PART_ContentPresenter";
                    rootObject = presenter;
                    context.AvaloniaNameScope.Register((System.String)"PART_ContentPresenter", rootObject);
                    // ContentTemplate is bound before Content, so the template is in place when
                    // the content value arrives.
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, binding, null);
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding, null);
                    // The button's Background is bound to both the border and the presenter, so
                    // both elements paint the same brush. Inside the rounded border, the
                    // presenter's square corners are filled as well.
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, binding, null);
                    // Fixed at 8 left and right and 1 top and bottom, and not bound to the
                    // button's Padding, so setting Padding on a button has no effect through this
                    // template. For example, content 20 high and 50 wide measures 22 by 66, before
                    // the border's thickness is added.
                    presenter.Padding = new Avalonia.Thickness((System.Double)8, (System.Double)1, (System.Double)8, (System.Double)1);
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue();
                    // Bound through TextBlock's Foreground property, which inherits down the tree.
                    // Text anywhere inside the content therefore picks up the button's Foreground
                    // unless a nested element sets its own.
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.TextBlock.ForegroundProperty, binding, null);
                    // The alignment bindings place the content within the presenter, inside the
                    // fixed padding, following the button's HorizontalContentAlignment and
                    // VerticalContentAlignment.
                    binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue();
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, binding, null);
                    binding = new
                    Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue();
                    // This is the last binding, and the EndInit calls below must follow it so that
                    // all bindings are in place when initialisation ends.
                    Avalonia.AvaloniaObjectExtensions.Bind((Avalonia.IAvaloniaObject)(presenter), Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, binding, null);
                    ((System.ComponentModel.ISupportInitialize)(presenter)).EndInit();
                    ((System.ComponentModel.ISupportInitialize)(border)).EndInit();
                }
                // Only the border is returned. The presenter is reachable as its Child and through
                // the name scope registration made above.
                return border;
            }
        }
        /// <summary>
        /// Implements the same provider interface with an identical map. Build refers only to
        /// AvaloniaXmlNamespaceProvider.Singleton, so changing this class does not change what
        /// Build passes to its context.
        /// </summary>
        public class AvaloniaXamlRuntime : Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Internal for the same reason as the field in the other provider: any code in the
            /// assembly can swap the map, and XmlNamespaces returns the swapped value on its next
            /// read.
            /// </summary>
            internal System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Returns the stored dictionary directly on every read, with no copy taken.
            /// </summary>
            public virtual System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
            public AvaloniaXamlRuntime()
            {
                // Holds the same single key and the same ordered pairs as the other provider,
                // including the namespaces listed under more than one assembly. Edits made to one
                // list are not mirrored in the other.
                _services = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> {
        { "", new System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals" },
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions" }, 
                    new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity" }                    }},
            };
            }
            /// <summary>
            /// Created when the class is first used. It is public and not readonly, so callers
            /// share one instance until someone reassigns the field.
            /// </summary>
            public static Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new AvaloniaXamlRuntime();
        }
    }
}
