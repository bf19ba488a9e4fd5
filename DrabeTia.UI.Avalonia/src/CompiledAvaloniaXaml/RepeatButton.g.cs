#pragma warning disable CS0169
#pragma warning disable CS0414
#pragma warning disable CS1574
#pragma warning disable CS1580
#pragma warning disable CS1581
#pragma warning disable CS1584
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS0105
#pragma warning disable CS0410
#pragma warning disable CS0109
#nullable enable
namespace CompiledAvaloniaXaml
{
    using System;
    using System.ComponentModel;

    internal partial class NamespaceInfoProviders
    {
        public class DefaultXmlNamespaceProvider8 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            static DefaultXmlNamespaceProvider8() => Singleton = new DefaultXmlNamespaceProvider8();

            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
               get => _services;
            }

            public DefaultXmlNamespaceProvider8()
            {
                var dictionary_0 = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = dictionary_0;
                var list_1 = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                dictionary_0.Add("", list_1);
            }
        }

        public class AlternateXmlNamespaceProvider : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            static AlternateXmlNamespaceProvider() => Singleton = new AlternateXmlNamespaceProvider();

            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
               get => _services;
            }

            public AlternateXmlNamespaceProvider()
            {
                var dictionary_0 = new global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = dictionary_0;
                var list_1 = new global::System.Collections.Generic.List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls.Chrome", ClrAssemblyName = "Avalonia.Controls"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Themes.Fluent", ClrAssemblyName = "Avalonia.Themes.Fluent"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media.Imaging", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Media.Transformation", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactions", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactions.Core", ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                list_1.Add(new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo(){ClrNamespace = "Avalonia.Xaml.Interactivity", ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                dictionary_0.Add("", list_1);
            }
        }

        private class RepeatButtonPresenterBuilder : global::System.Object
        {
            public static object Build(global::System.IServiceProvider prov)
            {
                var context = new global::CompiledAvaloniaXaml.XamlIlContext.Context<global::Avalonia.Styling.Styles>(prov, new object[]{ 
                  ((global::System.Func<global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider>)(() => global::CompiledAvaloniaXaml.NamespaceInfoProviders.AlternateXmlNamespaceProvider.Singleton))()}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/RepeatButton.xaml");
                if(prov != null)
                {
                    var rootProvider = (global::Avalonia.Markup.Xaml.IRootObjectProvider)prov.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                    if(rootProvider != null)
                        context.RootObject = (global::Avalonia.Styling.Styles)(rootProvider.RootObject);
                }
                context.IntermediateRoot = new global::Avalonia.Controls.Presenters.ContentPresenter()
                ;
                var __avaloniaxamlIlListener_0 = context.IntermediateRoot;
                ((global::System.ComponentModel.ISupportInitialize)__avaloniaxamlIlListener_0).BeginInit();
                ((global::Avalonia.StyledElement)__avaloniaxamlIlListener_0).Name = "PART_ContentPresenter";
                var __avaloniaxamlIlListenerPlaceholder_1 = __avaloniaxamlIlListener_0;
                context.AvaloniaNameScope.Register("PART_ContentPresenter", __avaloniaxamlIlListenerPlaceholder_1);
                var __avaloniaxamlIlPropertySetter_2 = __avaloniaxamlIlListener_0;
                var __avaloniaxamlIlTmp_3 = __avaloniaxamlIlPropertySetter_2;
                var __avaloniaxamlIlTmp_4 = __avaloniaxamlIlTmp_3;
                var __avaloniaxamlIlTmp_5 = __avaloniaxamlIlTmp_4;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_5).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_6 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_6).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_7 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_7).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_8 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_8).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_9 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_9).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.ContentProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_10 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_10).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_11 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_11).Bind(global::Avalonia.Controls.TextBlock.ForegroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_12 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_12).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                var __avaloniaxamlIlTmp_13 = __avaloniaxamlIlTmp_3;
                ((global::Avalonia.IAvaloniaObject)__avaloniaxamlIlTmp_13).Bind(global::Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                ((global::System.ComponentModel.ISupportInitialize)__avaloniaxamlIlPropertySetter_2).EndInit();
                return __avaloniaxamlIlListener_0;
            }
        }

        public partial class DefaultXmlNamespaceProvider9 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            internal global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;

            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
            {
               get => _services;
            }
        }
    }
}
