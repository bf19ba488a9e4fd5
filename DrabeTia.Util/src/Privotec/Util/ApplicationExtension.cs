/*
 * Reads the main window icon of a classic desktop application by saving it to a memory stream and
 * decoding that stream as an Avalonia Bitmap or a new WindowIcon. Any other lifetime, a missing
 * window or icon, or any exception gives null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media.Imaging;
using System.IO;

namespace Privotec.Util
{
    public static class ApplicationExtension
    {
        public static Bitmap GetBitmap(this Application application)
        {
            Bitmap ReturnImage = null;
            try
            {
                if (application.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime intero)
                {
                    using Stream ms = new MemoryStream();
                    intero.MainWindow.Icon.Save(ms);
                    // The position is moved back to the start so that decoding reads what Save
                    // just wrote; the stream is disposed when the if block ends.
                    ms.Position = 0;
                    ReturnImage = new Bitmap(ms);
                }

                return ReturnImage;
            }
            catch
            {
                return ReturnImage;
            }
        }
        public static WindowIcon GetWindowIcon(this Application application)
        {
            WindowIcon ReturnImage = null;
            try
            {
                if (application.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime intero)
                {
                    using Stream ms = new MemoryStream();
                    intero.MainWindow.Icon.Save(ms);
                    ms.Position = 0;
                    ReturnImage = new WindowIcon(ms);
                }

                return ReturnImage;
            }
            catch
            {
                return ReturnImage;
            }
        }
    }
}
