/*
 * Provides a text block that keeps the full text in OriginalText and, on each measure, writes into
 * Text either that string or the longest prefix that fits with a trailing ellipsis, using a
 * separate text block to measure widths. When ShowTip is set, pointer enter and leave ask the
 * nearest ancestor implementing IToolTipCanvas to show the full text or to hide it.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

namespace DrabeTia.UI.Avalonia.Controls
{
    public interface IToolTipCanvas
    {
        void ShowTip(string text);
        void HideTip();

        public static IToolTipCanvas? GetCanvas(IControl control)
        {
            // Walks up the Parent links until a control implements the interface or the chain
            // ends, and returns null at the top.
            if (control is IToolTipCanvas || control == null) return control as IToolTipCanvas;
            return GetCanvas(control.Parent);
        }
    }

    public class TrimTextBlock : TextBlock
    {
        public static readonly StyledProperty<string> OriginalTextProperty =
               AvaloniaProperty.Register<TrimTextBlock, string>(nameof(OriginalText));

        private double maxWidth;

        private readonly TextBlock measureTextBlock;

        public string OriginalText { get => GetValue(OriginalTextProperty); set => SetValue(OriginalTextProperty, value); }

        public bool ShowTip { get; set; }

        public TrimTextBlock()
        {
            this.PropertyChanged += PrivotecTextBlock_PropertyChanged;
            measureTextBlock = new TextBlock
            {
                FontSize = this.FontSize,
                FontFamily = this.FontFamily,
            };
        }
        protected override void OnPointerLeave(PointerEventArgs e)
        {
            if (ShowTip)
                IToolTipCanvas.GetCanvas(this)?.HideTip();
            base.OnPointerLeave(e);
        }
        protected override void OnPointerEnter(PointerEventArgs e)
        {
            if (ShowTip)
                IToolTipCanvas.GetCanvas(this)?.ShowTip(OriginalText);
            base.OnPointerEnter(e);
        }

        private void PrivotecTextBlock_PropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property.Name.Equals(OriginalTextProperty.Name))
            {
                // Caches the full text's natural width so each measure pass can compare it with
                // the width on offer without measuring it again.
                maxWidth = MeasureText((string)e.NewValue);
                MeasureOverride(new Size(Bounds.Width, Bounds.Height));
            }
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            var white = MeasureText("...");

            // Example: with 50 units available and a cached width of 80, prefixes are tried from
            // one character shorter down to the empty string, and the first whose width plus the
            // ellipsis width stays under 50 is used; if none fits, Text keeps its previous value.
            if (maxWidth > availableSize.Width)
            {
                for (int i = OriginalText.Length - 1; i >= 0; i--)
                {
                    string str = OriginalText.Substring(0, i);
                    if (MeasureText(str) + white < availableSize.Width)
                    {
                        Text = str + "...";
                        break;
                    }
                }
            }
            else
            {
                Text = OriginalText;
            }
            return base.MeasureOverride(availableSize);
        }

        private double MeasureText(string text)
        {
            measureTextBlock.Text = text;
            // Measuring against an unbounded size gives the text's natural width.
            measureTextBlock.Measure(new Size(double.MaxValue, double.MaxValue));
            return measureTextBlock.DesiredSize.Width;
        }
    }
}
