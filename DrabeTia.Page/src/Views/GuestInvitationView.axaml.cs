/*
 * Code-behind for a borderless invitation window: its close icon closes it, each carousel image
 * change sends the new image's name with two fixed labels to PrivotecCbas.Current.SendShow, and
 * SetMask switches between maximized with the dimming mask and normal at the panel's size.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Privotec.Cbas;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.Page.Views
{
    public partial class GuestInvitationView : WindowImplBase
    {
        public GuestInvitationView()
        {
            this.InitializeComponent();
        }
        private void Close_Window(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImageCarousel_ImageChanged(object? sender, ImageChangedEventArgs e)
        {
            PrivotecCbas.Current.SendShow(new string[] {"游客","邀请函",e.NewImage.Name});
        }
        public void SetMask(bool haveMask)
        {
            var maskBorder = this.FindControl<Border>("mask_border");
            var windowBorder = this.FindControl<Border>("window_border");
            // The XAML opens the window maximized with the mask showing, so calling SetMask(false)
            // is the only way to get the panel-only mode. That mode takes its size from
            // window_border's fixed 490 by 530.
            if (!haveMask)
            {
                maskBorder.IsVisible = false;
                this.WindowState = WindowState.Normal;
                Height = windowBorder.Height;
                Width = windowBorder.Width;
            }
            else
            {
                maskBorder.IsVisible = true;
                this.WindowState = WindowState.Maximized;
            }
        }
    }
}
