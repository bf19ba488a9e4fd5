/*
 * Renders Text with the first occurrence of ColorText painted in DataForegroundBrush.
 * MeasureOverride stores the available size, and CreateFormattedText then builds the text with
 * that constraint and adds one colour span. For example, Text "Price: 42" with ColorText "42"
 * gives a span starting at 7 with length 2.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Utilities;
using System;
using System.Runtime.CompilerServices;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 部分文字可以改变颜色
    /// </summary>
    public class ColorTextPresenter : TextPresenter
    {
        /// <summary>
        /// 颜色文本
        /// </summary>
        public static readonly StyledProperty<string> ColorTextProperty =
            AvaloniaProperty.Register<ColorTextPresenter, string>("ColorText");

        /// <summary>
        /// 颜色文本颜色
        /// </summary>
        public static readonly StyledProperty<IBrush> DataForegroundBrushProperty =
            AvaloniaProperty.Register<ColorTextPresenter, IBrush>("DataForegroundBrush");

        public string ColorText
        {
            get { return GetValue(ColorTextProperty); }
            set { SetValue(ColorTextProperty, value); }
        }

        public IBrush DataForegroundBrush
        {
            get { return GetValue(DataForegroundBrushProperty); }
            set { SetValue(DataForegroundBrushProperty, value); }
        }

        /// <summary>
        /// Last size passed to measure; before the first measure it is the default Size.
        /// </summary>
        private Size _constraint;

        protected override FormattedText CreateFormattedText()
        {
            var text = Text;
            var content = ColorText;
            var formatted = CreateFormattedTextInternal(_constraint, text);
            if (!string.IsNullOrEmpty(ColorText))
            {
                // A null Text gives -1, and only the first match is coloured.
                var startIndex = text?.IndexOf(content) ?? -1;
                var length = 0;
                if (startIndex >= 0)
                {
                    length = content.Length;
                }
                // When ColorText is absent from Text, no span is set and the text keeps its normal
                // foreground.
                if (length > 0 && startIndex >= 0)
                {
                    // Replaces any spans with this single one.
                    formatted.Spans = new[]
                    {
                        new FormattedTextStyleSpan(startIndex, length,DataForegroundBrush)
                    };
                }
            }

            return formatted;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Stored before calling the base so that text the base creates during measuring uses
            // this constraint.
            _constraint = availableSize;
            return base.MeasureOverride(availableSize);
        }
        private FormattedText CreateFormattedTextInternal(Size constraint, string text)
        {
            // Null Text is laid out as an empty string.
            return new FormattedText
            {
                Constraint = constraint,
                Typeface = new Typeface(FontFamily, FontStyle, FontWeight),
                FontSize = FontSize,
                Text = text ?? string.Empty,
                TextAlignment = TextAlignment,
                TextWrapping = TextWrapping,
            };
        }
    }
}
