/*
 * Opens a URL in the system browser by starting an external process. On Windows it uses rundll32's
 * URL handler; on Linux it tries launcher commands in list order until one starts without
 * throwing; on other platforms it does nothing.
 */
using Privotec.Core.Protocols;
using System.Runtime.InteropServices;

namespace DrabeTia.UI.Avalonia.CommonControls
{
    public class BrowserCommand
    {
        public static void OpenUrl(string url)
        {
            string cmdLine;
            string pars;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                cmdLine = "rundll32";
                pars = "url.dll,FileProtocolHandler " + url;
                StartProcessWithWindow(cmdLine, pars);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                bool started = false;
                pars = url;
                foreach (var command in _linuxCommands)
                {
                    // Split only at the first space, so "gio open" runs "gio" with "open" placed
                    // before the url.
                    var parts = command.Split(new[] { ' ' }, 2);
                    cmdLine = parts[0];
                    pars = parts.Length > 1 ? parts[1] + " " + url : url;
                    try
                    {
                        // Checked at the top of the next pass, so a command counts as started when
                        // Process.Start did not throw.
                        if (started)
                            break;
                        StartProcessWithWindow(cmdLine, pars);
                        started = true;
                    }
                    catch
                    {
                        // A failure is only logged; if every command fails, the method returns
                        // quietly.
                        Logger.Info("command:" + cmdLine + " failed for starting a browser.", true);
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Order sets the priority in which Linux launchers are tried.
        /// </summary>
        private static string[] _linuxCommands = { "gio open", "firefox", "xdg-open", "gnome-open" };

        private static void StartProcessWithWindow(string command, string para)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(command, para) { CreateNoWindow = true });
        }
    }
}
