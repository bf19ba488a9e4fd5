/*
 * A radio button that holds two brushes, one for the normal state and one for the checked state,
 * plus an icon geometry, all as styled properties for its styles and template to bind. No code
 * here picks a brush by state; the values are only stored and read back through GetValue and
 * SetValue.
 */
using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Controls;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class IconRadioButton : RadioButton, IStyleable
    {
        /// <summary>
        /// Fixes the style key to IconRadioButton so selectors for this type match it and its
        /// subclasses.
        /// </summary>
        Type IStyleable.StyleKey => typeof(IconRadioButton);

        public static readonly StyledProperty<IBrush> NormalColorProperty =
            AvaloniaProperty.Register<IconRadioButton, IBrush>
                (nameof(NormalColor));

        public static readonly StyledProperty<IBrush> CheckColorProperty =
            AvaloniaProperty.Register<IconRadioButton, IBrush>
                (nameof(CheckColor));

        public static readonly StyledProperty<StreamGeometry> IconGeometryProperty =
            AvaloniaProperty.Register<IconRadioButton, StreamGeometry>
                (nameof(IconGeometry));

        public IBrush NormalColor
        {
            get => GetValue<IBrush>(NormalColorProperty);
            set => SetValue<IBrush>(NormalColorProperty, value);
        }

        public IBrush CheckColor
        {
            get => GetValue<IBrush>(CheckColorProperty);
            set => SetValue<IBrush>(CheckColorProperty, value);
        }

        public StreamGeometry IconGeometry
        {
            get => GetValue<StreamGeometry>(IconGeometryProperty);
            set => SetValue<StreamGeometry>(IconGeometryProperty, value);
        }
    }
}
