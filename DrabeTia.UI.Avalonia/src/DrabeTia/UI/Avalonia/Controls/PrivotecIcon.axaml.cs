/*
 * Defines a button that draws one vector shape instead of content. Its fill and hover background
 * are styled brush properties, which the control's XAML styles swap according to pointer-over and
 * enabled state. The shape comes either from IconGeometry directly or, through IconGeometryKey,
 * from a dynamic resource binding that tracks theme changes. The constructor loads that XAML,
 * which supplies the default size, theme brushes and template.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PrivotecIcon : Button
    {
        public PrivotecIcon()
        {
            // Without this load, the template, the 28 by 28 size and the brush setters declared
            // alongside the control are never applied.
            InitializeComponent();
        }
        public Stretch Stretch
        {
            get => GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        /// <summary>
        /// Plain auto-property with no change notification; only the direct property's setter below
        /// also rebinds IconGeometry, so assigning this property by itself leaves the shape
        /// unchanged.
        /// </summary>
        public string IconGeometryKey { get; set; }

        public static readonly DirectProperty<PrivotecIcon, String> IconGeometryKeyProperty =
            AvaloniaProperty.RegisterDirect<PrivotecIcon, string>(nameof(IconGeometryKey), IconGeometryKeyGetter, IconGeometryKeySetter);

        private static void IconGeometryKeySetter(PrivotecIcon privotecIcon, string value)
        {
            privotecIcon.IconGeometryKey = value;
            // The ! indexer binds IconGeometry to the resource named by the key, so the drawn
            // shape follows that resource when theme resources change.
            // Avalonia 11 refuses a keyless DynamicResource; a binding that has not found its
            // source yet hands null here, and the key arrives once it does.
            if (value != null)
                privotecIcon[!IconGeometryProperty] = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension(value);
        }
        private static string IconGeometryKeyGetter(PrivotecIcon privotecIcon) => privotecIcon.IconGeometryKey;
        
        public IBrush IconHoverBack
        {
            get => GetValue(IconHoverBackProperty);
            set => SetValue(IconHoverBackProperty, value);
        }

        public IBrush IconFill
        {
            get => GetValue(IconFillProperty);
            set => SetValue(IconFillProperty, value);
        }

        /// <summary>
        /// The control's style applies this brush when IsEnabled is false, and it wins over the
        /// normal and hover fills because that style is declared last.
        /// </summary>
        public IBrush IconEnabledFill
        {
            get => GetValue(IconEnabledFillProperty);
            set => SetValue(IconEnabledFillProperty, value);
        }

        public IBrush IconHoverFill
        {
            get => GetValue(IconHoverFillProperty);
            set => SetValue(IconHoverFillProperty, value);
        }

        public Geometry IconGeometry
        {
            get => GetValue(IconGeometryProperty);
            set => SetValue(IconGeometryProperty, value);
        }

        /// <summary>
        /// The default is default(Stretch), which is Stretch.None, and the value is not inherited;
        /// the template passes it to the Path.
        /// </summary>
        public static readonly StyledProperty<Stretch> StretchProperty =
            AvaloniaProperty.Register<PrivotecIcon, Stretch>(nameof(Stretch),default, false, BindingMode.OneWay);
        
        
        /// <summary>
        /// Replaces the border background only while the pointer is over the control; otherwise the
        /// transparent Background setter shows.
        /// </summary>
        public static readonly StyledProperty<IBrush> IconHoverBackProperty =
            AvaloniaProperty.Register<PrivotecIcon, IBrush>(
                nameof(IconHoverBack),
                enableDataValidation: false);

        public static readonly StyledProperty<IBrush> IconFillProperty =
            AvaloniaProperty.Register<PrivotecIcon, IBrush>(
                nameof(IconFill),
                enableDataValidation: false);

        public static readonly StyledProperty<IBrush> IconEnabledFillProperty =
            AvaloniaProperty.Register<PrivotecIcon, IBrush>(
                nameof(IconEnabledFill),
                enableDataValidation: false);

        public static readonly StyledProperty<IBrush> IconHoverFillProperty =
            AvaloniaProperty.Register<PrivotecIcon, IBrush>(
                nameof(IconHoverFill),
                enableDataValidation: false);

        public static readonly StyledProperty<Geometry> IconGeometryProperty =
            AvaloniaProperty.Register<PrivotecIcon, Geometry>(
                nameof(IconGeometry),
                enableDataValidation: false);

    }
}
