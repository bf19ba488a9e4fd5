/*
 * Builds two Avalonia style sheets in code, one for CalendarButton and one for CalendarDatePicker,
 * each by appending Style objects with selectors and setters to a Styles collection. mt and mv
 * fill a Styles the caller supplies, while mu and mw create a new Styles, fill it through them and
 * return it. Each filler sets up a XamlIlContext rooted at that Styles and pushes and pops parents
 * around the objects whose values come from markup extensions or templates, so those lookups see
 * the current parent chain. Two private helpers build those setters, one as a dynamic resource
 * binding and one as a deferred control template, and both leave the parent stack as they found
 * it.
 */
#pragma warning disable 1591

namespace CompiledAvaloniaXaml {
    using System;
    using System.ComponentModel;
    
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal partial class u {
        
        /// <summary>
        /// Fills rootStyles in place with ten styles: one base style for CalendarButton and nine
        /// that reach into its template to toggle named parts or recolor content. Each hidden
        /// default is added before its pseudo-class counterpart, so when both match, the later one
        /// takes effect.
        /// </summary>
        public static void mt(System.IServiceProvider serviceProvider, Avalonia.Styling.Styles rootStyles) {
            // The context receives the service provider, a one-element object array and the avares
            // URI of the CalendarButton style source, and it is shared by every helper call below.
            XamlIlContext.Context<Avalonia.Styling.Styles> context = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, new object[] {
                        u.ax.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/CalendarButton.xaml");
            context.RootObject = rootStyles;
            context.IntermediateRoot = rootStyles;
            // Pushes the root as the bottom of the parent stack. The PopParent call at the end of
            // the method must balance it.
            context.PushParent(rootStyles);

            Avalonia.Styling.Style buttonStyle = new Avalonia.Styling.Style();
            // Pushing the style before its setters are built lets the dynamic resource and
            // template helpers see it as an enclosing parent.
            context.PushParent(buttonStyle);
            // OfType with a null previous selector matches CalendarButton by exact type with no
            // ancestor condition.
            buttonStyle.Selector = Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton));
            // Foreground, background and font size are bound by resource key, so they follow later
            // changes to those resources instead of being fixed when the style is built.
            buttonStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, "ThemeBorderHighBrush"));
            buttonStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, "ThemeAccentBrush2"));
            buttonStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, "FontSizeSmall"));
            buttonStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty, 
                        Value = global::Avalonia.Layout.HorizontalAlignment.Center
                    });
            buttonStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty, 
                        Value = global::Avalonia.Layout.VerticalAlignment.Center
                    });
            // Minimum size is 37 wide by 38 tall in layout units, which keeps a button with short
            // content from shrinking below that.
            buttonStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Layout.Layoutable.MinWidthProperty, 
                        Value = 37.0
                    });
            buttonStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Layout.Layoutable.MinHeightProperty, 
                        Value = 38.0
                    });
            buttonStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Input.InputElement.FocusableProperty, 
                        Value = false
                    });
            // The template content is built by XamlClosure_1_dup6.Build through a deferred factory
            // instead of being created here.
            buttonStyle.Setters.Add(CreateTemplateSetter(context, u.XamlClosure_1_dup6.Build));
            // Pops buttonStyle before it is added to the root, so the parent stack returns to just
            // the root.
            context.PopParent();
            rootStyles.Add(buttonStyle);

            // The selector reads inside out: a CalendarButton, then inside its template a
            // Rectangle named Background. That rectangle is hidden unless a later pseudo-class
            // style shows it.
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton))), typeof(Avalonia.Controls.Shapes.Rectangle)), "Background"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = false
                            }
                        }
                    });
            // Shows the Background rectangle while the pointer is over the button. The next style
            // does the same while it is pressed.
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton)), ":pointerover")), typeof(Avalonia.Controls.Shapes.Rectangle)), "Background"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = true
                            }
                        }
                    });
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton)), ":pressed")), typeof(Avalonia.Controls.Shapes.Rectangle)), "Background"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = true
                            }
                        }
                    });
            // SelectedBackground follows the same pattern: it is hidden by default and shown by
            // the following style when the button carries :selected.
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton))), typeof(Avalonia.Controls.Shapes.Rectangle)), "SelectedBackground"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = false
                            }
                        }
                    });
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton)), ":selected")), typeof(Avalonia.Controls.Shapes.Rectangle)), "SelectedBackground"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = true
                            }
                        }
                    });

            // The content style is pushed as a parent because its setter uses a dynamic resource.
            // The inline styles above have only constant values and are not pushed.
            Avalonia.Styling.Style contentStyle = new Avalonia.Styling.Style();
            context.PushParent(contentStyle);
            // Targets the ContentControl named Content inside the button template, not the button
            // itself.
            contentStyle.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton))), typeof(Avalonia.Controls.ContentControl)), "Content");
            contentStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, "ThemeForegroundBrush"));
            context.PopParent();
            rootStyles.Add(contentStyle);

            Avalonia.Styling.Style inactiveContentStyle = new Avalonia.Styling.Style();
            context.PushParent(inactiveContentStyle);
            // Adding this after contentStyle lets :inactive buttons use the lower-contrast
            // foreground when both selectors match.
            inactiveContentStyle.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton)), ":inactive")), typeof(Avalonia.Controls.ContentControl)), "Content");
            inactiveContentStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, "ThemeForegroundLowBrush"));
            context.PopParent();
            rootStyles.Add(inactiveContentStyle);

            // FocusVisual is hidden by default and shown only by the next style when the button
            // has the :btnfocused class.
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton))), typeof(Avalonia.Controls.Shapes.Rectangle)), "FocusVisual"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = false
                            }
                        }
                    });
            rootStyles.Add(new Avalonia.Styling.Style() {
                        Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.Primitives.CalendarButton)), ":btnfocused")), typeof(Avalonia.Controls.Shapes.Rectangle)), "FocusVisual"), 
                        Setters = {
                            new Avalonia.Styling.Setter() {
                                Property = Avalonia.Visual.IsVisibleProperty, 
                                Value = true
                            }
                        }
                    });
            // Balances the root push at the start, leaving the parent stack empty before the name
            // scope is completed.
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        
        /// <summary>
        /// Creates a new Styles, fills it through mt and returns it, for callers that do not supply
        /// their own collection.
        /// </summary>
        public static Avalonia.Styling.Styles mu(System.IServiceProvider serviceProvider) {
            Avalonia.Styling.Styles rootStyles = new Avalonia.Styling.Styles();
            mt(serviceProvider, rootStyles);
            return rootStyles;
        }
        
        /// <summary>
        /// Same pattern as mt, for CalendarDatePicker: a base style with a template, then a focus
        /// style that recolors the inner text box border.
        /// </summary>
        public static void mv(System.IServiceProvider serviceProvider, Avalonia.Styling.Styles rootStyles) {
            XamlIlContext.Context<Avalonia.Styling.Styles> context = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, new object[] {
                        u.ay.Singleton}, "avares://DrabeTia.UI.Avalonia/Theme/Styles/CalendarDatePicker.xaml");
            context.RootObject = rootStyles;
            context.IntermediateRoot = rootStyles;
            context.PushParent(rootStyles);

            Avalonia.Styling.Style pickerStyle = new Avalonia.Styling.Style();
            context.PushParent(pickerStyle);
            pickerStyle.Selector = Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.CalendarDatePicker));
            pickerStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, "ThemeBackgroundBrush"));
            pickerStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty, "ThemeBorderMidBrush"));
            pickerStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, "ThemeBorderThickness"));
            // Padding is a constant 4 on each side, so unlike the brushes it does not follow
            // resource changes.
            pickerStyle.Setters.Add(new Avalonia.Styling.Setter() {
                        Property = Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, 
                        Value = new global::Avalonia.Thickness(4.0, 4.0, 4.0, 4.0)
                    });
            // The picker template is built lazily by XamlClosure_1_dup7.Build.
            pickerStyle.Setters.Add(CreateTemplateSetter(context, u.XamlClosure_1_dup7.Build));
            context.PopParent();
            rootStyles.Add(pickerStyle);

            Avalonia.Styling.Style focusStyle = new Avalonia.Styling.Style();
            context.PushParent(focusStyle);
            // When the picker has :focus, the TextBox named PART_TextBox in its template gets the
            // high border brush. It is added after the base style so it takes effect while
            // focused.
            focusStyle.Selector = Avalonia.Styling.Selectors.Name(Avalonia.Styling.Selectors.OfType(Avalonia.Styling.Selectors.Template(Avalonia.Styling.Selectors.Class(Avalonia.Styling.Selectors.OfType(null, typeof(Avalonia.Controls.CalendarDatePicker)), ":focus")), typeof(Avalonia.Controls.TextBox)), "PART_TextBox");
            focusStyle.Setters.Add(CreateDynamicResourceSetter(context, Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty, "ThemeBorderHighBrush"));
            context.PopParent();
            rootStyles.Add(focusStyle);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }
        
        /// <summary>
        /// Counterpart of mu for the picker sheet: it creates a Styles, fills it through mv and
        /// returns it.
        /// </summary>
        public static Avalonia.Styling.Styles mw(System.IServiceProvider serviceProvider) {
            Avalonia.Styling.Styles rootStyles = new Avalonia.Styling.Styles();
            mv(serviceProvider, rootStyles);
            return rootStyles;
        }

        /// <summary>
        /// Builds a setter whose value is the binding returned by a DynamicResourceExtension for
        /// resourceKey. The setter is pushed while the extension runs, so the extension sees it as
        /// the nearest parent. It is popped before returning, which keeps the caller's stack
        /// balanced.
        /// </summary>
        private static Avalonia.Styling.Setter CreateDynamicResourceSetter(XamlIlContext.Context<Avalonia.Styling.Styles> context, Avalonia.AvaloniaProperty property, string resourceKey) {
            Avalonia.Styling.Setter setter = new Avalonia.Styling.Setter();
            context.PushParent(setter);
            setter.Property = property;
            Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension extension = new Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(resourceKey);
            // ProvideTargetProperty is set only for the duration of ProvideValue and cleared right
            // after. Because the context is shared across all setters, leaving it set would expose
            // a stale target to later lookups.
            context.ProvideTargetProperty = XamlIlHelpers.lv();
            Avalonia.Data.IBinding binding = extension.ProvideValue((System.IServiceProvider)context);
            context.ProvideTargetProperty = null;
            // The value is stored as an IBinding, so the setter applies a resource binding rather
            // than a fixed value.
            setter.Value = binding;
            context.PopParent();
            return setter;
        }

        /// <summary>
        /// Builds a setter for TemplateProperty whose value is a ControlTemplate. The template's
        /// content comes from the supplied build delegate.
        /// </summary>
        private static Avalonia.Styling.Setter CreateTemplateSetter(XamlIlContext.Context<Avalonia.Styling.Styles> context, System.Func<System.IServiceProvider, object> build) {
            Avalonia.Styling.Setter setter = new Avalonia.Styling.Setter();
            context.PushParent(setter);
            setter.Property = Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            Avalonia.Markup.Xaml.Templates.ControlTemplate template = new Avalonia.Markup.Xaml.Templates.ControlTemplate();
            // The template is pushed while its content factory is created, so the factory receives
            // a context whose parent chain includes the template and the setter.
            context.PushParent(template);
            // DeferredTransformationFactoryV1 wraps build with the context, so the visual tree is
            // produced when the template is applied rather than at this point.
            template.Content = Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(build, (System.IServiceProvider)context);
            context.PopParent();
            setter.Value = template;
            // Pops the setter, returning the parent stack to the depth the caller had before the
            // call.
            context.PopParent();
            return setter;
        }
    }
}
#pragma warning restore 1591
