/*
 * Lets callers fill a titled panel by adding controls straight into the Children of its two named
 * markup stack panels: buttons go beside the heading, and items go into the scrolling list.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class TitleButtonPanel : UserControl
    {
        public string Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly StyledProperty<string> TitleProperty =
           AvaloniaProperty.Register<TitleButtonPanel, string>(nameof(Title));

        public global::Avalonia.Controls.Controls ButtonChildren { get; private set; }
        public global::Avalonia.Controls.Controls ItemsChildren { get; set; }

        public TitleButtonPanel()
        {
            this.InitializeComponent(loadXaml: true);
            // Both lookups must come after the markup is loaded, because the named panels only
            // exist once it has been.
            var buttonStackPanel = this.FindControl<StackPanel>("buttonStack");
            this.ButtonChildren = buttonStackPanel.Children;

            var itemsStackPanel = this.FindControl<StackPanel>("itemsStack");
            this.ItemsChildren = itemsStackPanel.Children;
        }
    }
}
