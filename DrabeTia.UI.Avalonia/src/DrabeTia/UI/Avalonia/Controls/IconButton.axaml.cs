/*
 * Defines a Button subclass with four styled properties (a text-visibility flag, a caption, an
 * icon geometry and a hover brush) that its XAML markup and styles can bind to; the constructor
 * loads that markup at runtime.
 */
using Avalonia.Media;
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class IconButton : Button
    {
        public bool IsVisibleText
        {
            get { return GetValue(IsVisibleTextProperty); }
            set { SetValue(IsVisibleTextProperty, value); }
        }

        /// <summary>
        /// Registered with a default of false, so it reads false until set locally or by a style.
        /// </summary>
        public static readonly StyledProperty<bool> IsVisibleTextProperty =
          AvaloniaProperty.Register<IconButton, bool>(nameof(IsVisibleText), false);


        public string Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Default is null, so bindings see no caption until one is assigned.
        /// </summary>
        public static readonly StyledProperty<string> TextProperty =
          AvaloniaProperty.Register<IconButton, string>(nameof(Text), null);

        public Geometry IconGeometry
        {
            get { return GetValue(IconGeometryProperty); }
            set { SetValue(IconGeometryProperty, value); }
        }
        public static readonly StyledProperty<Geometry> IconGeometryProperty =
          AvaloniaProperty.Register<IconButton, Geometry>(nameof(IconGeometry), null);


        public IBrush IconHoverFill
        {
            get { return GetValue(IconHoverFillProperty); }
            set { SetValue(IconHoverFillProperty, value); }
        }
        public static readonly StyledProperty<IBrush> IconHoverFillProperty =
          AvaloniaProperty.Register<IconButton, IBrush>(nameof(IconHoverFill), null);

        public IconButton()
        {
            // Loads the paired XAML onto this instance, so its markup and styles apply before the
            // button is used.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
