/*
 * A button that, while in the visual tree, marks DoubleTapped as handled whenever
 * IsShieldDoubleTapped is true. Handlers that run after it and do not opt in to handled events
 * then miss the double tap. It also exposes an IsChecked styled property with no logic of its own
 * here.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 屏蔽双击事件
    /// </summary>
    public class ShieldButton : Button
    {
        public static readonly StyledProperty<bool> IsShieldDoubleTappedProperty =
           AvaloniaProperty.Register<ShieldButton, bool>(nameof(IsShieldDoubleTapped));

        public static readonly StyledProperty<bool> IsCheckedProperty =
          AvaloniaProperty.Register<ShieldButton, bool>(nameof(IsChecked));
        public bool IsChecked
        {
            get => GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public ShieldButton()
        {
            // Loads the associated XAML before the tree handlers are hooked.
            InitializeComponent();
            AttachedToVisualTree += ShieldButtonAttachedToVisualTree;
            DetachedFromVisualTree += ShieldButtonDetachedFromVisualTree;
        }

        public bool IsShieldDoubleTapped
        {
            get { return GetValue(IsShieldDoubleTappedProperty); }
            set { SetValue(IsShieldDoubleTappedProperty, value); }
        }

        private void ShieldButtonDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            DoubleTapped -= ShieldButtonDoubleTappedHanlder;
        }

        private void ShieldButtonAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Subscribed only while attached and removed on detach, so shielding works only in the
            // tree.
            DoubleTapped += ShieldButtonDoubleTappedHanlder;
        }
        private void ShieldButtonDoubleTappedHanlder(object sender, RoutedEventArgs e)
        {
            // Setting false leaves the event unhandled, so double taps pass through when shielding
            // is off.
            e.Handled = IsShieldDoubleTapped;
        }
    }
}
