/*
 * Builds Avalonia styles for the ButtonSpinner and Calendar controls in code. Each Populate method
 * creates Style objects with selectors and setters and appends them, in a fixed order, to a Styles
 * collection supplied by the caller. Each Build method makes a fresh Styles, fills it through its
 * Populate method and returns it. Theme colours and thicknesses come from DynamicResourceExtension
 * keys, so they are looked up in resources at runtime. Templates and button content are deferred
 * factories made from the XamlClosure Build methods and the service provider passed in.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    internal partial class __AvaloniaXamlIlCompiledBuilder
    {
        /// <summary>
        /// Appends ten styles. Their order matters because, when two matching styles in one
        /// collection set the same property, the one added later wins. For example, a hovered
        /// spinner button matches both the plain RepeatButton style and the pointerover style. Its
        /// Background becomes ThemeControlMidBrush, not Transparent, only because the pointerover
        /// style is added second.
        /// </summary>
        public static void PopulateButtonSpinner(IServiceProvider serviceProvider, Styles styles)
        {
            var spinnerStyle = new Style { Selector = Selectors.OfType(null, typeof(ButtonSpinner)) };
            spinnerStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brush.Parse("Transparent")));
            spinnerStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderMidBrush")));
            spinnerStyle.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new DynamicResourceExtension("ThemeBorderThickness")));
            spinnerStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            spinnerStyle.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            styles.Add(spinnerStyle);

            // The Template step limits the match to RepeatButtons inside a ButtonSpinner's
            // template, so RepeatButtons elsewhere in the app keep their own styling.
            var repeatButtonStyle = new Style
            {
                Selector = Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(ButtonSpinner))), typeof(RepeatButton))
            };
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brush.Parse("Transparent")));
            repeatButtonStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Brush.Parse("Transparent")));
            styles.Add(repeatButtonStyle);

            // Same target as the previous selector, narrowed by the :pointerover pseudo-class.
            // While the pointer is over a button, this style and the previous one both apply, and
            // these values override the transparent ones.
            var repeatButtonHoverStyle = new Style
            {
                Selector = Selectors.Class(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(ButtonSpinner))), typeof(RepeatButton)), ":pointerover")
            };
            repeatButtonHoverStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ThemeControlMidBrush")));
            repeatButtonHoverStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderMidBrush")));
            styles.Add(repeatButtonHoverStyle);

            // The Name step picks the template part called PART_IncreaseButton. The Content value
            // is a Template rather than a control, so each matching button gets its own built
            // content instead of sharing one control instance.
            var increaseButtonStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(ButtonSpinner))), typeof(RepeatButton)), "PART_IncreaseButton")
            };
            increaseButtonStyle.Setters.Add(new Setter(ContentControl.ContentProperty, new Template
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_1_dup4.Build, serviceProvider)
            }));
            styles.Add(increaseButtonStyle);

            // Mirrors the increase-button style for the part named PART_DecreaseButton, with its
            // own closure for the content.
            var decreaseButtonStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(ButtonSpinner))), typeof(RepeatButton)), "PART_DecreaseButton")
            };
            decreaseButtonStyle.Setters.Add(new Setter(ContentControl.ContentProperty, new Template
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_2_dup57.Build, serviceProvider)
            }));
            styles.Add(decreaseButtonStyle);

            // The :right and :left pseudo-classes choose between two control templates. If a
            // spinner has neither class, none of these styles gives it a template.
            var rightStyle = new Style { Selector = Selectors.Class(Selectors.OfType(null, typeof(ButtonSpinner)), ":right") };
            rightStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_3_dup73.Build, serviceProvider)
            }));
            styles.Add(rightStyle);

            var leftStyle = new Style { Selector = Selectors.Class(Selectors.OfType(null, typeof(ButtonSpinner)), ":left") };
            leftStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_4_dup81.Build, serviceProvider)
            }));
            styles.Add(leftStyle);

            // The hover and focus border styles set the same brush. The error style comes after
            // them, so a focused spinner in error shows ErrorBrush.
            var hoverBorderStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(ButtonSpinner)), ":pointerover")), typeof(Border)), "border")
            };
            hoverBorderStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderHighBrush")));
            styles.Add(hoverBorderStyle);

            var focusBorderStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(ButtonSpinner)), ":focus")), typeof(Border)), "border")
            };
            focusBorderStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderHighBrush")));
            styles.Add(focusBorderStyle);

            var errorBorderStyle = new Style
            {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(ButtonSpinner)), ":error")), typeof(Border)), "border")
            };
            errorBorderStyle.Setters.Add(new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("ErrorBrush")));
            styles.Add(errorBorderStyle);
        }

        /// <summary>
        /// Returns a new collection on every call, so callers never share style instances.
        /// </summary>
        public static Styles BuildButtonSpinner(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateButtonSpinner(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Adds one style that sets the border, background, header background and control template
        /// of every Calendar.
        /// </summary>
        public static void PopulateCalendar(IServiceProvider serviceProvider, Styles styles)
        {
            var calendarStyle = new Style { Selector = Selectors.OfType(null, typeof(Calendar)) };
            calendarStyle.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new DynamicResourceExtension("ThemeBorderThickness")));
            calendarStyle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ThemeBorderHighBrush")));
            calendarStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("ThemeBackgroundBrush")));
            calendarStyle.Setters.Add(new Setter(Calendar.HeaderBackgroundProperty, new DynamicResourceExtension("ThemeAccentBrush2")));
            // The template content is a deferred factory that uses the same service provider this
            // method was given.
            calendarStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(XamlClosure_1_dup5.Build, serviceProvider)
            }));
            styles.Add(calendarStyle);
        }

        /// <summary>
        /// Like BuildButtonSpinner, this makes a fresh Styles on each call and fills it through
        /// PopulateCalendar.
        /// </summary>
        public static Styles BuildCalendar(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            PopulateCalendar(serviceProvider, styles);
            return styles;
        }
    }
}
