/*
 * A StackPanel that turns clicks on its RadioButton children into a selected index. While the
 * panel is in the visual tree it listens for Button click events raised inside it. Each
 * RadioButton click parses that button's Tag as an integer and stores it in SelectedIndex, which
 * binds two-way by default.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Styling;
using DrabeTia.Util.Extensions;
using Privotec.Core.Protocols;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class RadioButtonStackPanel : StackPanel, IStyleable
    {
        public static readonly StyledProperty<int> SelectedIndexProperty =
            AvaloniaProperty.Register<RadioButtonStackPanel, int>(nameof(SelectedIndexProperty), defaultBindingMode: BindingMode.TwoWay);


        public static readonly RoutedEvent<RoutedEventArgs> ButtonClickEvent =
            RoutedEvent.Register<Button, RoutedEventArgs>(nameof(ButtonClick), RoutingStrategies.Tunnel);

        /// <summary>
        /// Reports StackPanel as its style key so StackPanel styles apply to this panel.
        /// </summary>
        Type IStyleable.StyleKey => typeof(StackPanel);

        public RadioButtonStackPanel()
        {
            // The handler is attached only while in the visual tree and removed on detach, so a
            // removed panel stops reacting to clicks.
            this.AttachedToVisualTree += RadioButtonStackPanel_AttachedToVisualTree;
            this.DetachedFromVisualTree += RadioButtonStackPanel_DetachedFromVisualTree;
             
        }

        private void RadioButtonStackPanel_DetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            ButtonClick -= RadioButtonStackPanel_ButtonClick;
        }

        private void RadioButtonStackPanel_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (e.Source is RadioButton control)
            {
                try
                {
                    // A Tag of "2" yields index 2 and a null Tag yields 0; text that is not a
                    // number throws and is logged below, leaving SelectedIndex unchanged.
                    int index = Convert.ToInt32(control.Tag);
                    this.SelectedIndex = index;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.GetMessageAndStackTrace(),true);
                }
               


            }
        }

        private void RadioButtonStackPanel_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            ButtonClick += RadioButtonStackPanel_ButtonClick;
        }

        public event EventHandler<RoutedEventArgs> ButtonClick
        {
            add { AddHandler(Button.ClickEvent, value); }
            remove { RemoveHandler(Button.ClickEvent, value); }
        }

        int selectedIndex;


        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                this.SetValue(SelectedIndexProperty, value);
            }
        }



    }
}
