/*
 * Shows a floating summary of one chip distribution sample: the date, close profit, average cost,
 * the 70% and 90% price bands, and a bar that places the 70% band inside the 90% band. Changes to
 * Data or to visibility both call UpdateDisplay, but only while the control is visible.
 * UpdateDisplay falls back to InvalidDisplay when Data is missing or not valid. The named parts
 * are looked up once in the constructor and are rewritten on each refresh, so the XAML must define
 * every one of those names.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using DrabeTia.Glue;
using DrabeTia.Util.Extensions;
using ReactiveUI;

namespace DrabeTia.Widgets.Chips
{
    using Protocols = Privotec.Core.Protocols;
    using Types = Privotec.Core.DataModel.Types;
    partial class ChipsDistributionInfo :  UserControl
    {
        /// <summary>
        /// Styled property behind Data; its static Changed stream drives refreshes for every
        /// instance, which is why the subscriptions below filter by sender.
        /// </summary>
        internal static readonly StyledProperty<ChipsDistributionData> DataProperty =
            AvaloniaProperty.Register<ChipsDistributionInfo, ChipsDistributionData>(nameof(Data));

        internal ChipsDistributionData Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// Callback run after the user closes the float, once the control is already hidden.
        /// </summary>
        public Action Hiden { get; set; }

        /// <summary>
        /// Number of decimals used for every price text, applied through an "F{n}" format string.
        /// </summary>
        public int PricePrecision { get; set; } = 2;

        /// <summary>
        /// Pixel width of the band bar; the 90% band maps onto 0.._drawWidth, and label margins are
        /// measured against this width.
        /// </summary>
        private readonly double _drawWidth = 170;

        private readonly TextBlock _dateTime;
        private readonly TextBlock _closeProfit;
        private readonly TextBlock _averageCost;
        private readonly TextBlock _percent90Focus;
        private readonly TextBlock _percent70Focus;
        private readonly TextBlock _min70;
        private readonly TextBlock _max70;
        private readonly TextBlock _min90;
        private readonly TextBlock _max90;
        private readonly Rectangle _rect70;
        private readonly Rectangle _leftLine;
        private readonly Rectangle _rightLine;
        private readonly TextBlock _coincide;

        public ChipsDistributionInfo()
        {
            this.InitializeComponent();
            // Changed on a StyledProperty is static and fires for all instances, so Sender is
            // compared with this; hidden controls skip the work, and the visibility subscription
            // below catches up when they are shown.
            DataProperty.Changed.Subscribe(arg =>
            {
                if (arg.Sender == this && IsVisible)
                {
                    UpdateDisplay();
                }
            });
            IsVisibleProperty.Changed.Subscribe(arg =>
            {
                if (arg.Sender == this && IsVisible)
                {
                    UpdateDisplay();
                }
            });

            _dateTime = this.FindControl<TextBlock>("dateTime");
            _closeProfit = this.FindControl<TextBlock>("closeProfit");
            _averageCost = this.FindControl<TextBlock>("averageCost");
            _percent90Focus = this.FindControl<TextBlock>("percent90Focus");
            _percent70Focus = this.FindControl<TextBlock>("percent70Focus");
            _min70 = this.FindControl<TextBlock>("min70");
            _max70 = this.FindControl<TextBlock>("max70");
            _min90 = this.FindControl<TextBlock>("min90");
            _max90 = this.FindControl<TextBlock>("max90");
            _rect70 = this.FindControl<Rectangle>("rect_70");
            _leftLine = this.FindControl<Rectangle>("left_line");
            _rightLine = this.FindControl<Rectangle>("right_line");
            _coincide = this.FindControl<TextBlock>("coincide");
        }

        void CloseFloat(object sender, RoutedEventArgs e)
        {
            // Hiding first means the IsVisible subscription sees a hidden control and does not
            // redraw.
            IsVisible = false;
            Hiden?.Invoke();
        }

        public void UpdateDisplay()
        {
            try
            {
                // The property pattern also catches null Data, so the code below can read Data
                // freely.
                if (Data is not {IsValid: true})
                {
                    InvalidDisplay();
                    return;
                }

                _dateTime.Text = Data.DateTime.ToString(Data.IsMinutes ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd");
                _closeProfit.Text = Data.CloseProfit.ToString("P2");
                _averageCost.Text = Data.AverageCost.ToString($"F{PricePrecision}");
                // Focus is (max - min) / (max + min) of the band; for a 90% band of 9..11 that is
                // 2 / 20 = 10.00%.
                _percent90Focus.Text = "集中度" +
                                       ((Data.Percent90.Item2 - Data.Percent90.Item1) /
                                        (Data.Percent90.Item2 + Data.Percent90.Item1)).ToString("P2");
                _percent70Focus.Text = "集中度" +
                                       ((Data.Percent70.Item2 - Data.Percent70.Item1) /
                                        (Data.Percent70.Item2 + Data.Percent70.Item1)).ToString("P2");
                _min70.Text = Data.Percent70.Item1.ToString($"F{PricePrecision}");
                _max70.Text = Data.Percent70.Item2.ToString($"F{PricePrecision}");
                _min90.Text = Data.Percent90.Item1.ToString($"F{PricePrecision}");
                _max90.Text = Data.Percent90.Item2.ToString($"F{PricePrecision}");

                // Maps the 70% band ends into bar pixels relative to the 90% band. For 90% = 9..11
                // and 70% = 9.5..10.5, left = 0.25 * 170 = 42.5, which Math.Round's default
                // to-even rounding makes 42, and right = 127.5, which becomes 128.
                double left = Math.Round((Data.Percent70.Item1 - Data.Percent90.Item1) /
                                         (Data.Percent90.Item2 - Data.Percent90.Item1) * _drawWidth);
                double right = Math.Round((Data.Percent70.Item2 - Data.Percent90.Item1) /
                                          (Data.Percent90.Item2 - Data.Percent90.Item1) * _drawWidth);
                double leftTextWidth = GetTextWidth(_min70);
                double rightTextWidth = GetTextWidth(_max70);

                // The labels overlap when the left label's end plus a 4 px gap passes the right
                // label's start; they are then centred as a pair on the bar's midpoint, 2 px apart
                // on each side.
                if (left + leftTextWidth + 4 > right - rightTextWidth)
                {
                    double center = (left + right) / 2;
                    double mL = center - leftTextWidth - 2;
                    double mR = center + rightTextWidth + 2;

                    // Worked case: left = 10, right = 20, both texts 30 wide gives center 15, mL =
                    // -17, mR = 47; the pair is shifted right by 17 to mL = 0, mR = 64, keeping
                    // their 64 px total span.
                    if (mL < 0)
                    {
                        mR -= mL;
                        mL = 0;
                    }
                    else if (mR > _drawWidth)
                    {
                        mR = _drawWidth;
                        mL = mR - rightTextWidth - leftTextWidth - 4;
                    }

                    _min70.Margin = new Thickness(mL, 0, 0, 0);
                    // The right label is placed by a right margin, so its distance is taken from
                    // the _drawWidth edge.
                    _max70.Margin = new Thickness(0, 0, _drawWidth - mR, 0);
                }
                else
                {
                    _min70.Margin = new Thickness(left, 0, 0, 0);
                    _max70.Margin = new Thickness(0, 0, _drawWidth - right, 0);
                }

                _rect70.Width = right - left;
                _rect70.Margin = new Thickness(left, 0, 0, 0);

                _leftLine.Margin = new Thickness(left, -3, 0, 0);
                // The right marker sits one pixel left of the band end, and both markers are
                // lifted 3 px above the bar.
                _rightLine.Margin = new Thickness(right - 1, -3, 0, 0);
                // Overlap is the 70% width over the 90% width; the text prefix is only shown when
                // the bar is wider than 75 px.
                _coincide.Text = ((right - left > 75.0d ? "重合度" : "") +
                                  ((Data.Percent70.Item2 - Data.Percent70.Item1) /
                                   (Data.Percent90.Item2 - Data.Percent90.Item1)).ToString("P2"));
            }
            catch (Exception ex)
            {
                // Any failure in formatting or layout is logged with its stack trace and leaves
                // whatever texts were already set.
                Protocols.Logger.Warning("ChipsDistributionInfo update display fail" + ex.GetMessageAndStackTrace(),
                    true);
            }
        }

        public void InvalidDisplay()
        {
            // The date is still shown when Data exists but is not valid; only a null Data gives
            // "--".
            _dateTime.Text = Data?.DateTime.ToString(Data.IsMinutes ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd") ?? "--";
            _closeProfit.Text = "--";
            _averageCost.Text = "--";
            _percent90Focus.Text = "集中度--";
            _percent70Focus.Text = "集中度--";
            _min70.Text = "--";
            _max70.Text = "--";
            _min90.Text = "--";
            _max90.Text = "--";
            _coincide.Text = "重合度--";
            _rect70.Width = 0;
            _rect70.Margin = new Thickness(0);
            _leftLine.Margin = new Thickness(0, -3, 0, 0);
            _rightLine.Margin = new Thickness(0, -3, 0, 0);
            // Both 70% labels take the margin of _max90, dropping the offsets set by the last
            // valid draw.
            _min70.Margin = _max90.Margin;
            _max70.Margin = _max90.Margin;
        }

        /// <summary>
        /// Measures the rendered width of a label's current text at its font size, with no wrapping
        /// limit; UpdateDisplay must set Text before calling this.
        /// </summary>
        private double GetTextWidth(TextBlock text)
        {
            var ft = new FormattedText()
            {
                Text = text.Text,
                FontSize = text.FontSize,
                Typeface = new Typeface("FontFamily.Default"),
                TextAlignment = text.TextAlignment,
                Constraint = new Size(double.MaxValue, double.MaxValue)
            };

            return ft.Bounds.Width;
        }
    }
}
