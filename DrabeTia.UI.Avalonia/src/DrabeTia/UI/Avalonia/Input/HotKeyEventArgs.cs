/*
 * Routed event arguments that carry a key, its modifier keys and a hot-key type, all settable.
 */
using Avalonia.Input;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Input
{
    public class HotKeyEventArgs : RoutedEventArgs
    {
        public Key Key { get ; set; }
        public KeyModifiers KeyModifiers { get ; set ; }
        public HotKeyType HotKeyType { get ; set; }
    }
}
