/*
 * Small extension helpers: one stops a batch of push jobs, and the others load Avalonia assets by
 * URI into a bitmap or window icon, or copy the main window's icon into a bitmap. The loaders
 * catch every exception and return null instead, so callers must check the result.
 */
using Privotec.Core.Protocols;
using Privotec.Core;
using DrabeTia.UI.Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Avalonia.Controls.Primitives;
using Avalonia.Platform;
using DrabeTia.Util;
using Avalonia.Media.Imaging;
using Avalonia.Controls.ApplicationLifetimes;

namespace DrabeTia.Page
{
    public static class PushJobExtension
    {
        /// <summary>
        /// Stops each job in enumeration order; an empty sequence does nothing.
        /// </summary>
        public static void Stop(this IEnumerable<DataPushJob> pushJobs)
        {
            foreach (var pushJob in pushJobs)
            {
                pushJob.Stop();
            }
        }

        public static Avalonia.Media.Imaging.Bitmap LoadBitmapByURI(this string uri)
        {
            try
            {
                var bitmap = new Avalonia.Media.Imaging.Bitmap(Avalonia.Platform.AssetLoader.Open(new Uri(uri)));
                return bitmap;
            }
            catch
            {
                return null;
            }
        }
        public static WindowIcon LoadWindowIconByAvaloniaUrl(this string uri)
        {
            try
            {
                WindowIcon windowIcon = null;
                // The stream is disposed as soon as WindowIcon has read it.
                using (var stream = Avalonia.Platform.AssetLoader.Open(new Uri(uri)))
                {
                    windowIcon = new WindowIcon(stream);
                }
                return windowIcon;
            }
            catch
            {
                return null;
            }
        }
        public static Avalonia.Media.Imaging.Bitmap GetBitmap(this Avalonia.Application application)
        {
            Avalonia.Media.Imaging.Bitmap? bitmap = null;
            try
            {
                // Gives null when the lifetime is not a classic desktop one or there is no main
                // window or icon, because the resulting exception is caught.
                var app = application.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                using (var stream = new MemoryStream())
                {
                    app.MainWindow.Icon.Save(stream);
                    // Save leaves the stream at its end; rewinding lets the Bitmap read the icon
                    // data from the start.
                    stream.Position = 0;
                    bitmap = new Avalonia.Media.Imaging.Bitmap(stream);
                }

                return bitmap;
            }
            catch
            {
                return bitmap;
            }
        }
    }
}
