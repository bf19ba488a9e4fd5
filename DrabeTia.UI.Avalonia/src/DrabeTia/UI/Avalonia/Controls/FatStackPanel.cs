/*
 * Panel that keeps StackPanel's theme styles as its style key, and lets a handler subscribed
 * through ButtonClick receive the Click events that bubble up from any button inside it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class FatStackPanel : StackPanel
    {
        protected override Type StyleKeyOverride => typeof(StackPanel);
        // XAML hooks a ButtonClick="..." handler through this field, so it is the buttons' Click event itself
        public static readonly RoutedEvent<RoutedEventArgs> ButtonClickEvent = Button.ClickEvent;
        public event EventHandler<RoutedEventArgs> ButtonClick
        {
            add { AddHandler(Button.ClickEvent, value); }
            remove { RemoveHandler(Button.ClickEvent, value); }
        }
    }
}
