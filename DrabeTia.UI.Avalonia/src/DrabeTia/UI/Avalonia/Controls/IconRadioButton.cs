/*
 * A radio button that carries an icon geometry and two brushes, one for the normal state and one
 * for checked. Its style template reads these to draw the icon, and the class adds no logic beyond
 * these styled properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Metadata;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 带有图标RadioButton
    /// </summary>
    public class IconRadioButton : RadioButton
    {
        /// <summary>
        /// Styles and themes are matched against IconRadioButton rather than the base RadioButton.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(IconRadioButton);

        /// <summary>
        /// No default is given, so this brush is null until a style or setter assigns one, and the
        /// same holds for CheckColor.
        /// </summary>
        public static readonly StyledProperty<IBrush> NormalColorProperty =
            AvaloniaProperty.Register<IconRadioButton, IBrush>(nameof(NormalColor));

        public IBrush NormalColor
        {
            get => GetValue(NormalColorProperty);
            set => SetValue(NormalColorProperty, value);
        }

        public static readonly StyledProperty<IBrush> CheckColorProperty =
            AvaloniaProperty.Register<IconRadioButton, IBrush>(nameof(CheckColor));

        public IBrush CheckColor
        {
            get => GetValue(CheckColorProperty);
            set => SetValue(CheckColorProperty, value);
        }

        public static readonly StyledProperty<StreamGeometry> IconGeometryProperty =
            AvaloniaProperty.Register<IconRadioButton, StreamGeometry>(nameof(IconGeometry));

        /// <summary>
        /// The geometry the template draws as the icon, typically a path resource assigned from
        /// markup.
        /// </summary>
        public StreamGeometry IconGeometry
        {
            get => GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        public IconRadioButton()
        {

        }
    }
}
