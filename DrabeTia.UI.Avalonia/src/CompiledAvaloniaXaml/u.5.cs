/*
 * Builds Avalonia style collections; the TextBlock rule keeps each TextBlock's text on one line
 * without ellipsis, and can be added to a caller's collection or a new one.
 */
using System;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
namespace CompiledAvaloniaXaml {
    internal partial class u {
        public static void PopulateTextBlockStyles(IServiceProvider serviceProvider, Styles styles) {
            var textBlockStyle = new Style(selector => selector.OfType<TextBlock>());
            // With NoWrap and TextTrimming.None together, overlong text is neither wrapped nor
            // shortened.
            textBlockStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.NoWrap));
            textBlockStyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.None));
            styles.Add(textBlockStyle);
        }
        public static Styles BuildTextBlockStyles(IServiceProvider serviceProvider) {
            var styles = new Styles();
            // Gives callers a standalone collection holding only this TextBlock style.
            PopulateTextBlockStyles(serviceProvider, styles);
            return styles;
        }
        public static Styles BuildStyles(IServiceProvider serviceProvider) {
            var styles = new Styles();
            // Same create-fill-return pattern, filling through px with the provider passed on
            // unchanged.
            px(serviceProvider, styles);
            return styles;
        }
    }
}
