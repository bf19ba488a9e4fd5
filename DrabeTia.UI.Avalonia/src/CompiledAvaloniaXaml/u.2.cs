/*
 * Builds two Avalonia style sets, one for CalendarDayButton and one for CalendarItem, by filling a
 * Styles collection with Style objects, their setters and their control templates. mx and mz each
 * fill a Styles the caller passes in, while my and na create a new Styles, hand it to the matching
 * filler and return it. Each filler keeps a XamlIlContext whose parent stack must be pushed and
 * popped in balanced pairs around every nested object. CreateDynamicResourceSetter uses that same
 * stack while it resolves a theme resource into a setter value.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal partial class u
    {
        /// <summary>
        /// Fills the given Styles with the day-button rules in a fixed order. Where two rules match
        /// the same element and set the same property, the rule added later takes effect, so the
        /// base rules that hide a part come before the state rules that show it.
        /// </summary>
        public static void mx(IServiceProvider serviceProvider, Styles styles)
        {
            // The context records the resource URI of the styles it builds and is the service
            // provider that template factories and dynamic resource lookups receive.
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { az.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/CalendarDayButton.xaml");
            // The passed-in Styles becomes both root and intermediate root, and it is pushed first
            // so that every nested PushParent sits on top of it. The matching pop is the last
            // PopParent in this method.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            var dayButtonStyle = new Style(x => x.OfType<CalendarDayButton>());
            context.PushParent(dayButtonStyle);
            dayButtonStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.BackgroundProperty, "ThemeAccentBrush2"));
            dayButtonStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.FontSizeProperty, "FontSizeSmall"));
            dayButtonStyle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            dayButtonStyle.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            // A minimum of 5 by 5 keeps each day cell from collapsing to zero size.
            dayButtonStyle.Setters.Add(new Setter(Layoutable.MinWidthProperty, 5d));
            dayButtonStyle.Setters.Add(new Setter(Layoutable.MinHeightProperty, 5d));
            // Day buttons never take keyboard focus. The highlighted day is shown instead through
            // the :dayfocused rule further down.
            dayButtonStyle.Setters.Add(new Setter(InputElement.FocusableProperty, false));
            // The template setter, then the template, are pushed in turn so the deferred factory
            // is created with both of them on the context stack. The two pops come in reverse
            // order, one before the Value is set and one before the setter is added.
            var dayButtonTemplateSetter = new Setter { Property = TemplatedControl.TemplateProperty };
            context.PushParent(dayButtonTemplateSetter);
            var dayButtonTemplate = new ControlTemplate();
            context.PushParent(dayButtonTemplate);
            // The template's visual tree is built later, when the template is applied, rather than
            // here, through a factory bound to this context.
            dayButtonTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(XamlClosure_1_dup8.Build), context);
            context.PopParent();
            dayButtonTemplateSetter.Value = dayButtonTemplate;
            context.PopParent();
            dayButtonStyle.Setters.Add(dayButtonTemplateSetter);
            context.PopParent();
            styles.Add(dayButtonStyle);

            // Every named part starts hidden. A later rule with a pseudo-class shows it only while
            // that state is active.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Template().OfType<Rectangle>().Name("Background"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            // :pointerover and :pressed both show the same Background part, so either state alone
            // is enough to display it.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":pointerover").Template().OfType<Rectangle>().Name("Background"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":pressed").Template().OfType<Rectangle>().Name("Background"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Template().OfType<Rectangle>().Name("SelectedBackground"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":selected").Template().OfType<Rectangle>().Name("SelectedBackground"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });

            // The content opacity is reset to 1 here so that the :disabled rule below can lower
            // it.
            var contentStyle = new Style(x => x.OfType<CalendarDayButton>().Template().OfType<ContentControl>().Name("Content"));
            context.PushParent(contentStyle);
            contentStyle.Setters.Add(new Setter(Visual.OpacityProperty, 1d));
            contentStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.ForegroundProperty, "ThemeForegroundBrush"));
            context.PopParent();
            styles.Add(contentStyle);

            // This rule is added after the :pointerover and :pressed rules. For a disabled button
            // under the pointer, both match, and this later one keeps Background hidden.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":disabled").Template().OfType<Rectangle>().Name("Background"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            // Disabled content is drawn at 30% opacity, replacing the 1 set by the earlier content
            // rule.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":disabled").Template().OfType<ContentControl>().Name("Content"))
            {
                Setters = { new Setter(Visual.OpacityProperty, 0.3) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Template().OfType<Rectangle>().Name("FocusVisual"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            // FocusVisual is tied to :dayfocused, not to real keyboard focus, since the button
            // cannot be focused.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":dayfocused").Template().OfType<Rectangle>().Name("FocusVisual"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Template().OfType<Rectangle>().Name("TodayBackground"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":today").Template().OfType<Rectangle>().Name("TodayBackground"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });

            // Days outside the current month get the low foreground brush.
            var inactiveContentStyle = new Style(x => x.OfType<CalendarDayButton>().Class(":inactive").Template().OfType<ContentControl>().Name("Content"));
            context.PushParent(inactiveContentStyle);
            inactiveContentStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.ForegroundProperty, "ThemeForegroundLowBrush"));
            context.PopParent();
            styles.Add(inactiveContentStyle);

            // This rule is added after the :inactive one. A day that is both :today and :inactive
            // therefore ends up with ThemeControlLowBrush, not ThemeForegroundLowBrush.
            var todayContentStyle = new Style(x => x.OfType<CalendarDayButton>().Class(":today").Template().OfType<ContentControl>().Name("Content"));
            context.PushParent(todayContentStyle);
            todayContentStyle.Setters.Add(CreateDynamicResourceSetter(context, TemplatedControl.ForegroundProperty, "ThemeControlLowBrush"));
            context.PopParent();
            styles.Add(todayContentStyle);

            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Template().OfType<Path>().Name("BlackoutVisual"))
            {
                Setters = { new Setter(Visual.OpacityProperty, 0d) }
            });
            // Blacked-out days show the BlackoutVisual path at 0.3 opacity. Every other day keeps
            // it at 0, so it stays in layout but is invisible.
            styles.Add(new Style(x => x.OfType<CalendarDayButton>().Class(":blackout").Template().OfType<Path>().Name("BlackoutVisual"))
            {
                Setters = { new Setter(Visual.OpacityProperty, 0.3) }
            });

            // This pops the Styles root pushed at the start and leaves the stack empty.
            context.PopParent();
            // Runs last so that the name scope is completed only after every style and template
            // factory has been created.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a fresh Styles containing only the day-button rules.
        /// </summary>
        public static Styles my(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            mx(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Fills the given Styles with CalendarItem rules, following the same push and pop pattern
        /// as mx but using a different resource URI.
        /// </summary>
        public static void mz(IServiceProvider serviceProvider, Styles styles)
        {
            var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { ba.Singleton }, "avares://DrabeTia.UI.Avalonia/Theme/Styles/CalendarItem.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            var calendarItemStyle = new Style(x => x.OfType<CalendarItem>());
            context.PushParent(calendarItemStyle);
            var templateSetter = new Setter { Property = TemplatedControl.TemplateProperty };
            context.PushParent(templateSetter);
            var controlTemplate = new ControlTemplate();
            context.PushParent(controlTemplate);
            controlTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(XamlClosure_1_dup9.Build), context);
            context.PopParent();
            templateSetter.Value = controlTemplate;
            context.PopParent();
            calendarItemStyle.Setters.Add(templateSetter);
            // Besides the control template, CalendarItem gets a separate day-title template
            // through its own setter. Each template is pushed and popped inside its own setter.
            var dayTitleSetter = new Setter { Property = CalendarItem.DayTitleTemplateProperty };
            context.PushParent(dayTitleSetter);
            var dayTitleTemplate = new Template();
            context.PushParent(dayTitleTemplate);
            // This uses a plain Template rather than ControlTemplate, and its content is deferred
            // in the same way as the control template.
            dayTitleTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(new Func<IServiceProvider, object>(XamlClosure_2_dup58.Build), context);
            context.PopParent();
            dayTitleSetter.Value = dayTitleTemplate;
            context.PopParent();
            calendarItemStyle.Setters.Add(dayTitleSetter);
            context.PopParent();
            styles.Add(calendarItemStyle);

            // DisabledVisual stays hidden unless the item has the :calendardisabled class. The
            // showing rule is added second so that it wins when both match.
            styles.Add(new Style(x => x.OfType<CalendarItem>().Template().OfType<Rectangle>().Name("DisabledVisual"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, false) }
            });
            styles.Add(new Style(x => x.OfType<CalendarItem>().Class(":calendardisabled").Template().OfType<Rectangle>().Name("DisabledVisual"))
            {
                Setters = { new Setter(Visual.IsVisibleProperty, true) }
            });

            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a fresh Styles containing only the CalendarItem rules.
        /// </summary>
        public static Styles na(IServiceProvider serviceProvider)
        {
            var styles = new Styles();
            mz(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Wraps the creation of a setter whose value comes from a dynamic resource with the given
        /// key. The setter is pushed around ProvideValue so that the extension sees the setter, and
        /// through it the target property, as its parent. The setter is popped again before it is
        /// returned, which keeps the caller's stack balanced.
        /// </summary>
        private static Setter CreateDynamicResourceSetter(XamlIlContext.Context<Styles> context, AvaloniaProperty property, string resourceKey)
        {
            var setter = new Setter { Property = property };
            context.PushParent(setter);
            // ProvideValue receives the context as its service provider, so the lookup is resolved
            // against the resources reachable from it rather than against a fixed value.
            setter.Value = new DynamicResourceExtension(resourceKey).ProvideValue(context);
            context.PopParent();
            return setter;
        }
    }
}
