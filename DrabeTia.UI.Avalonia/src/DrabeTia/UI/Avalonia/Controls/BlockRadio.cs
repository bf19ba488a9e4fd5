/*
 * A radio button for choosing a stock-pool block, adding two styled properties its style template
 * can bind: a flag for showing the rise rate, and the rate itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Metadata;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 遍历股池的块选择
    /// </summary>
    public class BlockRadio : RadioButton
    {
        /// <summary>
        /// Returning its own type makes Avalonia look up styles and themes keyed to BlockRadio
        /// instead of those for RadioButton.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(BlockRadio);

        public static readonly StyledProperty<bool> DisplayRsieProperty =
            AvaloniaProperty.Register<BlockRadio, bool>(nameof(DisplayRsie));

        public bool DisplayRsie
        {
            get => GetValue(DisplayRsieProperty);
            set => SetValue(DisplayRsieProperty, value);
        }

        /// <summary>
        /// Defaults to NaN, so an unset rate stays distinct from a real rise of 0.
        /// </summary>
        public static readonly StyledProperty<double> RiseRateProperty =
            AvaloniaProperty.Register<BlockRadio, double>(nameof(RiseRate), double.NaN);

        public double RiseRate
        {
            get => GetValue(RiseRateProperty);
            set => SetValue(RiseRateProperty, value);
        }
    }
}
