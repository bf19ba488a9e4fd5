/*
 * A radio button with two extra styled properties, a flag and a rise rate, which are only stored
 * and read back for its styles and template to bind.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class BlockRadio : RadioButton, IStyleable
    {
        Type IStyleable.StyleKey => typeof(BlockRadio);

        public static readonly StyledProperty<bool> DisplayRsieProperty =
            AvaloniaProperty.Register<BlockRadio, bool>
            (nameof(DisplayRsie));

        public static readonly StyledProperty<double> RiseRateProperty =
            AvaloniaProperty.Register<BlockRadio, double>
                (nameof(RiseRate), defaultValue: double.NaN);

        public bool DisplayRsie
        {
            get => GetValue<bool>(DisplayRsieProperty);
            set => SetValue<bool>(DisplayRsieProperty, value);
        }

        public double RiseRate
        {
            get => GetValue<double>(RiseRateProperty);
            set => SetValue<double>(RiseRateProperty, value);
        }
    }
}
