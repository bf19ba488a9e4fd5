/*
 * A button that loads its paired XAML when constructed and adds three brush styled properties and
 * one geometry styled property, which styles, bindings or that markup can set or read. Each CLR
 * property only forwards to the control's value store through its registered static field, so the
 * value itself is never held in a plain field.
 */
using DrabeTia.Glue;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class HevoIcon : Button
    {
        public HevoIcon()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called from the constructor so the markup's content is applied to this instance before
        /// anything else touches the control.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public Brush IconHoverBack
        {
            get => GetValue(IconHoverBackProperty);
            set => SetValue(IconHoverBackProperty, value);
        }

        /// <summary>
        /// Registered with no default value, so the brush stays null until a style, binding or code
        /// sets it.
        /// </summary>
        public static readonly StyledProperty<Brush> IconHoverBackProperty = AvaloniaProperty.Register<HevoIcon, Brush>(
            nameof(IconHoverBack));

        public Brush IconFill
        {
            get => GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        public static readonly StyledProperty<Brush> IconFillProperty = AvaloniaProperty.Register<HevoIcon, Brush>(
            nameof(IconFill));

        public Brush IconHoverFill
        {
            get => GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        public static readonly StyledProperty<Brush> IconHoverFillProperty = AvaloniaProperty.Register<HevoIcon, Brush>(
           nameof(IconHoverFill));

        public Geometry IconGeometry
        {
            get => GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        public static readonly StyledProperty<Geometry> IconGeometryProperty = AvaloniaProperty.Register<HevoIcon, Geometry>(
            nameof(IconGeometry));
    }
}
