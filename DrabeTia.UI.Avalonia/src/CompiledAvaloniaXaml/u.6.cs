/*
 * Builds Avalonia theme styling in code: a Styles collection for ToggleButton, and single Style
 * objects for ToolTip and TreeView, each tied to an avares URI naming its source. The populate
 * methods qd, qh and qj take a service provider and a root the caller has already created. Each
 * wraps both in a XamlIlContext.Context and fills the root depth-first, keeping PushParent and
 * PopParent calls paired so markup extensions and converters can see the object being built. Theme
 * brushes and thicknesses become dynamic resource bindings that are resolved when the style is
 * applied, while paddings, alignments and scrollbar modes are fixed values. The factories qe, qi
 * and qk each create an empty root, fill it through the matching populate method and return it, so
 * every call yields a new, independent instance.
 */
namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class u
    {
        /// <summary>
        /// Creates an empty Styles, passes it with the service provider to pz, and returns that
        /// same instance to the caller.
        /// </summary>
        public static global::Avalonia.Styling.Styles qa(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Styles p = new global::Avalonia.Styling.Styles();
            pz(e, p);
            return p;
        }

        /// <summary>
        /// Same shape as qa: a new Styles is handed to qb along with the service provider, and the
        /// instance itself is returned.
        /// </summary>
        public static global::Avalonia.Styling.Styles qc(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Styles p = new global::Avalonia.Styling.Styles();
            qb(e, p);
            return p;
        }

        /// <summary>
        /// Fills the caller's Styles with five ToggleButton styles in this order: base, checked
        /// presenter, pointer-over presenter, pressed presenter, disabled. Each style is fully
        /// built and popped before it is added to the collection, so the order of the entries
        /// matches the order of the code below. The checked and pressed styles both set the
        /// presenter Background to the same resource key, so a button that is both checked and
        /// pressed gets the same brush whichever entry wins.
        /// </summary>
        public static void qd(global::System.IServiceProvider e, global::Avalonia.Styling.Styles p)
        {
            // The context carries the caller's service provider, the singleton from cp and the
            // ToggleButton theme URI. Every setter and extension below is resolved through this
            // one context.
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> t = new global::XamlIlContext.Context<global::Avalonia.Styling.Styles>(e, new object[] { global::CompiledAvaloniaXaml.u.cp.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ToggleButton.xaml");
            // Both root slots point at p, so any service that asks the context for the root object
            // gets the caller-supplied Styles and not a copy.
            t.RootObject = p;
            t.IntermediateRoot = p;
            global::Avalonia.Styling.Styles dt = p;
            global::Avalonia.Styling.Styles v = (global::Avalonia.Styling.Styles)dt;
            // First push of the parent stack; it is matched by the final PopParent after the
            // disabled style is added, and every push in between has its own pop.
            t.PushParent(v);
            global::Avalonia.Styling.Styles ha = (global::Avalonia.Styling.Styles)v;
            global::Avalonia.Styling.Styles @if = v;
            global::Avalonia.Styling.Style @in = new global::Avalonia.Styling.Style();
            global::Avalonia.Styling.Style x = (global::Avalonia.Styling.Style)@in;
            t.PushParent(x);
            // OfType(null, ToggleButton) starts a fresh selector chain that matches ToggleButton
            // by exact style key, with no class or template part.
            x.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Primitives.ToggleButton));
            global::Avalonia.Styling.Style @is = x;
            global::Avalonia.Styling.Style on = x;
            // Each brush or thickness setter below follows the same steps: create it, push it,
            // assign its Property, resolve a DynamicResourceExtension for the value, pop it, then
            // add it to the style's Setters.
            global::Avalonia.Styling.Setter @or = new global::Avalonia.Styling.Setter();
            global::Avalonia.Styling.Setter @as = (global::Avalonia.Styling.Setter)@or;
            // The setter is pushed before its value is resolved, so the resource extension finds
            // this setter as its nearest parent.
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            global::Avalonia.Styling.Setter qz = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension ra = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeControlMidBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> rb = t;
            // The target property is set from XamlIlHelpers.lv only for the span of the
            // ProvideValue call and cleared right after, so a later extension never sees the
            // previous setter's target.
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            // ProvideValue returns an IBinding rather than a brush. Storing the binding as the
            // setter Value means the key is looked up when the style is applied, and the value
            // follows later changes to that resource.
            global::Avalonia.Data.IBinding rc = ra.ProvideValue(rb);
            t.ProvideTargetProperty = null;
            qz.Value = (object)rc;
            t.PopParent();
            // After the pop, the setter is added through the ISetter interface; on, @is and x all
            // refer to the same base Style.
            global::Avalonia.Styling.ISetter by = (global::Avalonia.Styling.ISetter)@or;
            on.Setters.Add(by);
            global::Avalonia.Styling.Style rd = @is;
            global::Avalonia.Styling.Setter re = new global::Avalonia.Styling.Setter();
            // The @as slot is reused for each new setter; only the latest assignment matters at
            // each pop.
            @as = (global::Avalonia.Styling.Setter)re;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            global::Avalonia.Styling.Setter rf = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension rg = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderLowBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> rh = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding ri = rg.ProvideValue(rh);
            t.ProvideTargetProperty = null;
            rf.Value = (object)ri;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)re;
            rd.Setters.Add(by);
            global::Avalonia.Styling.Style rj = @is;
            global::Avalonia.Styling.Setter rk = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)rk;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
            global::Avalonia.Styling.Setter rl = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension rm = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderThickness");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> rn = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding ro = rm.ProvideValue(rn);
            t.ProvideTargetProperty = null;
            rl.Value = (object)ro;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)rk;
            rj.Setters.Add(by);
            global::Avalonia.Styling.Style rp = @is;
            global::Avalonia.Styling.Setter rq = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)rq;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty;
            global::Avalonia.Styling.Setter rr = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension rs = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeForegroundBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> rt = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding ru = rs.ProvideValue(rt);
            t.ProvideTargetProperty = null;
            rr.Value = (object)ru;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)rq;
            rp.Setters.Add(by);
            global::Avalonia.Styling.Style rv = @is;
            by = new global::Avalonia.Styling.Setter
            {
                // Padding is a fixed Thickness of 4 on every side, not a theme resource, so
                // changing resources does not affect it.
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                Value = (object)new global::Avalonia.Thickness(4D, 4D, 4D, 4D)
            };
            rv.Setters.Add(by);
            global::Avalonia.Styling.Style rx = @is;
            by = new global::Avalonia.Styling.Setter
            {
                // Content is centred horizontally and, below, vertically within the button.
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty,
                Value = (object)global::Avalonia.Layout.HorizontalAlignment.Center
            };
            rx.Setters.Add(by);
            global::Avalonia.Styling.Style rz = @is;
            by = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty,
                Value = (object)global::Avalonia.Layout.VerticalAlignment.Center
            };
            rz.Setters.Add(by);
            by = new global::Avalonia.Styling.Setter
            {
                // The Template setter is built with an initializer, without push or pop, because
                // none of its parts need the parent stack while it is created.
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = (object)new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                {
                    // The template's visual tree is not built here; the deferred factory keeps
                    // XamlClosure_1_dup48.Build and the context t, and Build runs later when the
                    // template content is requested.
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1((global::System.Func<global::System.IServiceProvider, object>)(XamlClosure_1_dup48.Build), t)
                }
            };
            @is.Setters.Add(by);
            // Pops the base Style, leaving the Styles root on top of the stack for the next style.
            t.PopParent();
            // The base ToggleButton style is the first entry added to the caller's collection.
            @if.Add((global::Avalonia.Styling.IStyle)@in);
            global::Avalonia.Styling.Styles se = ha;
            global::Avalonia.Styling.Style sf = new global::Avalonia.Styling.Style();
            x = (global::Avalonia.Styling.Style)sf;
            t.PushParent(x);
            // The chain reads inside out: ToggleButton, then the :checked class, then a template
            // boundary, then ContentPresenter. For example, a checked ToggleButton's templated
            // ContentPresenter matches, while the button itself and any presenter outside its
            // template do not.
            x.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Primitives.ToggleButton)), ":checked")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
            global::Avalonia.Styling.Style sg = x;
            global::Avalonia.Styling.Style sh = x;
            global::Avalonia.Styling.Setter si = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)si;
            t.PushParent(@as);
            // The property set here belongs to the ContentPresenter, not to the button, so the
            // button's own Background from the base style stays in place underneath.
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            global::Avalonia.Styling.Setter sj = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension sk = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeControlHighBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> sl = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding sm = sk.ProvideValue(sl);
            t.ProvideTargetProperty = null;
            sj.Value = (object)sm;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)si;
            // sh and sg both name the checked style, so both setters go into the same Setters
            // list.
            sh.Setters.Add(by);
            global::Avalonia.Styling.Setter sn = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)sn;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty;
            global::Avalonia.Styling.Setter so = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension sp = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderMidBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> sq = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding sr = sp.ProvideValue(sq);
            t.ProvideTargetProperty = null;
            so.Value = (object)sr;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)sn;
            sg.Setters.Add(by);
            t.PopParent();
            // The checked style is added after the base style, through se, which is the same
            // Styles root as ha.
            se.Add((global::Avalonia.Styling.IStyle)sf);
            global::Avalonia.Styling.Styles ss = ha;
            global::Avalonia.Styling.Style st = new global::Avalonia.Styling.Style();
            x = (global::Avalonia.Styling.Style)st;
            t.PushParent(x);
            // Same template chain as the checked style, but keyed on :pointerover; only the
            // presenter's border brush changes on hover.
            x.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Primitives.ToggleButton)), ":pointerover")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
            global::Avalonia.Styling.Style su = x;
            global::Avalonia.Styling.Setter sv = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)sv;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty;
            global::Avalonia.Styling.Setter sw = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension sx = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderMidBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> sy = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding sz = sx.ProvideValue(sy);
            t.ProvideTargetProperty = null;
            sw.Value = (object)sz;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)sv;
            su.Setters.Add(by);
            t.PopParent();
            // Pointer-over style added as the third entry.
            ss.Add((global::Avalonia.Styling.IStyle)st);
            global::Avalonia.Styling.Styles ta = ha;
            global::Avalonia.Styling.Style tb = new global::Avalonia.Styling.Style();
            x = (global::Avalonia.Styling.Style)tb;
            t.PushParent(x);
            // Same chain keyed on :pressed; it changes only the presenter Background.
            x.Selector = global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Primitives.ToggleButton)), ":pressed")), typeof(global::Avalonia.Controls.Presenters.ContentPresenter));
            global::Avalonia.Styling.Style tc = x;
            global::Avalonia.Styling.Setter td = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)td;
            t.PushParent(@as);
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty;
            global::Avalonia.Styling.Setter te = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension tf = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeControlHighBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> tg = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding th = tf.ProvideValue(tg);
            t.ProvideTargetProperty = null;
            te.Value = (object)th;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)td;
            tc.Setters.Add(by);
            t.PopParent();
            // Pressed style added as the fourth entry.
            ta.Add((global::Avalonia.Styling.IStyle)tb);
            global::Avalonia.Styling.Style ti = new global::Avalonia.Styling.Style();
            x = (global::Avalonia.Styling.Style)ti;
            t.PushParent(x);
            // Unlike the presenter styles, this selector has no template part, so it matches the
            // ToggleButton itself whenever it carries :disabled.
            x.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Primitives.ToggleButton)), ":disabled");
            global::Avalonia.Styling.Style tj = x;
            global::Avalonia.Styling.Setter tk = new global::Avalonia.Styling.Setter();
            @as = (global::Avalonia.Styling.Setter)tk;
            t.PushParent(@as);
            // Opacity is a Visual property, so the resolved ThemeDisabledOpacity value fades the
            // whole button, including its template.
            @as.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Visual.OpacityProperty;
            global::Avalonia.Styling.Setter tl = @as;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension tm = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeDisabledOpacity");
            global::XamlIlContext.Context<global::Avalonia.Styling.Styles> tn = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding to = tm.ProvideValue(tn);
            t.ProvideTargetProperty = null;
            tl.Value = (object)to;
            t.PopParent();
            by = (global::Avalonia.Styling.ISetter)tk;
            tj.Setters.Add(by);
            t.PopParent();
            // The disabled style is the fifth and last entry in the collection.
            ha.Add((global::Avalonia.Styling.IStyle)ti);
            // Closes the push of the Styles root, leaving the parent stack as it was when the
            // context was created.
            t.PopParent();
            global::Avalonia.StyledElement @do;
            // Only a root that is a StyledElement receives the context's name scope; for any other
            // root type the check fails and nothing is attached.
            if ((@do = ((object)dt as global::Avalonia.StyledElement)) != null)
                global::Avalonia.Controls.NameScope.SetNameScope(@do, t.AvaloniaNameScope);
            // The name scope is marked complete in every case, whether or not it was attached
            // above.
            t.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Creates an empty Styles, fills it through qd with the ToggleButton styles, and returns
        /// it; each call builds a new collection with its own setters and bindings.
        /// </summary>
        public static global::Avalonia.Styling.Styles qe(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Styles p = new global::Avalonia.Styling.Styles();
            qd(e, p);
            return p;
        }

        /// <summary>
        /// Creates an empty Styles, passes it with the service provider to qf, and returns that
        /// instance.
        /// </summary>
        public static global::Avalonia.Styling.Styles qg(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Styles p = new global::Avalonia.Styling.Styles();
            qf(e, p);
            return p;
        }

        /// <summary>
        /// Fills a caller-supplied Style for ToolTip. Because the root is a single Style and not a
        /// collection, the selector and setters go straight onto p, and no styles are added to a
        /// list. Any selector the caller had already set on p is overwritten.
        /// </summary>
        public static void qh(global::System.IServiceProvider e, global::Avalonia.Styling.Style p)
        {
            // The context carries the singleton from cr and the ToolTip theme URI in place of the
            // ToggleButton ones.
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> t = new global::XamlIlContext.Context<global::Avalonia.Styling.Style>(e, new object[] { global::CompiledAvaloniaXaml.u.cr.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/ToolTip.xaml");
            t.RootObject = p;
            t.IntermediateRoot = p;
            global::Avalonia.Styling.Style @do = p;
            global::Avalonia.Styling.Style v = @do;
            // The root Style is the first and outermost parent; its matching pop comes after the
            // Template setter is added.
            t.PushParent(v);
            // OfType(null, ToolTip) matches ToolTip by exact style key, with no class or template
            // part.
            v.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.ToolTip));
            global::Avalonia.Styling.Style dt = v;
            global::Avalonia.Styling.Style ha = v;
            global::Avalonia.Styling.Setter @if = new global::Avalonia.Styling.Setter();
            global::Avalonia.Styling.Setter x = (global::Avalonia.Styling.Setter)@if;
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            global::Avalonia.Styling.Setter @in = x;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension @is = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBackgroundBrush");
            // Each resource extension gets the context itself as its service provider, while the
            // pushed setter is on top of the parent stack.
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> on = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding @or = @is.ProvideValue(on);
            t.ProvideTargetProperty = null;
            @in.Value = (object)@or;
            t.PopParent();
            global::Avalonia.Styling.ISetter @as = (global::Avalonia.Styling.ISetter)@if;
            ha.Setters.Add(@as);
            // qz, rf, rl and dt are all the root Style, so every setter lands in p.Setters in the
            // order written.
            global::Avalonia.Styling.Style qz = dt;
            global::Avalonia.Styling.Setter ra = new global::Avalonia.Styling.Setter();
            x = (global::Avalonia.Styling.Setter)ra;
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            global::Avalonia.Styling.Setter rb = x;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension rc = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderMidBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> rd = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding re = rc.ProvideValue(rd);
            t.ProvideTargetProperty = null;
            rb.Value = (object)re;
            t.PopParent();
            @as = (global::Avalonia.Styling.ISetter)ra;
            qz.Setters.Add(@as);
            global::Avalonia.Styling.Style rf = dt;
            global::Avalonia.Styling.Setter rg = new global::Avalonia.Styling.Setter();
            x = (global::Avalonia.Styling.Setter)rg;
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
            global::Avalonia.Styling.Setter rh = x;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension ri = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderThickness");
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> rj = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding rk = ri.ProvideValue(rj);
            t.ProvideTargetProperty = null;
            rh.Value = (object)rk;
            t.PopParent();
            @as = (global::Avalonia.Styling.ISetter)rg;
            rf.Setters.Add(@as);
            global::Avalonia.Styling.Style rl = dt;
            @as = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                Value = (object)new global::Avalonia.Thickness(4D, 2D, 4D, 2D)
            };
            rl.Setters.Add(@as);
            @as = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = (object)new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                {
                    // As with the ToggleButton template, the tree is built lazily by
                    // XamlClosure_1_dup50.Build when the content is requested, with t passed
                    // along.
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1((global::System.Func<global::System.IServiceProvider, object>)(XamlClosure_1_dup50.Build), t)
                }
            };
            dt.Setters.Add(@as);
            t.PopParent();
            global::Avalonia.StyledElement by;
            // The same StyledElement check as in qd; the name scope is still completed afterwards
            // either way.
            if ((by = ((object)@do as global::Avalonia.StyledElement)) != null)
                global::Avalonia.Controls.NameScope.SetNameScope(by, t.AvaloniaNameScope);
            t.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Creates an empty Style, fills it through qh as the ToolTip style, and returns it.
        /// </summary>
        public static global::Avalonia.Styling.Style qi(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Style p = new global::Avalonia.Styling.Style();
            qh(e, p);
            return p;
        }

        /// <summary>
        /// Fills a caller-supplied Style for TreeView with the same steps as qh, plus scrollbar
        /// settings and a fixed transparent background.
        /// </summary>
        public static void qj(global::System.IServiceProvider e, global::Avalonia.Styling.Style p)
        {
            // The context carries the singleton from cs and the TreeView theme URI.
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> t = new global::XamlIlContext.Context<global::Avalonia.Styling.Style>(e, new object[] { global::CompiledAvaloniaXaml.u.cs.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/TreeView.xaml");
            t.RootObject = p;
            t.IntermediateRoot = p;
            global::Avalonia.Styling.Style @do = p;
            global::Avalonia.Styling.Style v = @do;
            t.PushParent(v);
            v.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.TreeView));
            global::Avalonia.Styling.Style dt = v;
            global::Avalonia.Styling.Style ha = v;
            global::Avalonia.Styling.Setter @if = new global::Avalonia.Styling.Setter();
            global::Avalonia.Styling.Setter x = (global::Avalonia.Styling.Setter)@if;
            // The setter is pushed before its value is converted, so the converter runs with this
            // setter on top of the context's parent stack.
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            // The background comes from converting the string "Transparent" with BrushConverter
            // under the invariant culture, so the result does not depend on the user's locale.
            // Unlike the other brushes, it is a fixed brush and does not follow theme resource
            // changes.
            x.Value = (object)(global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom(t, global::System.Globalization.CultureInfo.InvariantCulture, "Transparent");
            t.PopParent();
            global::Avalonia.Styling.ISetter @as = (global::Avalonia.Styling.ISetter)@if;
            // ha and dt are the root Style, as in qh.
            ha.Setters.Add(@as);
            global::Avalonia.Styling.Style @in = dt;
            global::Avalonia.Styling.Setter @is = new global::Avalonia.Styling.Setter();
            x = (global::Avalonia.Styling.Setter)@is;
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty;
            global::Avalonia.Styling.Setter on = x;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension @or = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderMidBrush");
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> qz = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding ra = @or.ProvideValue(qz);
            t.ProvideTargetProperty = null;
            on.Value = (object)ra;
            t.PopParent();
            @as = (global::Avalonia.Styling.ISetter)@is;
            @in.Setters.Add(@as);
            global::Avalonia.Styling.Style rb = dt;
            global::Avalonia.Styling.Setter rc = new global::Avalonia.Styling.Setter();
            x = (global::Avalonia.Styling.Setter)rc;
            t.PushParent(x);
            x.Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty;
            global::Avalonia.Styling.Setter rd = x;
            global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension re = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBorderThickness");
            global::XamlIlContext.Context<global::Avalonia.Styling.Style> rf = t;
            t.ProvideTargetProperty = global::XamlIlHelpers.lv();
            global::Avalonia.Data.IBinding rg = re.ProvideValue(rf);
            t.ProvideTargetProperty = null;
            rd.Value = (object)rg;
            t.PopParent();
            @as = (global::Avalonia.Styling.ISetter)rc;
            rb.Setters.Add(@as);
            global::Avalonia.Styling.Style rh = dt;
            @as = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty,
                Value = (object)new global::Avalonia.Thickness(4D, 4D, 4D, 4D)
            };
            rh.Setters.Add(@as);
            global::Avalonia.Styling.Style rj = dt;
            @as = new global::Avalonia.Styling.Setter
            {
                // These ScrollViewer attached properties are set on the TreeView itself. With
                // Auto, each scrollbar appears only when the content is larger than the viewport
                // in that direction.
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ScrollViewer.HorizontalScrollBarVisibilityProperty,
                Value = (object)global::Avalonia.Controls.Primitives.ScrollBarVisibility.Auto
            };
            rj.Setters.Add(@as);
            global::Avalonia.Styling.Style rl = dt;
            @as = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.ScrollViewer.VerticalScrollBarVisibilityProperty,
                Value = (object)global::Avalonia.Controls.Primitives.ScrollBarVisibility.Auto
            };
            rl.Setters.Add(@as);
            @as = new global::Avalonia.Styling.Setter
            {
                Property = (global::Avalonia.AvaloniaProperty)global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = (object)new global::Avalonia.Markup.Xaml.Templates.ControlTemplate
                {
                    // The template content is built on demand by XamlClosure_1_dup51.Build, with
                    // the same context t.
                    Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1((global::System.Func<global::System.IServiceProvider, object>)(XamlClosure_1_dup51.Build), t)
                }
            };
            dt.Setters.Add(@as);
            // Pops the root Style; this pop pairs with the first push after the context was
            // created.
            t.PopParent();
            global::Avalonia.StyledElement by;
            if ((by = ((object)@do as global::Avalonia.StyledElement)) != null)
                global::Avalonia.Controls.NameScope.SetNameScope(by, t.AvaloniaNameScope);
            t.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Creates an empty Style, fills it through qj as the TreeView style, and returns it; each
        /// call gives a new Style.
        /// </summary>
        public static global::Avalonia.Styling.Style qk(global::System.IServiceProvider e)
        {
            global::Avalonia.Styling.Style p = new global::Avalonia.Styling.Style();
            qj(e, p);
            return p;
        }
    }
}
