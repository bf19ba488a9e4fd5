/*
 * Supplies the XAML namespace tables and two template builders for the scrollbar styles. The
 * provider constructors each fill one dictionary that maps a prefix to an ordered list of CLR
 * namespace and assembly pairs, and expose it as read-only. Each builder creates a Border inside a
 * context that carries the DefaultXmlNamespaceProvider9 singleton and the style file's resource
 * URI. It then binds the Border's Background to the templated parent's Background and returns it.
 * Both builders produce the same visual tree, and both rely on the static constructor of
 * DefaultXmlNamespaceProvider9 having run, which the language guarantees before Singleton is first
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Converters;
namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        public partial class DefaultXmlNamespaceProvider9 : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Builds the namespace table once per instance; the static constructor creates the
            /// single instance that the builders below use.
            /// </summary>
            public DefaultXmlNamespaceProvider9()
            {
                #pragma warning disable 101
                // _services is pointed at the dictionary before it is filled; since it is the same
                // object, the later Add calls show through _services, and a reader sees the full
                // table once the constructor returns.
                var d = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = d;
                // List order is insertion order, so the pairs keep exactly the sequence written
                // below.
                var dd = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"});
                // The namespace Avalonia appears twice in this list, paired with Avalonia.Controls
                // here and with Avalonia.Visuals further down; each pair is its own entry rather
                // than a replacement. The same holds for Avalonia.Controls with Avalonia.Styling,
                // and for Avalonia.Animation with Avalonia.Visuals.
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                // Only one key is registered in this table, the empty string; Dictionary.Add would
                // throw ArgumentException if the same key were added twice. The cast exposes the
                // mutable list through the read-only interface without copying it.
                d.Add ("", (IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>)dd);
                #pragma warning restore 101
            }
            /// <summary>
            /// The static constructor runs before the first use of any static member, so Singleton
            /// is set before either builder below reads it, and every build shares that one
            /// instance.
            /// </summary>
            static DefaultXmlNamespaceProvider9() => Singleton = new DefaultXmlNamespaceProvider9();
        }
        /// <summary>
        /// Creates a Border whose background tracks the Background of the control the template is
        /// applied to.
        /// </summary>
        private class ScrollBarBorderTemplateBuilder
        {
            /// <summary>
            /// Returns the Border as object; prov may be null, in which case no root object is
            /// looked up and the context's RootObject is left unset.
            /// </summary>
            public static object Build(IServiceProvider prov)
            {
                // The context carries the namespace provider singleton and the style file's
                // resource URI, so anything resolved against this context uses the table above.
                var parentStack = new XamlIlContext.Context<Avalonia.Styling.Styles>(prov, new object[] {NamespaceInfoProviders.DefaultXmlNamespaceProvider9.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ScrollBar.xaml");
                object xamlIlValue1;
                global::Avalonia.Data.IBinding xamlIlValue0;
                object root = null;
                if (prov != null)
                {
                    // GetService may return null when no root object provider is registered; the
                    // inner check then skips setting RootObject.
                    root = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (root != null)
                    {
                        xamlIlValue1  = ((IRootObjectProvider) root).RootObject;
                        // The cast assumes the root object is a Styles; any other root type makes
                        // it throw InvalidCastException.
                        parentStack.RootObject = (global::Avalonia.Styling.Styles) xamlIlValue1;
                    }
                }
                // The new Border becomes the intermediate root; the aliases that follow all refer
                // to this one object.
                parentStack.IntermediateRoot = new global::Avalonia.Controls.Border();
                var obj0 = parentStack.IntermediateRoot;
                var xamlIlObj1 = obj0;
                ((global::System.ComponentModel.ISupportInitialize)parentStack.IntermediateRoot).BeginInit();
                // BeginInit has already been called on the Border, so the binding below is
                // attached while the control is marked as initializing, and EndInit closes that
                // bracket before the Border is returned.
                var xamlIlObj1Ab = xamlIlObj1;
                // TemplateBinding on TemplatedControl.BackgroundProperty reads the Background of
                // the templated parent. For example, setting a scrollbar's Background to a red
                // brush repaints this Border red without rebuilding it.
                xamlIlValue0 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                // Bind attaches the binding to Border.BackgroundProperty; the null last argument
                // passes no anchor object.
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)xamlIlObj1Ab, global::Avalonia.Controls.Border.BackgroundProperty, xamlIlValue0, null);
                ((global::System.ComponentModel.ISupportInitialize)parentStack.IntermediateRoot).EndInit();

                // A new Border is returned on each call, so each templated control gets its own
                // instance.
                return parentStack.IntermediateRoot;
            }
        }
        /// <summary>
        /// Same steps and result as ScrollBarBorderTemplateBuilder: a fresh Border whose Background
        /// follows the templated parent's Background.
        /// </summary>
        private class ScrollBarBorderTemplateBuilder2
        {
            public static object Build(IServiceProvider prov)
            {
                // Uses the same DefaultXmlNamespaceProvider9 singleton and resource URI as the
                // first builder, so both resolve names against the same table.
                var parentStack = new XamlIlContext.Context<Avalonia.Styling.Styles>(prov, new object[] {NamespaceInfoProviders.DefaultXmlNamespaceProvider9.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ScrollBar.xaml");
                object xamlIlValue1;
                global::Avalonia.Data.IBinding xamlIlValue0;
                object root = null;
                if (prov != null)
                {
                    root = prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (root != null)
                    {
                        xamlIlValue1  = ((IRootObjectProvider) root).RootObject;
                        parentStack.RootObject = (global::Avalonia.Styling.Styles) xamlIlValue1;
                    }
                }
                parentStack.IntermediateRoot = new global::Avalonia.Controls.Border();
                var obj0 = parentStack.IntermediateRoot;
                var xamlIlObj1 = obj0;
                ((global::System.ComponentModel.ISupportInitialize)parentStack.IntermediateRoot).BeginInit();
                var xamlIlObj1Ab = xamlIlObj1;
                // Same template binding as the first builder; editing one builder leaves the other
                // unchanged, so a change meant for both must be made in both.
                xamlIlValue0 = new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                global::Avalonia.AvaloniaObjectExtensions.Bind((global::Avalonia.IAvaloniaObject)xamlIlObj1Ab, global::Avalonia.Controls.Border.BackgroundProperty, xamlIlValue0, null);
                ((global::System.ComponentModel.ISupportInitialize)parentStack.IntermediateRoot).EndInit();

                // Callers receive object and must cast it to use it as a Border.
                return parentStack.IntermediateRoot;
            }
        }
    }
}
namespace CompiledAvaloniaXaml
{
    internal partial class NamespaceInfoProviders
    {
        /// <summary>
        /// Namespace table with three prefixes: the empty-string key holding the shared list, x,
        /// and converters.
        /// </summary>
        public class ConvertersXmlNamespaceProvider2 : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Set by the field initializer when the type is first used, so Singleton already holds
            /// a fully built table by the time any caller reads it.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new ConvertersXmlNamespaceProvider2();
            /// <summary>
            /// Returns the dictionary itself, not a copy; it is virtual, so a subclass can supply a
            /// different table.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
            public ConvertersXmlNamespaceProvider2()
            {
                #pragma warning disable 101
                var d = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
                // As in DefaultXmlNamespaceProvider9, the field refers to the dictionary before it
                // is filled. The list under the empty-string key holds the same thirty-three pairs
                // in the same order.
                _services = d;
                var dd = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                dd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                d.Add ("", (IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>)dd);
                var ddd = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                // The x prefix is registered with an empty list, so a lookup for x finds the key
                // but yields no CLR namespace or assembly.
                d.Add ("x", (IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>)ddd);
                var dddd = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                // The converters prefix maps to the single namespace Avalonia.Controls.Converters
                // in the Avalonia.Controls assembly.
                dddd.Add(new AvaloniaXamlIlXmlNamespaceInfo {ClrNamespace = "Avalonia.Controls.Converters", ClrAssemblyName = "Avalonia.Controls"});
                // The three keys are distinct, so none of the Add calls throws for a duplicate
                // key.
                d.Add ("converters", (IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>)dddd);
                #pragma warning restore 101
            }
        }
        public partial class AvaloniaNamespaceProvider2 : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Unlike the other providers, nothing in this declaration assigns this field, so
            /// XmlNamespaces returns whatever value it holds, null until something assigns it.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Has no initializer in this declaration, unlike
            /// ConvertersXmlNamespaceProvider2.Singleton, so it is null until assigned.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            /// <summary>
            /// Hands out _services directly, so callers see the same dictionary object the field
            /// refers to.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }
    }
}
