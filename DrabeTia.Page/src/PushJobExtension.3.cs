/*
 * Extension helpers that stop push jobs, load bitmaps and window icons from Avalonia asset URIs,
 * and turn the main window's icon back into a bitmap. Each loader fetches the asset loader from
 * the locator on every call. It returns null when the asset can't be opened or decoded, so callers
 * must check for null.
 */
using System.Collections.Generic;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Hevo.Core.Protocols;

namespace DrabeTia.Page
{
    public static class PushJobExtension
    {
        /// <summary>
        /// Stops the jobs in enumeration order. An exception from one job ends the loop, and later
        /// jobs are not stopped.
        /// </summary>
        public static void Stop(this IEnumerable<DataPushJob> pushJobs)
        {
            foreach (var pushJob in pushJobs)
            {
                pushJob.Stop();
            }
        }

        /// <summary>
        /// 通过URI地址，加载图像
        /// </summary>
        /// <param name="uri">地址路径</param>
        /// <returns></returns>
        public static IBitmap LoadBitmapByURI(this string uri)
        {
            var assetLoater = AvaloniaLocator.Current.GetService<IAssetLoader>();
            try
            {
                // The asset stream is handed to the Bitmap and is not disposed here.
                return new Bitmap(assetLoater.Open(new System.Uri(uri)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 通过URI地址，加载图标
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static WindowIcon LoadWindowIconByAvaloniaUrl(this string uri)
        {
            var assetLoater = AvaloniaLocator.Current.GetService<IAssetLoader>();
            try
            {
                WindowIcon icon = default;
                // The stream is disposed once WindowIcon has read it. Any failure while opening or
                // reading returns null.
                using (var stream = assetLoater.Open(new System.Uri(uri)))
                {
                    icon = new WindowIcon(stream);
                }
                return icon;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取主窗口图标的位图
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static Bitmap GetBitmap(this Application application)
        {
            // Stays null when there is no classic desktop lifetime, main window or icon, because
            // the cast or member access then throws into the catch.
            Bitmap bitmap = null;
            try
            {
                var desktop = application.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                using (Stream stream = new MemoryStream())
                {
                    desktop.MainWindow.Icon.Save(stream);
                    // Save leaves the position at the end of the stream. Rewinding to zero lets
                    // Bitmap decode from the start, and it must do so before the stream is
                    // disposed.
                    stream.Position = 0;
                    bitmap = new Bitmap(stream);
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
