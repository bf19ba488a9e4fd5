/*
 * A StackPanel subclass that gets StackPanel's styles and turns clicks from buttons inside it into
 * one event.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls {
    public class FatStackPanel : StackPanel, IStyleable {
        public static readonly RoutedEvent<RoutedEventArgs> ButtonClickEvent =
            RoutedEvent.Register<Button, RoutedEventArgs>(
                nameof(ButtonClick),
                RoutingStrategies.Tunnel);


        Type IStyleable.StyleKey => typeof(StackPanel);

        /// <summary>
        /// Handlers attach to Button.ClickEvent on the panel itself, so a click from any nested
        /// button reaches them as the event routes up.
        /// </summary>
        public event EventHandler<RoutedEventArgs> ButtonClick {
            add => AddHandler(Button.ClickEvent, value);
            remove => RemoveHandler(Button.ClickEvent, value);
        }
    }
}
