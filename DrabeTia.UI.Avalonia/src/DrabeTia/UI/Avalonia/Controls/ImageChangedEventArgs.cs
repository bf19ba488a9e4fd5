/*
 * Routed event data whose NewImage holds the invitation card page that was chosen.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class ImageChangedEventArgs : RoutedEventArgs
    {
        public InvitationCardPage NewImage { get; set; }
    }
}
