/*
 * Supplies IFormulas routines through libX11 and libc. GetDpiScale opens the default X display,
 * reads its resource string, takes the Xft.dpi value and divides it by 96, and falls back to 1.0
 * without a display or on any exception. OpenUrl tries a fixed list of launchers in order until one starts.
 * ExecuteCommand pipes a command line into bash and returns its output split into lines.
 * AddAccess777Rule sets every permission bit through chmod.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DrabeTia.Util.Platform;
using Privotec.Core.Protocols;
using ExceptionExtension = DrabeTia.Util.Extensions.ExceptionExtension;

namespace DrabeTia.Util.Platform;

public class X11Formulas : IFormulas
{
    /// <summary>
    /// Launchers are tried in this order, and the first one whose process starts ends the search.
    /// </summary>
    private static string[] linuxCommands = { "gio open", "firefox", "xdg-open", "gnome-open" };
    [DllImport("libX11.so.6", EntryPoint = "XOpenDisplay")]
    private static extern IntPtr XOpenDisplay(IntPtr display);

    [DllImport("libX11.so.6", EntryPoint = "XCloseDisplay")]
    private static extern int XCloseDisplay(IntPtr display);

    [DllImport("libX11.so.6", EntryPoint = "XResourceManagerString")]
    private static extern IntPtr XResourceManagerString(IntPtr display);

    [DllImport("libc", EntryPoint = "chmod")]
    private static extern int chmod(string pathname, int mode);

    private const string libX11 = "libX11.so.6";
    private const string libc = "libc";

    private const string dpipattern = @"Xft.dpi:(\d+)";

    /// <summary>
    /// The nine bits below OR together to 0x1ff, which is octal 777 and the mode AddAccess777Rule
    /// passes.
    /// </summary>
    private const int S_IRUSR = 0x100; /* Read permission, owner. */
    private const int S_IWUSR = 0x080; /* Write permission, owner. */
    private const int S_IXUSR = 0x040; /* Execute/search permission, owner. */
    private const int S_IRGRP = 0x020; /* Read permission, group. */
    private const int S_IWGRP = 0x010; /* Write permission, group. */
    private const int S_IXGRP = 0x008; /* Execute/search permission, group. */
    private const int S_IROTH = 0x004; /* Read permission, others. */
    private const int S_IWOTH = 0x002; /* Write permission, others. */
    private const int S_IXOTH = 0x001; /* Execute/search permission, others. */

    public double GetDpiScale()
    {
        IntPtr display = IntPtr.Zero;
        try
        {
            int Dpi = 96;
            // IntPtr.Zero makes Xlib open the display named by the DISPLAY environment variable.
            display = XOpenDisplay(IntPtr.Zero);
            // Without a display Xlib would crash the process instead of throwing.
            if (display == IntPtr.Zero)
                return 1.0;
            var xResourceString = XResourceManagerString(display);
            // A display with no resource string gives IntPtr.Zero here, which marshals to null, so
            // the Replace below throws and the catch returns 1.0.
            string xrms = Marshal.PtrToStringUTF8(xResourceString)!;
            // Removing newlines and tabs lets an entry written as Xft.dpi, colon, tab, value match
            // the pattern with no whitespace.
            xrms = xrms.Replace("\n", "").Replace("\t", "");
            Logger.Info("XResourceManagerString:" + xrms, true);
            var match = Regex.Match(xrms, dpipattern);
            if (match.Success && match.Groups.Count >= 2)
            {
                Dpi = Convert.ToInt32(match.Groups[1].Value);
            }

            Logger.Info($"Dpi:{Dpi}", true);
            //close self
            XCloseDisplay(display);
            display = IntPtr.Zero;

            // With no match Dpi stays 96 and the scale is 1.0, while an entry of 144 gives 144 /
            // 96.0 = 1.5.
            return Dpi / 96.0;
        }
        catch (Exception ex)
        {
            Logger.Error("X11 Dpi 转换出错:", true);
            Logger.Error(ExceptionExtension.GetMessageAndStackTrace(ex, "GetDpiScale"), true);
            if (display != IntPtr.Zero)
                XCloseDisplay(display);
            return 1.0;
        }
    }


    public void OpenUrl(string url)
    {
        var started = false;
        string argument = url;
        foreach (string command in linuxCommands)
            try
            {
                if (started)
                    break;

                var parts = command.Split(' ', 2);
                ProcessStartInfo currentProcess = new ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] + " " + argument : argument);
                currentProcess.CreateNoWindow = true;
                // Process.Start only shows that the launcher could be spawned, not that it opened
                // the page, so a launcher that starts and then fails still ends the loop.
                Process.Start(currentProcess);
                started = true;
                break;
            }
            catch
            {
                Logger.Info("command:" + command + " failed for starting a browser.", true);
            }
    }

    public string[] ExecuteCommand(string pmCommand)
    {
        try
        {
            var p = new Process();
            p.StartInfo = new ProcessStartInfo("/bin/bash", "");
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.StandardInput.WriteLine(pmCommand);
            // Closing standard input gives bash end of input, so it exits once the command has
            // run.
            p.StandardInput.Close();
            // All output is read before WaitForExit, so a full pipe cannot block the child while
            // this thread waits. Standard error is not captured.
            var outputResult = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            p.Dispose();
            // Splitting keeps a trailing empty entry, so the output a, newline, b, newline becomes
            // three elements: a, b and an empty string.
            var strArr = outputResult.Split('\n');
            return strArr;
        }
        catch (Exception e)
        {
            // If bash cannot be started or its output cannot be read, the caller gets an empty
            // array instead of an exception.
            var strArr = new string[0];
            return strArr;
        }
    }

    public void AddAccess777Rule(string path)
    {
        AddAccessRule(path, 0x1ff);
    }

    private void AddAccessRule(string path, int mode)
    {
        try
        {
            // 使用chmod函数设置文件权限
            if (chmod(path, mode) != 0)
            {
                Logger.Error("chmod 失败: " + path, true);
            }
        }
        catch (RuntimeWrappedException ex)
        {
            Logger.Error("chmod 非CLS异常: " + ex.Message, true);
        }
        catch (Exception ex)
        {
            Console.WriteLine("chmod 异常: " + ex.Message);
        }

    }
}
