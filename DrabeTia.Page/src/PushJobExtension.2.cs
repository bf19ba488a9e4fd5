/*
 * Extension helpers that stop every data push job in a sequence, open Avalonia assets as bitmaps
 * or window icons, and copy the main window's icon into a bitmap. Each loader catches every
 * exception and returns null, so callers must allow for a missing image.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Hevo.Core.Protocols;
using Hevo.CefNet.Avalonia;
using DrabeTia.Models;
using DrabeTia.Util;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace DrabeTia.Page
{
    public static class PushJobExtension
    {
        /// <summary>
        /// Stops the jobs in enumeration order. If one Stop throws, the loop ends and the later
        /// jobs keep running.
        /// </summary>
        public static void Stop(this IEnumerable<DataPushJob> pushJobs)
        {
            foreach (var pushJob in pushJobs)
            {
                pushJob.Stop();
            }
        }

        public static Bitmap? LoadBitmapByURI(this string uri)
        {
            try
            {
                Bitmap? result = new Bitmap(AssetLoader.Open(new Uri(uri)));
                return result;
            } catch
            {
                return null;
            }
        }

        public static WindowIcon? LoadWindowIconByAvaloniaUrl(this string uri)
        {
            try
            {
                WindowIcon? result = null;
                using (var stream = AssetLoader.Open(new Uri(uri)))
                {
                    result = new WindowIcon(stream);
                }
                return result;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns null when the lifetime is not a classic desktop one, or when there is no main
        /// window or icon, because each of these throws and is caught.
        /// </summary>
        public static Bitmap? GetBitmap(this Avalonia.Application application)
        {
            Bitmap? image = null;

            try
            {
                var ad = application.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;
                using (Stream stream = new MemoryStream())
                {
                    ad.MainWindow.Icon.Save(stream);
                    // The stream must be rewound after Save, or Bitmap would start reading at the
                    // end.
                    stream.Position = 0L;
                    image = new Bitmap(stream);
                }
                return image;
            }
            catch
            {
                return image;
            }
        }
    }
}
