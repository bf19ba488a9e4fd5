/*
 * Configures the default Window style: it sets the selector to Window and adds theme-driven
 * background, transparency fallback, foreground and font size setters plus a control template
 * built by BuildTemplate. Build returns a new Style filled this way.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Theme
{
    internal static partial class WindowStyle
    {
        public static void Populate(Style style)
        {
            // Overwrites any selector the passed style already had.
            style.Selector = default(Selector).OfType<Window>();
            // Setters are appended, so calling Populate twice on one style duplicates them.
            style.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("PalleteBrush.Background.F2")));
            // Used as the window color when the requested transparency cannot be shown.
            style.Setters.Add(new Setter(TopLevel.TransparencyBackgroundFallbackProperty, new DynamicResourceExtension("HighlightForegroundColor")));
            style.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("PalleteBrush.Foreground.C2")));
            style.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, new DynamicResourceExtension("FontSizeNormal")));
            style.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new ControlTemplate
            {
                Content = (Func<IServiceProvider, object>)BuildTemplate
            }));
        }

        public static Style Build()
        {
            var style = new Style();
            Populate(style);
            return style;
        }
    }
}
