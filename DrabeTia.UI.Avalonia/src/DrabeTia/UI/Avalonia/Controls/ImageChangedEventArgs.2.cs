/*
 * Routed event data carrying the invitation card page that became the new image.
 */
using Avalonia.Interactivity;
using DrabeTia.Glue;
namespace DrabeTia.UI.Avalonia.Controls
{

    public class ImageChangedEventArgs : RoutedEventArgs
    {
        public InvitationCardPage NewImage { set; get; }
    }
}
