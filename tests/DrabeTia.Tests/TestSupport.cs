using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Privotec.Sdk;
using StandIn.Servers.SelfStock;
using StandIn.Servers.Web;

namespace DrabeTia.Tests
{
    /// <summary>What several tests share: a free loopback port for a stand-in, waiting on a condition, closing a UI test's windows, the web stand-in as the run's proxy, and reading the captcha stand-in's image.</summary>
    static class TestSupport
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Waits until the condition holds; the headless UI and the stand-ins answer on their own threads.</summary>
        public static async Task Until(Func<bool> done, int seconds = 60)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(50))
                Xunit.Assert.True(DateTime.Now < end, "timed out");
        }

        /// <summary>
        /// Ends a UI test as a user ends the program. Each UI test has its own application and
        /// dispatcher, which no later test runs, while the app's singletons live on. So each window
        /// of the test's lifetime closes (the main window logs off the data sessions, whose pending
        /// requests then return, and its pages stop refreshing); the pages of the test's view-model
        /// locator leave the shared BlockManager (the program has one locator, each test a new one);
        /// and the work under way finishes here. The lifetime is taken off first, as the main
        /// window's close would shut it down, dispatcher and all.
        /// </summary>
        public static void CloseWindows()
        {
            var field = typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance);
            if (!Dispatcher.UIThread.CheckAccess() || Application.Current is not { } app || field.GetValue(app) is not ClassicDesktopStyleApplicationLifetime lifetime)
                return;
            field.SetValue(app, null);
            foreach (var window in lifetime.Windows.ToList())
                window.Close();
            foreach (var name in new[] { "BlocksChanged", "FavoritesChanged" })
                typeof(BlockManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(BlockManager.Instance, null);
            var frame = new DispatcherFrame();
            DispatcherTimer.RunOnce(() => frame.Continue = false, TimeSpan.FromMilliseconds(300));
            Dispatcher.UIThread.PushFrame(frame);
        }

        /// <summary>Starts the web stand-in (with its watch-list server) and points the test run's system proxy at it, unless one is already.</summary>
        public static void StartWebProxy()
        {
            if (HttpClient.DefaultProxy is not WebProxy { Address: null } proxy)
                return;
            var selfStock = new SelfStockServer { Port = 0 };
            selfStock.Start();
            var web = new WebServer { Port = 0, SelfStockPort = selfStock.Port };
            web.Start();
            proxy.Address = new Uri($"http://127.0.0.1:{web.Port}");
        }

        /// <summary>Reads the background PNG (RGBA, unfiltered rows) and finds the hole's white left edge on one row.</summary>
        public static int FindHole(byte[] png, int row)
        {
            var idat = new MemoryStream();
            for (int pos = 8; pos < png.Length;)
            {
                int length = (png[pos] << 24) | (png[pos + 1] << 16) | (png[pos + 2] << 8) | png[pos + 3];
                if (Encoding.ASCII.GetString(png, pos + 4, 4) == "IDAT")
                    idat.Write(png, pos + 8, length);
                pos += length + 12;
            }
            idat.Position = 0;
            var pixels = new MemoryStream();
            new ZLibStream(idat, CompressionMode.Decompress).CopyTo(pixels);
            var data = pixels.ToArray();
            int stride = 1 + 320 * 4;
            for (int x = 0; x < 320; x++)
            {
                int i = row * stride + 1 + x * 4;
                if (data[i] == 255 && data[i + 1] == 255 && data[i + 2] == 255)
                    return x;
            }
            return -1;
        }
    }
}
