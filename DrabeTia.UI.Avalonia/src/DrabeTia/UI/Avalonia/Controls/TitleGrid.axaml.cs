/*
 * Provides a bordered container whose style template puts TitleContent in a top row sized to its
 * content and BodyContent in a row that fills the remaining height, each shown through a
 * ContentPresenter bound to these styled properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class TitleGrid : UserControl
    {
        /// <summary>
        /// Sets the title presenter's HorizontalContentAlignment; when left unset it takes the
        /// enum's default value, Stretch.
        /// </summary>
        public static readonly StyledProperty<HorizontalAlignment> TitleHorizontalAlignmentProperty =
      AvaloniaProperty.Register<TitleGrid, HorizontalAlignment>(nameof(TitleHorizontalAlignmentProperty));

        public static readonly StyledProperty<object> TitleContentProperty =
   AvaloniaProperty.Register<TitleGrid, object>(nameof(TitleContentProperty));
        public static readonly StyledProperty<object> BodyContentProperty =
AvaloniaProperty.Register<TitleGrid, object>(nameof(BodyContentProperty));


        public TitleGrid()
        {
            // Loading the markup applies its style, which supplies the template; without that
            // template neither content property is shown.
            this.InitializeComponent(true);
        }

        public HorizontalAlignment TitleHorizontalAlignment
        {
            get { return GetValue(TitleHorizontalAlignmentProperty); }
            set { SetValue(TitleHorizontalAlignmentProperty, value); }
        }
        public object TitleContent
        {
            get { return GetValue(TitleContentProperty); }
            set { SetValue(TitleContentProperty, value); }
        }
        public object BodyContent
        {
            get { return GetValue(BodyContentProperty); }
            set { SetValue(BodyContentProperty, value); }
        }
    }
}
