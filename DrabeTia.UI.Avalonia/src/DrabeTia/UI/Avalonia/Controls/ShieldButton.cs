/*
 * A Button whose look comes from its XAML file and which can mark double-taps as handled. The
 * attach handler adds a DoubleTapped handler that copies IsShieldDoubleTapped into Handled, and
 * the detach handler removes it again. IsChecked only feeds the XAML hover style.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 带屏蔽功能的button
    /// </summary>
    public partial class ShieldButton : Button
    {
        public ShieldButton()
        {
            // Loads the paired XAML, which supplies the margin, brushes and the bordered template.
            InitializeComponent();
            this.AttachedToVisualTree += ShieldButtonAttachedToVisualTree;
            this.DetachedFromVisualTree += ShieldButtonDetachedFromVisualTree;
        }

        /// <summary>
        /// 是否屏蔽双击事件
        /// </summary>
        public bool IsShieldDoubleTapped
        {
            get => GetValue(IsShieldDoubleTappedProperty); set => SetValue(IsShieldDoubleTappedProperty, value);
        }

        private void ShieldButtonDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            this.DoubleTapped -= ShieldButtonDoubleTappedHanlder;
        }

        private void ShieldButtonAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            this.DoubleTapped += ShieldButtonDoubleTappedHanlder;
        }

        private void ShieldButtonDoubleTappedHanlder(object? sender, TappedEventArgs e)
        {
            // Marks the double-tap handled only while IsShieldDoubleTapped is true, so handlers
            // that skip handled events do not see it.
            e.Handled = this.IsShieldDoubleTapped;
        }

        public static readonly StyledProperty<bool> IsShieldDoubleTappedProperty =
            AvaloniaProperty.Register<ShieldButton, bool>(
                nameof(IsShieldDoubleTapped), defaultValue: false);

        public static readonly StyledProperty<bool> IsCheckedProperty =
            AvaloniaProperty.Register<ShieldButton, bool>(
                nameof(IsChecked), defaultValue: false);

        /// <summary>
        /// The XAML hover background applies only while this is false.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }


    }

}
