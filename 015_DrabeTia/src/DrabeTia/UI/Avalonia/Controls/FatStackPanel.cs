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
        public static readonly RoutedEvent<RoutedEventArgs> ButtonClickEvent = RoutedEvent.Register<Button, RoutedEventArgs>("ButtonClick", RoutingStrategies.Tunnel);
        public event EventHandler<RoutedEventArgs> ButtonClick
        {
            add { AddHandler(Button.ClickEvent, value); }
            remove { RemoveHandler(Button.ClickEvent, value); }
        }
    }
}
