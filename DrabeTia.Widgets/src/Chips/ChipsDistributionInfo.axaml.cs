/*
 * Shows one day's holding-cost snapshot from `Data` as text rows plus a bar: the full 170-pixel
 * bar stands for the 90% cost range, and a gold segment marks where the 70% range falls inside it.
 * Changes to `Data` and to visibility both call `UpdateDisplay`, but only while the panel is
 * visible, so a hidden panel does no work and is redrawn when shown. `UpdateDisplay` writes the
 * texts first, then measures the two 70% labels to place them above the segment. Data that is
 * missing or not valid goes to `InvalidDisplay`, which puts placeholders everywhere.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Privotec.Core.Protocols;
using DrabeTia.Util.Extensions;
using ReactiveUI;

namespace DrabeTia.Widgets.Chips
{
    internal partial class ChipsDistributionInfo : UserControl
    {
        /// <summary>
        /// Pixel width of the grey bar in the markup; every x position computed below is an offset
        /// within it.
        /// </summary>
        private readonly double _drawWidth = 170;
        private readonly TextBlock _dateTime;
        private readonly TextBlock _closeProfit;
        private readonly TextBlock _averageCost;
        private readonly TextBlock _percent90Focus;
        private readonly TextBlock _percent70Focus;
        private readonly TextBlock _min70;
        private readonly TextBlock _max70;
        private readonly Avalonia.Controls.Shapes.Rectangle _rect70;
        private readonly Avalonia.Controls.Shapes.Rectangle _leftLine;
        private readonly Avalonia.Controls.Shapes.Rectangle _rightLine;
        private readonly TextBlock _coincide;
        private readonly TextBlock _min90;
        private readonly TextBlock _max90;
        internal static readonly StyledProperty<ChipsDistributionData> DataProperty = AvaloniaProperty.Register<ChipsDistributionInfo, ChipsDistributionData>(nameof(Data));

        public ChipsDistributionInfo()
        {
            this.InitializeComponent();
            // The observables belong to this instance; the sender check keeps each panel
            // reacting only to its own property.
            this.GetPropertyChangedObservable(DataProperty).Subscribe(arg =>
            {
                if (arg.Sender == this && IsVisible)
                {
                    UpdateDisplay();
                }
            });
            this.GetPropertyChangedObservable(IsVisibleProperty).Subscribe(arg =>
            {
                if (arg.Sender == this && IsVisible)
                {
                    UpdateDisplay();
                }
            });
            this._dateTime = this.FindControl<TextBlock>("dateTime")!;
            this._closeProfit = this.FindControl<TextBlock>("closeProfit")!;
            this._averageCost = this.FindControl<TextBlock>("averageCost")!;
            this._percent90Focus = this.FindControl<TextBlock>("percent90Focus")!;
            this._percent70Focus = this.FindControl<TextBlock>("percent70Focus")!;
            this._min70 = this.FindControl<TextBlock>("min70")!;
            this._max70 = this.FindControl<TextBlock>("max70")!;
            this._min90 = this.FindControl<TextBlock>("min90")!;
            this._max90 = this.FindControl<TextBlock>("max90")!;
            this._rect70 = this.FindControl<Avalonia.Controls.Shapes.Rectangle>("rect_70")!;
            this._leftLine = this.FindControl<Avalonia.Controls.Shapes.Rectangle>("left_line")!;
            this._rightLine = this.FindControl<Avalonia.Controls.Shapes.Rectangle>("right_line")!;
            this._coincide = this.FindControl<TextBlock>("coincide")!;
        }

        internal ChipsDistributionData Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// Called after the close button hides the panel, so the owner can react.
        /// </summary>
        public System.Action? Hiden { get; set; } = null;
        /// <summary>
        /// Number of decimals for prices; for example 2 gives the format "F2".
        /// </summary>
        public int PricePrecision { get; set; } = 2;

        /// <summary>关闭控件</summary>
        private void CloseFloat(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            this.IsVisible = false;
            this.Hiden?.Invoke();
        }

        public void UpdateDisplay()
        {
            try
            {
                if (this.Data == null || !this.Data.IsValid)
                {
                    this.InvalidDisplay();
                    return;
                }

                // Minute data also shows the time of day; otherwise only the date is shown.
                this._dateTime.Text = this.Data.DateTime.ToString(this.Data.IsMinutes ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd");
                this._closeProfit.Text = this.Data.CloseProfit.ToString("P2");
                this._averageCost.Text = this.Data.AverageCost.ToString($"F{this.PricePrecision}");
                // The spread is divided by the sum of the range ends, e.g. 90% range 10 to 20
                // gives (20-10)/(20+10) = 33.33%.
                this._percent90Focus.Text = "集中度" + ((this.Data.Percent90.high - this.Data.Percent90.low) / (this.Data.Percent90.high + this.Data.Percent90.low)).ToString("P2");
                this._percent70Focus.Text = "集中度" + ((this.Data.Percent70.high - this.Data.Percent70.low) / (this.Data.Percent70.high + this.Data.Percent70.low)).ToString("P2");
                this._min70.Text = this.Data.Percent70.low.ToString($"F{this.PricePrecision}");
                this._max70.Text = this.Data.Percent70.high.ToString($"F{this.PricePrecision}");
                this._min90.Text = this.Data.Percent90.low.ToString($"F{this.PricePrecision}");
                this._max90.Text = this.Data.Percent90.high.ToString($"F{this.PricePrecision}");

                // Each 70% end is mapped linearly onto the bar, e.g. 90% range 10 to 20 and 70%
                // range 12 to 18 give left_x = round(2/10*170) = 34 and right_x = round(8/10*170)
                // = 136.
                double left_x = Math.Round((this.Data.Percent70.low - this.Data.Percent90.low) / (this.Data.Percent90.high - this.Data.Percent90.low) * this._drawWidth);
                double right_x = Math.Round((this.Data.Percent70.high - this.Data.Percent90.low) / (this.Data.Percent90.high - this.Data.Percent90.low) * this._drawWidth);

                // Measured after the texts are set above, since the width depends on the new text.
                double textWidth1 = GetTextWidth(this._min70);
                double textWidth2 = GetTextWidth(this._max70);
                // The two labels collide if they can't fit between the ends with a 4-pixel gap,
                // e.g. ends 80 and 100 with 30-pixel labels: 80+30+4 = 114 > 70.
                if (left_x + textWidth1 + 4 > right_x - textWidth2)
                {
                    // On a collision both labels are centred on the segment, 2 pixels either side:
                    // centre 90 gives lm = 58 and rm = 122.
                    double center = (left_x + right_x) / 2;
                    double lm = center - textWidth1 - 2;
                    double rm = center + textWidth2 + 2;
                    if (lm < 0)
                    {
                        // Pushes the pair right until it starts at 0, e.g. ends 0 and 10 with
                        // 30-pixel labels: lm = -27, rm = 37, which becomes lm = 0, rm = 64.
                        rm -= lm;
                        lm = 0;
                    }
                    else if (rm > this._drawWidth)
                    {
                        // Pins the pair to the right end of the bar, and the min label sits left
                        // of the max label with the 4-pixel gap.
                        rm = this._drawWidth;
                        lm = rm - textWidth2 - textWidth1 - 4;
                    }
                    this._min70.Margin = new Thickness(lm, 0, 0, 0);
                    // `max70` is right-aligned, so its position is given as a right margin.
                    this._max70.Margin = new Thickness(0, 0, this._drawWidth - rm, 0);
                }
                else
                {
                    this._min70.Margin = new Thickness(left_x, 0, 0, 0);
                    this._max70.Margin = new Thickness(0, 0, this._drawWidth - right_x, 0);
                }
                this._rect70.Width = right_x - left_x;
                this._rect70.Margin = new Thickness(left_x, 0, 0, 0);
                this._leftLine.Margin = new Thickness(left_x, -3, 0, 0);
                // The line is 1 pixel wide, so starting it at right_x - 1 puts it on the segment's
                // last pixel.
                this._rightLine.Margin = new Thickness(right_x - 1, -3, 0, 0);
                // The ratio is the 70% width over the 90% width, e.g. 6/10 = 60%. The prefix word
                // is added only when the segment is wider than 75 pixels. The markup binds the
                // label's container to `rect_70`'s size and margin, so the label stays centred on
                // the segment.
                this._coincide.Text = ((right_x - left_x) > 75 ? "重合度" : "") + ((this.Data.Percent70.high - this.Data.Percent70.low) / (this.Data.Percent90.high - this.Data.Percent90.low)).ToString("P2");
            }
            catch (Exception ex)
            {
                // On failure the panel keeps whatever texts and positions were already set.
                Logger.Warning("ChipsDistributionInfo update display fail" + ex.GetMessageAndStackTrace(), true);
            }
        }

        public void InvalidDisplay()
        {
            // A dataset that exists but is not valid still shows its date.
            this._dateTime.Text = this.Data?.DateTime.ToString(this.Data.IsMinutes ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd") ?? "--";
            this._closeProfit.Text = "--";
            this._averageCost.Text = "--";
            this._percent90Focus.Text = "集中度--";
            this._percent70Focus.Text = "集中度--";
            this._min70.Text = "--";
            this._max70.Text = "--";
            this._min90.Text = "--";
            this._max90.Text = "--";
            this._coincide.Text = "重合度--";
            this._rect70.Width = 0;
            this._rect70.Margin = new Thickness(0);
            this._leftLine.Margin = new Thickness(0, -3, 0, 0);
            this._rightLine.Margin = new Thickness(0, -3, 0, 0);
            // Gives both 70% labels the same margin as `max90`, which this code never changes, so
            // they go back to the position set in the markup.
            this._min70.Margin = this._max90.Margin;
            this._max70.Margin = this._max90.Margin;
        }

        /// <summary>
        /// Uses the block's text and font size with the default font family, and returns 0 for a
        /// missing block.
        /// </summary>
        private double GetTextWidth(TextBlock text)
        {
            if (text != null)
            {
                FormattedText ft = new FormattedText(
                    text.Text,
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface("FontFamily.Default", FontStyle.Normal, FontWeight.Normal, FontStretch.Normal),
                    text.FontSize,
                    null)
                {
                    TextAlignment = text.TextAlignment,
                };
                return ft.Width;
            }
            else return 0;
        }
    }
}
