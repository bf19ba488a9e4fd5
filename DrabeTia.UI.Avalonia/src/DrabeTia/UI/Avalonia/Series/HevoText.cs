/*
 * Draws one configurable string of text inside a control's bounds. PrivotecText holds the eight
 * display settings and owns a single TextSeries child. Any change to one of those settings calls
 * Plot on the child, which requests a visual invalidation so that Render runs again. Render keeps
 * no copy of the settings and reads each one from the parent at draw time. It works out the
 * printable area as the bounds minus the padding, maps horizontal placement onto the text's own
 * alignment, and places the text vertically by moving its origin.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Series
{
    using global::Avalonia.Controls;
    using global::Avalonia.Threading;

    public class PrivotecText : Control
    {
        /// <summary>
        /// The only drawing child. It is created once in the constructor and never replaced, so
        /// every redraw goes through this instance.
        /// </summary>
        readonly TextSeries _watchListSeries = null;

        public PrivotecText()
        {
            _watchListSeries = new TextSeries(this);
            // Adding the child to VisualChildren is what makes it part of rendering, so that its
            // Render override is called for this control.
            VisualChildren.Add(_watchListSeries);
            LogicalChildren.Add(_watchListSeries);

            // The control listens to its own property changes, so setting any of the properties
            // below through SetValue, styles or bindings reaches the handler.
            PropertyChanged += PrivotecText_PropertyChanged;
        }

        /// <summary>
        /// The default is null, so a fresh control holds no text until Text is set; Render draws
        /// null as an empty string.
        /// </summary>
        public static readonly StyledProperty<string> TextProperty = AvaloniaProperty.Register<PrivotecText, string>(nameof(Text), defaultValue: null, inherits: false, coerce: null);
        public string Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly StyledProperty<IBrush> ForegroundProperty = AvaloniaProperty.Register<PrivotecText, IBrush>(nameof(Foreground), Brushes.White);
        public IBrush Foreground
        {
            get { return GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>
        /// The default Thickness is zero on every side, so without padding the printable area
        /// equals the full bounds.
        /// </summary>
        public static readonly StyledProperty<Thickness> PaddingProperty = AvaloniaProperty.Register<PrivotecText, Thickness>(nameof(Padding), default, inherits: false, coerce: null);
        public Thickness Padding
        {
            get { return GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// The font size defaults to 14 device-independent units.
        /// </summary>
        public static readonly StyledProperty<double> FontSizeProperty = AvaloniaProperty.Register<PrivotecText, double>(nameof(FontSize), 14, inherits: false, coerce: null);
        public double FontSize
        {
            get { return GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly StyledProperty<HorizontalAlignment> HorizontalContentAlignmentProperty = AvaloniaProperty.Register<PrivotecText, HorizontalAlignment>(nameof(HorizontalContentAlignment), HorizontalAlignment.Left);
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public static readonly StyledProperty<VerticalAlignment> VerticalContentAlignmentProperty = AvaloniaProperty.Register<PrivotecText, VerticalAlignment>(nameof(VerticalContentAlignment), VerticalAlignment.Top);
        public VerticalAlignment VerticalContentAlignment
        {
            get { return GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        public static readonly StyledProperty<FontStyle> FontStyleProperty = AvaloniaProperty.Register<PrivotecText, FontStyle>(nameof(FontStyle), FontStyle.Normal);
        public FontStyle FontStyle
        {
            get { return GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public static readonly StyledProperty<FontWeight> FontWeightProperty = AvaloniaProperty.Register<PrivotecText, FontWeight>(nameof(FontWeight), FontWeight.Normal);
        public FontWeight FontWeight
        {
            get { return GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// Properties are matched by their name string rather than by property identity. Changes to
        /// anything else, such as Bounds, do not trigger a redraw from this handler.
        /// </summary>
        private void PrivotecText_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            switch (e.Property.Name)
            {
                case nameof(Text):
                case nameof(Foreground):
                case nameof(Padding):
                case nameof(FontSize):
                case nameof(HorizontalContentAlignment):
                case nameof(VerticalContentAlignment):
                case nameof(FontStyle):
                case nameof(FontWeight):
                    _watchListSeries.Plot();
                    break;
            }
        }
    }

    /// <summary>
    /// The only state is the parent reference. Every size, brush and alignment is read from the
    /// parent each time Render runs.
    /// </summary>
    internal class TextSeries : global::Avalonia.Visual
    {
        readonly PrivotecText _parent = null;

        public TextSeries(PrivotecText watchListControl)
        {
            _parent = watchListControl;
        }

        public override void Render(DrawingContext context)
        {
            // For example, a width of 200 with left and right padding of 10 each gives printW 180.
            // Padding wider than the bounds makes the value negative, which is clamped to 0 when
            // MaxTextWidth is set.
            double printW = _parent.Bounds.Width - _parent.Padding.Left - _parent.Padding.Right;
            double printH = _parent.Bounds.Height - _parent.Padding.Top - _parent.Padding.Bottom;

            TextAlignment textAlignment;
            // Stretch and any value not listed fall back to left alignment.
            switch (_parent.HorizontalContentAlignment)
            {
                case global::Avalonia.Layout.HorizontalAlignment.Center:
                    textAlignment = global::Avalonia.Media.TextAlignment.Center;
                    break;
                case global::Avalonia.Layout.HorizontalAlignment.Right:
                    textAlignment = global::Avalonia.Media.TextAlignment.Right;
                    break;
                case global::Avalonia.Layout.HorizontalAlignment.Left:
                case global::Avalonia.Layout.HorizontalAlignment.Stretch:
                default:
                    textAlignment = global::Avalonia.Media.TextAlignment.Left;
                    break;
            }

            // Culture and flow direction are fixed as invariant and left-to-right. The width and
            // height limits wrap and cut the text to the printable area, and a negative size
            // becomes 0.
            var formattedText = new FormattedText(
                _parent.Text ?? string.Empty,
                System.Globalization.CultureInfo.InvariantCulture,
                global::Avalonia.Media.FlowDirection.LeftToRight,
                new Typeface(_parent.FindResource(FontKeys.DefaultFamily) as FontFamily ?? FontFamily.Default, _parent.FontStyle, _parent.FontWeight, FontStretch.Normal),
                _parent.FontSize,
                _parent.Foreground)
            {
                TextAlignment = textAlignment,
                MaxTextWidth = (printW > 0 ? printW : 0),
                MaxTextHeight = printH > 0 ? printH : 0
            };
            // Avalonia 11 drops a line taller than the height limit (a 14-px CJK line, 20.3 px, in a
            // 20-px row showed nothing), so a text whose first line does not fit keeps that line.
            if (formattedText.Height == 0) { formattedText.MaxTextHeight = double.PositiveInfinity; formattedText.MaxLineCount = 1; }

            // y is the top edge of the drawn text, measured from the top of the control.
            double y = 0;

            switch (_parent.VerticalContentAlignment)
            {
                case global::Avalonia.Layout.VerticalAlignment.Center:
                    // With printH 100 and a text height of 20, this gives y = 40 plus the top padding.
                    y = _parent.Padding.Top + (printH - formattedText.Height) / 2;
                    break;
                case global::Avalonia.Layout.VerticalAlignment.Bottom:
                    // y is still 0 at this point, so with printH 100 and a text height of 20, y
                    // becomes 80 plus the top padding.
                    y += _parent.Padding.Top + printH - formattedText.Height;
                    break;
                case global::Avalonia.Layout.VerticalAlignment.Top:
                case global::Avalonia.Layout.VerticalAlignment.Stretch:
                default:
                    // With Padding.Top of 5, the text starts 5 units below the top edge.
                    y = _parent.Padding.Top;
                    break;
            }

            // The horizontal origin is always the left padding. Within the printW width, the
            // TextAlignment set above positions each line.
            Point origin = new Point(_parent.Padding.Left, y);

            context.DrawText(
                formattedText,
                origin);
        }

        /// <summary>
        /// Called by the parent on each setting change. It only schedules a redraw, and the drawing
        /// itself happens later in Render.
        /// </summary>
        public void Plot()
        {
            BeginInvoke(InvalidateVisual);
        }

        private void BeginInvoke(Action action)
        {
            // Off the UI thread, the action is queued at Loaded priority rather than run at once.
            if (!Dispatcher.UIThread.CheckAccess())
            {
                Dispatcher.UIThread.InvokeAsync(action, DispatcherPriority.Loaded);
            }
            else
            {
                action?.Invoke();
            }
        }
    }
}
