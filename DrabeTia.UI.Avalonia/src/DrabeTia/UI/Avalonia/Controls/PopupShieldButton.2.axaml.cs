/*
 * A ShieldButton subclass that adds a bindable, styleable boolean IsMark property (default false)
 * and loads its XAML markup on construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PopupShieldButton : ShieldButton
    {
        public static readonly StyledProperty<bool> IsMarkProperty =
            AvaloniaProperty.Register<ShieldButton, bool>(nameof(IsMark), false);

        /// <summary>
        /// Values go through the Avalonia property system, so bindings and styles can set IsMark as
        /// well as code.
        /// </summary>
        public bool IsMark
        {
            get { return GetValue(IsMarkProperty); }
            set { SetValue(IsMarkProperty, value); }
        }

        public PopupShieldButton()
        {
            // Loads the control's XAML when it is constructed.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
