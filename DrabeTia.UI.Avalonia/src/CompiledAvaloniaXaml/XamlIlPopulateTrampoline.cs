/*
 * Builds Avalonia resource and style objects in code. Populate fills a ResourceDictionary with
 * five converter instances under string keys, while Populate2 and Populate3 fill Styles
 * collections for AutoCompleteBox and Button. Each Populate method opens a context tied to an
 * avares source URI and sets the caller's object as its root. It then walks down the tree, pushing
 * each style, and each setter whose value comes from a markup extension, onto the context's parent
 * stack before filling it. Each Build method creates an empty root of its type, passes it to the
 * Populate method with the matching suffix and returns it.
 */
namespace CompiledAvaloniaXaml {
    using System;
    using System.ComponentModel;
    using global::Avalonia.Markup.Xaml;
    using System.Linq;
    using global::Avalonia.Markup.Xaml.XamlIl.Runtime;
    
    
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class XamlIlPopulateTrampoline
    {
        
        /// <summary>
        /// Fills a dictionary the caller supplies rather than creating one, so Build and any code
        /// that already holds a dictionary share the same steps.
        /// </summary>
        public static void Populate(IServiceProvider sp, global::Avalonia.Controls.ResourceDictionary rootResource)
        {
            // The context carries the caller's service provider, a one-element object array and
            // the avares URI of the resource file these entries come from. Later steps read the
            // root and the name scope from it.
            var context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(sp, new object[] { am.Singleton }, "avares://DrabeTia.UI.Avalonia/Resources/PrivotecConversRes.axaml");
            // RootObject and IntermediateRoot both point at the dictionary being filled, so
            // anything that asks the context for the root during population gets this same
            // instance.
            context.RootObject = rootResource;
            context.IntermediateRoot = rootResource;
            {
                global::Avalonia.Controls.ResourceDictionary resources = rootResource;
                // The five Add calls below each create a new converter and store it under its key
                // through the AvaloniaDictionary<object, object> view of the dictionary. For
                // example, a FieldValueTextConver instance goes under "FieldValueText_C". Markup
                // elsewhere can then find these converters by exactly those key strings.
                global::Avalonia.Controls.ResourceDictionary target_1 = resources;
                ((global::Avalonia.Collections.AvaloniaDictionary<object, object>)((global::Avalonia.Controls.ResourceDictionary)(target_1))).Add((object)("FiedValueColor_C"), (object)(global::DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueColorConver)(new global::DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueColorConver()));
                ((global::Avalonia.Collections.AvaloniaDictionary<object, object>)((global::Avalonia.Controls.ResourceDictionary)(target_1))).Add((object)("FieldValueText_C"), (object)(global::DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueTextConver)(new global::DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueTextConver()));
                ((global::Avalonia.Collections.AvaloniaDictionary<object, object>)((global::Avalonia.Controls.ResourceDictionary)(target_1))).Add((object)("ArrowMark_C"), (object)(global::DrabeTia.UI.Avalonia.PrivotecConvers.ArrowMarkConver)(new global::DrabeTia.UI.Avalonia.PrivotecConvers.ArrowMarkConver()));
                ((global::Avalonia.Collections.AvaloniaDictionary<object, object>)((global::Avalonia.Controls.ResourceDictionary)(target_1))).Add((object)("DateTimeText_C"), (object)(global::DrabeTia.UI.Avalonia.PrivotecConvers.DateTimeTextConver)(new global::DrabeTia.UI.Avalonia.PrivotecConvers.DateTimeTextConver()));
                ((global::Avalonia.Collections.AvaloniaDictionary<object, object>)((global::Avalonia.Controls.ResourceDictionary)(target_1))).Add((object)("InfoTypeText_C"), (object)(global::DrabeTia.UI.Avalonia.PrivotecConvers.InfoTypeTextConver)(new global::DrabeTia.UI.Avalonia.PrivotecConvers.InfoTypeTextConver()));
                // The name scope is attached only when the root is a StyledElement; for any other
                // root this step is skipped, and the scope is still completed below.
                if ((object)((object)resources as global::Avalonia.StyledElement) != null) global::Avalonia.Controls.NameScope.SetNameScope(((global::Avalonia.StyledElement)((object)resources as global::Avalonia.StyledElement))
                , context.AvaloniaNameScope);
            }
            // Complete runs after the whole tree has been built and marks the name scope as
            // finished, so no further names are registered into it.
            context.AvaloniaNameScope.Complete();
        }
        
        /// <summary>
        /// Creates a new, empty ResourceDictionary, fills it through Populate and returns it. Each
        /// call produces a separate dictionary with its own converter instances.
        /// </summary>
        public static global::Avalonia.Controls.ResourceDictionary Build(IServiceProvider sp)
        {
            var rootResource = new global::Avalonia.Controls.ResourceDictionary();
            Populate(sp, rootResource);
            return rootResource;
        }
        
        /// <summary>
        /// Same create, populate, return shape for a single Style root, with the contents supplied
        /// by Populate0.
        /// </summary>
        public static global::Avalonia.Styling.Style Build0(IServiceProvider sp)
        {
            var rootResource = new global::Avalonia.Styling.Style();
            Populate0(sp, rootResource);
            return rootResource;
        }
        
        /// <summary>
        /// Same shape for a Styles collection, with the contents supplied by Populate1.
        /// </summary>
        public static global::Avalonia.Styling.Styles Build1(IServiceProvider sp)
        {
            var rootResource = new global::Avalonia.Styling.Styles();
            Populate1(sp, rootResource);
            return rootResource;
        }

        /// <summary>
        /// Fills a Styles collection from the AutoCompleteBox style file with one Style for
        /// AutoCompleteBox controls. It sets background, border brush, border thickness, padding
        /// and control template. The three theme-dependent values come from dynamic resources, so
        /// they follow later changes to the resources with those keys instead of being fixed when
        /// the style is built.
        /// </summary>
        public static void Populate2(IServiceProvider sp, global::Avalonia.Styling.Styles rootResource)
        {
            // Same setup as in Populate, but typed for a Styles root and pointing at the
            // AutoCompleteBox.xaml resource.
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp, new object[] { at.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/AutoCompleteBox.xaml");
            context.RootObject = rootResource;
            context.IntermediateRoot = rootResource;
            {
                global::Avalonia.Styling.Styles target_1 = (global::Avalonia.Styling.Styles)(rootResource);
                // The parent stack mirrors the nesting of the tree being built. The root is pushed
                // first, and every PushParent below is paired with a PopParent before its object
                // is handed to its owner. An extension resolved inside a setter therefore sees
                // Styles, Style and Setter on the stack, in that order from the bottom.
                context.PushParent((object)target_1);
                global::Avalonia.Styling.Styles target_2 = (global::Avalonia.Styling.Styles)(target_1);
                {
                    // A new Style is created and pushed so that the setter values resolved below
                    // can find it on the parent stack.
                    global::Avalonia.Styling.Style target_3 = new global::Avalonia.Styling.Style();
                    context.PushParent((object)target_3);
                    global::Avalonia.Styling.Style target_4 = (global::Avalonia.Styling.Style)(target_3);
                    // OfType with a null previous selector starts a new selector chain, so this
                    // style matches AutoCompleteBox controls, the same as the selector text
                    // "AutoCompleteBox".
                    target_4.Selector = global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)null
                    , typeof(global::Avalonia.Controls.AutoCompleteBox));
                    {
                        // Each theme-bound setter goes through the same steps: create, push, set
                        // Property, resolve the dynamic resource into Value, pop, then add to
                        // Setters.
                        global::Avalonia.Styling.Setter target_5 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_5);
                        global::Avalonia.Styling.Setter target_6 = (global::Avalonia.Styling.Setter)(target_5);
                        target_6.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                        {
                            // The DynamicResourceExtension for "ThemeBackgroundBrush" does not
                            // copy a brush now. The object its ProvideValue returns looks the key
                            // up at runtime for the control the style applies to, so the
                            // background updates if that resource changes.
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_31 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("ThemeBackgroundBrush"));
                            // The value from XamlIlHelpers.lv() is placed in ProvideTargetProperty
                            // only for the ProvideValue call and reset to null right after. This
                            // way the next extension resolved on this shared context cannot pick
                            // up a stale target.
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_6.Value = (object)expr_31.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        // Popping the setter before it is added to Setters leaves the stack at the
                        // Style level, ready for the next setter.
                        context.PopParent();
                        target_4.Setters.Add((global::Avalonia.Styling.ISetter)target_5);
                    }
                    {
                        global::Avalonia.Styling.Setter target_7 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_7);
                        global::Avalonia.Styling.Setter target_8 = (global::Avalonia.Styling.Setter)(target_7);
                        target_8.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_80 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("ThemeBorderMidBrush"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_8.Value = (object)expr_80.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_4.Setters.Add((global::Avalonia.Styling.ISetter)target_7);
                    }
                    {
                        global::Avalonia.Styling.Setter target_9 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_9);
                        global::Avalonia.Styling.Setter target_10 = (global::Avalonia.Styling.Setter)(target_9);
                        target_10.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_129 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("ThemeBorderThickness"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_10.Value = (object)expr_129.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_4.Setters.Add((global::Avalonia.Styling.ISetter)target_9);
                    }
                    // Padding is a fixed value with no markup extension, so its setter is built in
                    // one expression without touching the parent stack. The value is a uniform
                    // Thickness of 4 on left, top, right and bottom.
                    target_4.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = new global::Avalonia.Thickness(4d, 4d, 4d, 4d)});
                    {
                        global::Avalonia.Styling.Setter target_11 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_11);
                        global::Avalonia.Styling.Setter target_12 = (global::Avalonia.Styling.Setter)(target_11);
                        // The template setter's value is a ControlTemplate object, not a ready
                        // visual tree.
                        target_12.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
                        global::Avalonia.Markup.Xaml.Templates.ControlTemplate template_0 = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
                        // The template itself is pushed while its content factory is created, so
                        // it sits above the setter on the parent stack at that moment.
                        context.PushParent((object)template_0);
                        // The template's content is not built here.
                        // DeferredTransformationFactoryV1 wraps XamlClosure_1_dup2.Build together
                        // with this context into a factory. The template's visual tree is
                        // therefore produced when that factory is invoked, not once during
                        // population.
                        template_0.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(XamlClosure_1_dup2.Build), (global::System.IServiceProvider)context);
                        context.PopParent();
                        // The template is assigned after it has been popped, so the stack is back
                        // at the Setter when the setter receives its value.
                        target_12.Value = template_0;
                        context.PopParent();
                        target_4.Setters.Add((global::Avalonia.Styling.ISetter)target_11);
                    }
                    // Pops the Style before it joins the collection, leaving only the root on the
                    // stack.
                    context.PopParent();
                    // target_2, target_1 and rootResource are the same Styles instance, so the
                    // finished style goes straight into the caller's collection.
                    target_2.Add((global::Avalonia.Styling.IStyle)target_3);
                }
                // This last pop removes the root and balances the push at the top of the method.
                context.PopParent();
                if ((object)((object)rootResource as global::Avalonia.StyledElement) != null) global::Avalonia.Controls.NameScope.SetNameScope(((global::Avalonia.StyledElement)((object)rootResource as global::Avalonia.StyledElement))
                , context.AvaloniaNameScope);
            }
            // As in Populate, the scope is completed only once the whole tree, including the
            // template factory, is in place.
            context.AvaloniaNameScope.Complete();
        }
        
        /// <summary>
        /// Returns a fresh Styles collection holding the AutoCompleteBox style built by Populate2.
        /// </summary>
        public static global::Avalonia.Styling.Styles Build2(IServiceProvider sp)
        {
            var rootResource = new global::Avalonia.Styling.Styles();
            Populate2(sp, rootResource);
            return rootResource;

        }
        
        /// <summary>
        /// Fills a Styles collection from the Button style file with four styles, added in this
        /// order: the base Button look, a hover state, a pressed state and a disabled state. When
        /// several match the same object and property, the one added later takes precedence.
        /// </summary>
        public static void Populate3(IServiceProvider sp, global::Avalonia.Styling.Styles rootResource)
        {
            // Same setup as Populate2, pointing at the Button.xaml resource.
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(sp, new object[] { au.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/Button.xaml");
            context.RootObject = rootResource;
            context.IntermediateRoot = rootResource;
            {
                global::Avalonia.Styling.Styles target_2 = (global::Avalonia.Styling.Styles)(rootResource);
                context.PushParent((object)target_2);
                global::Avalonia.Styling.Styles target_4 = (global::Avalonia.Styling.Styles)(target_2);
                {
                    global::Avalonia.Styling.Style target_5 = new global::Avalonia.Styling.Style();
                    context.PushParent((object)target_5);
                    global::Avalonia.Styling.Style target_6 = (global::Avalonia.Styling.Style)(target_5);
                    // A null previous selector starts the chain, so this base style matches Button
                    // controls directly. The three styles after it narrow the match with
                    // pseudo-classes.
                    target_6.Selector = global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)null
                    , typeof(global::Avalonia.Controls.Button));
                    {
                        global::Avalonia.Styling.Setter target_7 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_7);
                        global::Avalonia.Styling.Setter target_8 = (global::Avalonia.Styling.Setter)(target_7);
                        target_8.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_31 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Background.F3"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_8.Value = (object)expr_31.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_6.Setters.Add((global::Avalonia.Styling.ISetter)target_7);
                    }
                    {
                        global::Avalonia.Styling.Setter target_9 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_9);
                        global::Avalonia.Styling.Setter target_10 = (global::Avalonia.Styling.Setter)(target_9);
                        target_10.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_80 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.BorderLine.L1"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_10.Value = (object)expr_80.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_6.Setters.Add((global::Avalonia.Styling.ISetter)target_9);
                    }
                    // Border thickness is a literal uniform 1 on all four sides, so unlike the
                    // brushes it does not follow theme resources.
                    target_6.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = new global::Avalonia.Thickness(1d, 1d, 1d, 1d)});
                    {
                        global::Avalonia.Styling.Setter target_11 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_11);
                        global::Avalonia.Styling.Setter target_12 = (global::Avalonia.Styling.Setter)(target_11);
                        target_12.Property = global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_125 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Foreground.C2"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_12.Value = (object)expr_125.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_6.Setters.Add((global::Avalonia.Styling.ISetter)target_11);
                    }
                    // Both content alignments are centered, so a button's content sits in the
                    // middle of its area horizontally and vertically.
                    target_6.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty, Value = global::Avalonia.Layout.HorizontalAlignment.Center});
                    target_6.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty, Value = global::Avalonia.Layout.VerticalAlignment.Center});
                    // The font size is a literal 12, written as a double because FontSizeProperty
                    // holds a double.
                    target_6.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.Primitives.TemplatedControl.FontSizeProperty, Value = 12d});
                    // Unlike the AutoCompleteBox template, this ControlTemplate is created inline
                    // with no PushParent. Its content is a deferred factory around
                    // XamlClosure_1_dup3.Build, so the button's visual tree is built when that
                    // factory runs, not during population.
                    target_6.Setters.Add((global::Avalonia.Styling.ISetter)new global::Avalonia.Styling.Setter(){Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty, Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate(){Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(XamlClosure_1_dup3.Build), (global::System.IServiceProvider)context)}});
                    context.PopParent();
                    target_4.Add((global::Avalonia.Styling.IStyle)target_5);
                }
                {
                    global::Avalonia.Styling.Style target_14 = new global::Avalonia.Styling.Style();
                    context.PushParent((object)target_14);
                    global::Avalonia.Styling.Style target_15 = (global::Avalonia.Styling.Style)(target_14);
                    // Read from the inside out, this builds "Button:pointerover /template/
                    // ContentPresenter". It starts at Button, adds the :pointerover pseudo-class,
                    // steps into the button's template with Template, and then matches a
                    // ContentPresenter there. The setters below therefore change the presenter
                    // inside a hovered button, not the button itself.
                    target_15.Selector = global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)null
                    , typeof(global::Avalonia.Controls.Button)), (string)(":pointerover")))), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                    {
                        global::Avalonia.Styling.Setter target_16 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_16);
                        global::Avalonia.Styling.Setter target_17 = (global::Avalonia.Styling.Setter)(target_16);
                        // Background is set through ContentPresenter.BackgroundProperty because
                        // this style's target is the presenter, not the templated Button.
                        target_17.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_288 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Background.F4"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_17.Value = (object)expr_288.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_15.Setters.Add((global::Avalonia.Styling.ISetter)target_16);
                    }
                    {
                        global::Avalonia.Styling.Setter target_18 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_18);
                        global::Avalonia.Styling.Setter target_19 = (global::Avalonia.Styling.Setter)(target_18);
                        // Foreground is set on the presenter with TextBlock.ForegroundProperty,
                        // using the same "PalleteBrush.Foreground.C2" key the base style gives the
                        // button.
                        target_19.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_350 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Foreground.C2"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_19.Value = (object)expr_350.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_15.Setters.Add((global::Avalonia.Styling.ISetter)target_18);
                    }
                    context.PopParent();
                    // The state styles are closed and added to the root one after another, so the
                    // order of these four blocks is also their order of precedence.
                    target_4.Add((global::Avalonia.Styling.IStyle)target_14);
                }
                {
                    global::Avalonia.Styling.Style target_21 = new global::Avalonia.Styling.Style();
                    context.PushParent((object)target_21);
                    global::Avalonia.Styling.Style target_22 = (global::Avalonia.Styling.Style)(target_21);
                    // Same chain as the hover style with ":pressed" in place of ":pointerover",
                    // giving "Button:pressed /template/ ContentPresenter".
                    target_22.Selector = global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)null
                    , typeof(global::Avalonia.Controls.Button)), (string)(":pressed")))), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
                    {
                        global::Avalonia.Styling.Setter target_23 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_23);
                        global::Avalonia.Styling.Setter target_24 = (global::Avalonia.Styling.Setter)(target_23);
                        target_24.Property = global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_473 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Background.F4"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_24.Value = (object)expr_473.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_22.Setters.Add((global::Avalonia.Styling.ISetter)target_23);
                    }
                    {
                        global::Avalonia.Styling.Setter target_25 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_25);
                        global::Avalonia.Styling.Setter target_26 = (global::Avalonia.Styling.Setter)(target_25);
                        // Pressed uses "PalleteBrush.Foreground.C1" rather than C2. Because this
                        // style is added after the hover style, a button that is hovered and
                        // pressed at the same time gets C1 on its presenter.
                        target_26.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_535 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Foreground.C1"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_26.Value = (object)expr_535.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_22.Setters.Add((global::Avalonia.Styling.ISetter)target_25);
                    }
                    context.PopParent();
                    target_4.Add((global::Avalonia.Styling.IStyle)target_21);
                }
                {
                    global::Avalonia.Styling.Style target_27 = new global::Avalonia.Styling.Style();
                    context.PushParent((object)target_27);
                    global::Avalonia.Styling.Style target_28 = (global::Avalonia.Styling.Style)(target_27);
                    // There is no Template step here. "Button:disabled" targets the button itself,
                    // so these setters act on the whole control rather than on the inner
                    // presenter.
                    target_28.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType((global::Avalonia.Styling.Selector)null
                    , typeof(global::Avalonia.Controls.Button)), (string)(":disabled"));
                    {
                        global::Avalonia.Styling.Setter target_29 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_29);
                        global::Avalonia.Styling.Setter target_30 = (global::Avalonia.Styling.Setter)(target_29);
                        // Opacity comes from the "ThemeDisabledOpacity" resource. Opacity on a
                        // visual also applies to everything drawn inside it, so the whole disabled
                        // button, content included, is dimmed by that value.
                        target_30.Property = global::Avalonia.Visual.OpacityProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_632 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("ThemeDisabledOpacity"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_30.Value = (object)expr_632.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_28.Setters.Add((global::Avalonia.Styling.ISetter)target_29);
                    }
                    {
                        global::Avalonia.Styling.Setter target_31 = new global::Avalonia.Styling.Setter();
                        context.PushParent((object)target_31);
                        global::Avalonia.Styling.Setter target_32 = (global::Avalonia.Styling.Setter)(target_31);
                        // The disabled foreground, "PalleteBrush.Foreground.C3", is set on the
                        // Button itself rather than on its presenter.
                        target_32.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
                        {
                            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension expr_728 = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension((object)("PalleteBrush.Foreground.C3"));
                            context.ProvideTargetProperty = XamlIlHelpers.lv();
                            target_32.Value = (object)expr_728.ProvideValue((global::System.IServiceProvider)context);
                            context.ProvideTargetProperty = null;
                        }
                        context.PopParent();
                        target_28.Setters.Add((global::Avalonia.Styling.ISetter)target_31);
                    }
                    context.PopParent();
                    target_4.Add((global::Avalonia.Styling.IStyle)target_27);
                }
                context.PopParent();
                if ((object)((object)rootResource as global::Avalonia.StyledElement) != null) global::Avalonia.Controls.NameScope.SetNameScope(((global::Avalonia.StyledElement)((object)rootResource as global::Avalonia.StyledElement))
                , context.AvaloniaNameScope);
            }
            context.AvaloniaNameScope.Complete();
        }
        
        /// <summary>
        /// Returns a fresh Styles collection with the four Button styles built by Populate3.
        /// </summary>
        public static global::Avalonia.Styling.Styles Build3(IServiceProvider sp)
        {
            var rootResource = new global::Avalonia.Styling.Styles();
            Populate3(sp, rootResource);
            return rootResource;

        }
    }
}
