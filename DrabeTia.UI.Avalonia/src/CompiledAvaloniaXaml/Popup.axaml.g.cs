namespace CompiledAvaloniaXaml {
    using System;
    using Avalonia.Controls;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Data;
    
    
    internal partial class NamespaceInfoProviders {
        
        private class XamlClosure_1_dup31 {
            
            public static object Build(System.IServiceProvider serviceProvider) {
                XamlIlContext.Context<Avalonia.Styling.Style> context = new XamlIlContext.Context<Avalonia.Styling.Style>(serviceProvider, new object[] {
                                NamespaceInfoProviders.PublicXmlNamespaceProvider.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/OverlayPopupHost.xaml");
                if ((serviceProvider != null)) {
                    object rootObjectProvider = serviceProvider.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    if ((rootObjectProvider != null)) {
                        context.RootObject = ((Avalonia.Styling.Style)(((Avalonia.Markup.Xaml.IRootObjectProvider)(rootObjectProvider)).RootObject));
                    }
                }
                Panel root = new Panel();
                context.IntermediateRoot = root;
                ((System.ComponentModel.ISupportInitialize)(root)).BeginInit();
                Border transparencyFallback = new Border();
                ((System.ComponentModel.ISupportInitialize)(transparencyFallback)).BeginInit();
                root.Children.Add(transparencyFallback);
                transparencyFallback.Name = "PART_TransparencyFallback";
                context.AvaloniaNameScope.Register("PART_TransparencyFallback", transparencyFallback);
                transparencyFallback.IsHitTestVisible = false;
                ((System.ComponentModel.ISupportInitialize)(transparencyFallback)).EndInit();
                VisualLayerManager layerManager = new VisualLayerManager();
                ((System.ComponentModel.ISupportInitialize)(layerManager)).BeginInit();
                root.Children.Add(layerManager);
                layerManager.IsPopup = true;
                ContentPresenter contentPresenter = new ContentPresenter();
                ((System.ComponentModel.ISupportInitialize)(contentPresenter)).BeginInit();
                layerManager.Child = contentPresenter;
                contentPresenter.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                IBinding binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, binding, null);
                ((System.ComponentModel.ISupportInitialize)(contentPresenter)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(layerManager)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(root)).EndInit();
                return root;
            }
        }
        
        public class OverlayNamespaceInfoProvider : Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider {
            
            internal System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            
            public static Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            
            public OverlayNamespaceInfoProvider() {
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> namespaces = 
                    new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = namespaces;
                System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo> namespaceInfos = 
                    new System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation.Easings",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation.Animators",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Data.Converters",
                                ClrAssemblyName = "Avalonia.Base"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Embedding",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Presenters",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Primitives",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Shapes",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Templates",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Notifications",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Chrome",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Input",
                                ClrAssemblyName = "Avalonia.Input"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Input.GestureRecognizers",
                                ClrAssemblyName = "Avalonia.Input"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Layout",
                                ClrAssemblyName = "Avalonia.Layout"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Data",
                                ClrAssemblyName = "Avalonia.Markup"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Data",
                                ClrAssemblyName = "Avalonia.Markup"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.Styling",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.Templates",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.LogicalTree",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Styling",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Themes.Fluent",
                                ClrAssemblyName = "Avalonia.Themes.Fluent"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media.Imaging",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media.Transformation",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactions",
                                ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactions.Core",
                                ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactivity",
                                ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                namespaces.Add("", namespaceInfos);
            }
            
            static OverlayNamespaceInfoProvider() {
                Singleton = new OverlayNamespaceInfoProvider();
            }
            
            public virtual System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces {
                get {
                    return _services;
                }
            }
        }
        
        private class XamlClosure_1_dup32 {
            
            public static object Build(System.IServiceProvider serviceProvider) {
                XamlIlContext.Context<Avalonia.Styling.Style> context = new XamlIlContext.Context<Avalonia.Styling.Style>(serviceProvider, new object[] {
                                NamespaceInfoProviders.OverlayNamespaceInfoProvider.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/PopupRoot.xaml");
                if ((serviceProvider != null)) {
                    object rootObjectProvider = serviceProvider.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    if ((rootObjectProvider != null)) {
                        context.RootObject = ((Avalonia.Styling.Style)(((Avalonia.Markup.Xaml.IRootObjectProvider)(rootObjectProvider)).RootObject));
                    }
                }
                Panel root = new Panel();
                context.IntermediateRoot = root;
                ((System.ComponentModel.ISupportInitialize)(root)).BeginInit();
                Border transparencyFallback = new Border();
                ((System.ComponentModel.ISupportInitialize)(transparencyFallback)).BeginInit();
                root.Children.Add(transparencyFallback);
                transparencyFallback.Name = "PART_TransparencyFallback";
                context.AvaloniaNameScope.Register("PART_TransparencyFallback", transparencyFallback);
                transparencyFallback.IsHitTestVisible = false;
                ((System.ComponentModel.ISupportInitialize)(transparencyFallback)).EndInit();
                VisualLayerManager layerManager = new VisualLayerManager();
                ((System.ComponentModel.ISupportInitialize)(layerManager)).BeginInit();
                root.Children.Add(layerManager);
                layerManager.IsPopup = true;
                ContentPresenter contentPresenter = new ContentPresenter();
                ((System.ComponentModel.ISupportInitialize)(contentPresenter)).BeginInit();
                layerManager.Child = contentPresenter;
                contentPresenter.Name = "PART_ContentPresenter";
                context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                IBinding binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding, null);
                binding = new Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue();
                Avalonia.AvaloniaObjectExtensions.Bind(((Avalonia.IAvaloniaObject)(contentPresenter)), Avalonia.Controls.Presenters.ContentPresenter.PaddingProperty, binding, null);
                ((System.ComponentModel.ISupportInitialize)(contentPresenter)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(layerManager)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(root)).EndInit();
                return root;
            }
        }
        
        public class PopupRootNamespaceInfoProvider : Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider {
            
            internal System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            
            public static Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            
            public PopupRootNamespaceInfoProvider() {
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> namespaces = 
                    new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = namespaces;
                System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo> namespaceInfos = 
                    new System.Collections.Generic.List<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>();
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation.Easings",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation.Animators",
                                ClrAssemblyName = "Avalonia.Animation"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Data.Converters",
                                ClrAssemblyName = "Avalonia.Base"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Embedding",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Presenters",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Primitives",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Shapes",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Templates",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Notifications",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls.Chrome",
                                ClrAssemblyName = "Avalonia.Controls"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Input",
                                ClrAssemblyName = "Avalonia.Input"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Input.GestureRecognizers",
                                ClrAssemblyName = "Avalonia.Input"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Layout",
                                ClrAssemblyName = "Avalonia.Layout"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Data",
                                ClrAssemblyName = "Avalonia.Markup"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Data",
                                ClrAssemblyName = "Avalonia.Markup"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.Styling",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Markup.Xaml.Templates",
                                ClrAssemblyName = "Avalonia.Markup.Xaml"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Controls",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.LogicalTree",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Styling",
                                ClrAssemblyName = "Avalonia.Styling"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Themes.Fluent",
                                ClrAssemblyName = "Avalonia.Themes.Fluent"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Animation",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media.Imaging",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Media.Transformation",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia",
                                ClrAssemblyName = "Avalonia.Visuals"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactions",
                                ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactions.Core",
                                ClrAssemblyName = "Avalonia.Xaml.Interactions"});
                namespaceInfos.Add(new Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo() {
                                ClrNamespace = "Avalonia.Xaml.Interactivity",
                                ClrAssemblyName = "Avalonia.Xaml.Interactivity"});
                namespaces.Add("", namespaceInfos);
            }
            
            static PopupRootNamespaceInfoProvider() {
                Singleton = new PopupRootNamespaceInfoProvider();
            }
            
            public virtual System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces {
                get {
                    return _services;
                }
            }
        }
    }
}
