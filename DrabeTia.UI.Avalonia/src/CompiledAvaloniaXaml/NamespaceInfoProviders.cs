/*
 * Builds the theme styles for RepeatButton inside a Styles collection. Populate adds three styles
 * to a collection the caller supplies, and Create wraps it with a new collection. The base style
 * sets themed brushes, border thickness, centred content, padding and the control template. Two
 * state styles follow: one recolours the template's ContentPresenter border on hover, and one dims
 * a disabled button.
 */
namespace CompiledAvaloniaXaml {
    using System;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Markup.Xaml.Templates;
    using Avalonia.Markup.Xaml.XamlIl.Runtime;
    using Avalonia.Styling;
    
#pragma warning disable 1591
    
    internal partial class NamespaceInfoProviders {
        /// <summary>
        /// Adds the base style first, then the hover and disabled styles, so the state styles come
        /// later in rootInstance than the base.
        /// </summary>
        public static void PopulateRepeatButtonStyles(IServiceProvider serviceProvider, Styles rootInstance) {
            Style repeatButtonStyle = new Style {
                Selector = Selectors.OfType(null, typeof(RepeatButton))
            };
            // Dynamic resources look up their key at runtime, so a change to the theme's brushes
            // also updates buttons that already exist.
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ThemeControlMidBrush")));
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderLowBrush")));
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new DynamicResourceExtension("ThemeBorderThickness")));
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ThemeForegroundBrush")));
            repeatButtonStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            repeatButtonStyle.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 4, 4, 4)));
            // The template content receives RepeatButtonTemplateBuilder.Build along with the
            // serviceProvider given to this method, rather than ready-built controls.
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(RepeatButtonTemplateBuilder.Build), serviceProvider)
            }));
            rootInstance.Add(repeatButtonStyle);
            
            // Targets only the ContentPresenter inside a hovered RepeatButton's template, so the
            // button's own BorderBrush stays unchanged.
            Style pointerOverStyle = new Style {
                Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(RepeatButton)), ":pointerover")), typeof(ContentPresenter))
            };
            pointerOverStyle.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderMidBrush")));
            rootInstance.Add(pointerOverStyle);
            
            Style disabledStyle = new Style {
                Selector = Selectors.Class(Selectors.OfType(null, typeof(RepeatButton)), ":disabled")
            };
            disabledStyle.Setters.Add(new Setter(Visual.OpacityProperty, new DynamicResourceExtension("ThemeDisabledOpacity")));
            rootInstance.Add(disabledStyle);
        }
        
        /// <summary>
        /// Every call returns a new Styles instance; nothing is cached between calls.
        /// </summary>
        public static Styles CreateRepeatButtonStyles(IServiceProvider serviceProvider) {
            Styles rootInstance = new Styles();
            PopulateRepeatButtonStyles(serviceProvider, rootInstance);
            return rootInstance;
        }
    }
}
#pragma warning restore 1591
