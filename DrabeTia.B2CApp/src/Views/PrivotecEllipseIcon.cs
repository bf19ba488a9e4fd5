/*
 * The round icon buttons of the login window (third-party and guest logins): a button whose
 * corners always round to an ellipse of its size.
 */
using System;
using Avalonia;
using Avalonia.Controls;

namespace DrabeTia.B2CApp.Views
{
    public class PrivotecEllipseIcon : Button
    {
        protected override Type StyleKeyOverride => typeof(Button);

        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            base.OnSizeChanged(e);
            CornerRadius = new CornerRadius(Math.Min(e.NewSize.Width, e.NewSize.Height) / 2);
        }
    }
}
