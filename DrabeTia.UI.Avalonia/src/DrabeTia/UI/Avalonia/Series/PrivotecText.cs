/*
 * Text-drawing control: all rendering is handed to one TextSeries child, added as both a visual
 * and a logical child at construction. The control holds eight styled properties for text, brush,
 * padding, font size, alignment, style and weight, and the child reads them from this control each
 * time it renders. A property-changed handler matches the changed property by name and asks the
 * child to redraw for any of those eight; changes to other properties, such as bounds, are not
 * handled here.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Thickness = Avalonia.Thickness;

namespace DrabeTia.UI.Avalonia.Series
{
    public class PrivotecText : Control
    {
        /// <summary>
        /// Single child created in the constructor and never replaced; it keeps a reference back to
        /// this control to read its property values.
        /// </summary>
        private readonly TextSeries _watchListSeries;

        #region ??? Property
        /// <summary>
        /// ??????
        /// </summary>
        public static readonly StyledProperty<string> TextProperty = AvaloniaProperty.Register<PrivotecText, string>("Text");

        /// <summary>
        /// ?????
        /// </summary>
        public string Text
        {
            // Null until set, since the registration has no default; the child passes it straight
            // to its formatted text.
            get => GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// ????????
        /// </summary>
        public static readonly StyledProperty<IBrush> ForegroundProperty = AvaloniaProperty.Register<PrivotecText, IBrush>("Foreground", Brushes.White);

        /// <summary>
        /// ?????
        /// </summary>
        public IBrush Foreground
        {
            // Defaults to white; the child uses this brush when drawing the text.
            get => GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        /// <summary>
        /// ???????
        /// </summary>
        public static readonly StyledProperty<Thickness> PaddingProperty = AvaloniaProperty.Register<PrivotecText, Thickness>("Padding");

        /// <summary>
        /// ????????
        /// </summary>
        public Thickness Padding
        {
            // Shrinks the drawing area on each side and offsets the text start point; the default
            // Thickness is zero on all sides.
            get => GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        /// <summary>
        /// ????????????
        /// </summary>
        public static readonly StyledProperty<double> FontSizeProperty = AvaloniaProperty.Register<PrivotecText, double>("FontSize", 14.0);

        /// <summary>
        /// ???????д??С
        /// </summary>
        public double FontSize
        {
            // Defaults to 14.0 and is copied into the formatted text on each render.
            get => GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// ???????????
        /// </summary>
        public static readonly StyledProperty<HorizontalAlignment> HorizontalContentAlignmentProperty = AvaloniaProperty.Register<PrivotecText, HorizontalAlignment>("HorizontalContentAlignment", HorizontalAlignment.Left);

        /// <summary>
        /// ?????????
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            // Defaults to Left; Stretch is drawn the same as Left.
            get => GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        /// <summary>
        /// ???????????
        /// </summary>
        public static readonly StyledProperty<VerticalAlignment> VerticalContentAlignmentProperty = AvaloniaProperty.Register<PrivotecText, VerticalAlignment>("VerticalContentAlignment", VerticalAlignment.Top);

        /// <summary>
        /// ?????????
        /// </summary>
        public VerticalAlignment VerticalContentAlignment
        {
            // Defaults to Top; Stretch is drawn the same as Top.
            get => GetValue(VerticalContentAlignmentProperty);
            set => SetValue(VerticalContentAlignmentProperty, value);
        }

        /// <summary>
        /// ???????
        /// </summary>
        public static readonly StyledProperty<FontStyle> FontStyleProperty = AvaloniaProperty.Register<PrivotecText, FontStyle>("FontStyle");

        /// <summary>
        /// ???????
        /// </summary>
        public FontStyle FontStyle
        {
            // Combined with FontWeight and the default font family to build the typeface on each
            // render.
            get => GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        /// <summary>
        /// ???????
        /// </summary>
        public static readonly StyledProperty<FontWeight> FontWeightProperty = AvaloniaProperty.Register<PrivotecText, FontWeight>("FontWeight", FontWeight.Normal);

        /// <summary>
        /// ???????
        /// </summary>
        public FontWeight FontWeight
        {
            get => GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }
        #endregion
        #region ????
        public PrivotecText()
        {
            // The child is created before the handler is attached, so Plot always has a target
            // when a change arrives.
            _watchListSeries = new TextSeries(this);
            VisualChildren.Add(_watchListSeries);
            LogicalChildren.Add(_watchListSeries);
            // Subscribing to this instance's own PropertyChanged event catches changes made from
            // code, styles or bindings.
            PropertyChanged += PrivotecText_PropertyChanged;
        }

        private void PrivotecText_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Matching is by the registered name string, so a property registered under a
            // different name would no longer trigger a redraw.
            switch (e.Property.Name)
            {
                case "Text":
                case "Foreground":
                case "FontWeight":
                case "Padding":
                case "FontSize":
                case "HorizontalContentAlignment":
                case "VerticalContentAlignment":
                case "FontStyle":
                    // Plot only invalidates the child; the actual drawing happens on its next
                    // render pass.
                    _watchListSeries.Plot();
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
