/*
 * A stack panel that records which child radio button was clicked, storing that button's Tag,
 * converted to int, as SelectedIndex. SelectedIndex can be bound two-way. The click handler is
 * hooked when the panel joins the visual tree and unhooked when it leaves, so a detached panel
 * stops updating.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using DrabeTia.Util.Extensions;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 保存单选按钮的选中下标
    /// </summary>
    public class RadioButtonStackPanel : StackPanel
    {
        /// <summary>
        /// Resolving styles as StackPanel lets existing StackPanel styles apply unchanged.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(StackPanel);

        /// <summary>
        /// Two-way by default, so a binding on this property pushes each click back to its source.
        /// </summary>
        public static readonly StyledProperty<int> SelectedIndexProperty =
            AvaloniaProperty.Register<RadioButtonStackPanel, int>(nameof(SelectedIndex), 0, default, global::Avalonia.Data.BindingMode.TwoWay);

        public static readonly RoutedEvent<RoutedEventArgs> ButtonClickEvent =
            RoutedEvent.Register<Button, RoutedEventArgs>(nameof(ButtonClick), RoutingStrategies.Tunnel);

        /// <summary>
        /// Subscribers are attached to Button.ClickEvent, so they receive clicks bubbling up from
        /// any descendant button.
        /// </summary>
        public event EventHandler<RoutedEventArgs>? ButtonClick
        {
            add => AddHandler(Button.ClickEvent, value);
            remove => RemoveHandler(Button.ClickEvent, value);
        }

        private int selectedIndex = 0;
        public int SelectedIndex
        {
            get
            {
                return GetValue(SelectedIndexProperty);
            }
            set
            {
                // Updates the field and also the styled property that bindings observe and the
                // getter reads.
                selectedIndex = value;
                SetValue(SelectedIndexProperty, value);
            }
        }

        public RadioButtonStackPanel()
        {
            AttachedToVisualTree += RadioButtonStackPanel_AttachedToVisualTree;
            DetachedFromVisualTree += RadioButtonStackPanel_DetachedFromVisualTree;
        }

        private void RadioButtonStackPanel_DetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            ButtonClick -= RadioButtonStackPanel_ButtonClick;
        }

        private void RadioButtonStackPanel_ButtonClick(object? sender, RoutedEventArgs e)
        {
            // Clicks from sources other than radio buttons, such as a plain Button, are ignored.
            if (e.Source is RadioButton button)
            {
                try
                {
                    // A Tag of "2" gives index 2, while a null Tag gives 0. A Tag such as "abc"
                    // throws, is logged, and leaves the index unchanged.
                    var buttonTag = Convert.ToInt32(button.Tag);
                    SelectedIndex = buttonTag;
                }
                catch (Exception ex)
                {
                    Privotec.Core.Protocols.Logger.Error(ex.GetMessageAndStackTrace(), true);
                }
            }
        }

        private void RadioButtonStackPanel_AttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            ButtonClick += RadioButtonStackPanel_ButtonClick;
        }
    }
}
