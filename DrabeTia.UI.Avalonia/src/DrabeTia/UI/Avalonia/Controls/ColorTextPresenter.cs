/*
 * Draws the presenter's text with any text still being composed by an input method spliced in at
 * the caret, and gives the first occurrence of a chosen fragment its own foreground brush.
 * Measuring stores the available size, and layout creation later reads it as the width and height
 * limits. Until a measure has run, that size is zero, which the layout treats as unbounded. Font,
 * alignment, wrapping, line height and letter spacing all come from the base presenter's
 * properties.
 */
using System.Collections.Generic;
using System.Text;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Platform;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Input.TextInput;
using Avalonia.Layout;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Reactive;
using Avalonia.Utilities;
  
namespace DrabeTia.UI.Avalonia.Controls;
public class ColorTextPresenter:TextPresenter
{
    /// <summary>
    /// A null or empty fragment turns colouring off.
    /// </summary>
    public static readonly StyledProperty<string?> ColorTextProperty = AvaloniaProperty.Register<ColorTextPresenter, string?>(nameof(ColorText), defaultValue: null);

    public static readonly StyledProperty<IBrush?> DataForegroundBrushProperty = AvaloniaProperty.Register<ColorTextPresenter, IBrush?>(nameof(DataForegroundBrush));

    public string? ColorText
    {
        get => GetValue(ColorTextProperty);
        set => SetValue(ColorTextProperty, value);
    }

    public IBrush? DataForegroundBrush
    {
        get => GetValue(DataForegroundBrushProperty);
        set => SetValue(DataForegroundBrushProperty, value);
    }

    /// <summary>
    /// Holds the size from the latest measure pass. It starts as zero.
    /// </summary>
    private Size _constraint;

    protected override TextLayout CreateTextLayout()
    {
        var caretIndex = CaretIndex;
        var preeditText = PreeditText;
        var text = GetCombinedText(Text, caretIndex, preeditText);
        var defaultTypeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

        IReadOnlyList<ValueSpan<TextRunProperties>>? textStyleOverrides = null;

        if (!string.IsNullOrEmpty(ColorText))
        {
            // Only the first match is coloured. For text "abcabc" with fragment "bc", index is 1
            // and the span covers 1..2, while the second "bc" keeps the normal colour. This string
            // overload of IndexOf compares using the current culture.
            var index = text?.IndexOf(ColorText) ?? -1;
            var length = 0;
            if (index >= 0)
            {
                length = ColorText.Length;
            }

            if (length > 0 && index >= 0)
            {
                // The span repeats the default typeface and size, so only the brush differs from
                // the surrounding text.
                textStyleOverrides = new[]
                {
                    new ValueSpan<TextRunProperties>(index, length, new GenericTextRunProperties(defaultTypeface, FontSize, foregroundBrush: DataForegroundBrush))
                };
            }
        }

        return CreateTextLayoutInternal(_constraint, text, defaultTypeface, textStyleOverrides);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        _constraint = availableSize;
        return base.MeasureOverride(availableSize);
    }

    /// <summary>
    /// For text "hello", caret 2 and composed text "XY", the result is "heXYllo". The caret must
    /// lie within 0..text.Length or Substring throws.
    /// </summary>
    private static string? GetCombinedText(string? text, int caretIndex, string? preeditText)
    {
        if (string.IsNullOrEmpty(preeditText))
        {
            return text;
        }

        if (string.IsNullOrEmpty(text))
        {
            return preeditText;
        }

        var builder = new StringBuilder();
        builder.Append(text!.Substring(0, caretIndex));
        // The builder holds exactly caretIndex characters at this point, so this insert lands at
        // its end.
        builder.Insert(caretIndex, preeditText);
        builder.Append(text.Substring(caretIndex));

        return builder.ToString();
    }

    private TextLayout CreateTextLayoutInternal(
    Size constraint,
    string? text,
    Typeface typeface,
    IReadOnlyList<ValueSpan<TextRunProperties>>? textStyleOverrides)
    {
        var foreground = Foreground;

        var width = constraint.Width;

        // A zero limit means no limit, so text in a control that hasn't been measured yet is not
        // wrapped or clipped.
        if (MathUtilities.IsZero(width))
        {
            width = double.PositiveInfinity;
        }

        var height = constraint.Height;

        if (MathUtilities.IsZero(height))
        {
            height = double.PositiveInfinity;
        }

        var fontSize = FontSize;
        var textAlignment = TextAlignment;
        var textWrapping = TextWrapping;
        var maxWidth = width;
        var maxHeight = height;

        return new TextLayout(text, typeface, fontSize, foreground, textAlignment, textWrapping,
            flowDirection: FlowDirection, maxWidth: maxWidth, maxHeight: maxHeight, lineHeight: LineHeight, letterSpacing: LetterSpacing,
            textStyleOverrides: textStyleOverrides);
    }
}
