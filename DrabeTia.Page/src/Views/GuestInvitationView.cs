/*
 * A window that shows the guest invitation slides, reports each newly shown image, and can switch
 * between a maximized masked state and a normal window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Controls.ApplicationLifetimes;
using DrabeTia.UI.Avalonia;
using Avalonia.Markup.Xaml;
using Privotec.Cbas;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;

namespace DrabeTia.Page.Views
{
    public partial class GuestInvitationView
    {
        public GuestInvitationView()
        {
            InitializeComponent();
            this.InitScaling();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ImageCarousel_ImageChanged(object sender, ImageChangedEventArgs e)
        {
            // Sends a show event with the fixed guest and invitation labels and the new image's
            // name. A null NewImage would throw here.
            HevoCbas.Current.SendShow("游客", "邀请函", e.NewImage.Name);
        }

        /// <summary>
        /// Turning the mask off hides it and restores a normal window sized to the inner border.
        /// Turning it on shows the mask and maximizes the window.
        /// </summary>
        public void SetMask(bool haveMask)
        {
            var maskboder = this.FindControl<Border>("mask_border");
            var mainboder = this.FindControl<Border>("window_border");
            if (!haveMask)
            {
                maskboder.IsVisible = false;
                this.WindowState = WindowState.Normal;
                // The size is copied from window_border, so that border needs an explicit Height
                // and Width. Unset Avalonia sizes are NaN.
                this.Height = mainboder.Height;
                this.Width = mainboder.Width;
            }
            else
            {
                maskboder.IsVisible = true;
                this.WindowState = WindowState.Maximized;
            }
        }
    }
}
