/*
 * Supplies IFormulas routines through libX11, libc and child processes. The display scale is the
 * Xft.dpi resource divided by 96, with 1.0 on failure. Links go to the first launcher in a fixed
 * list that starts, commands run by piping into bash, and chmod sets the permissions.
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

public class OsxFormulas : IFormulas
{
    /// <summary>
    /// macOS's open hands the link to the default browser; the loop stops at the first launcher
    /// whose process starts.
    /// </summary>
    private static string[] osxCommands = { "open" };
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
    /// Together these bits make 0x1ff, which is octal 777: read, write and execute for owner, group
    /// and others.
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
        try
        {
            int Dpi = 96;
            var display = XOpenDisplay(IntPtr.Zero);
            var xResourceString = XResourceManagerString(display);
            // A null resource string is read as empty, so no entry matches and the scale is 1.0.
            string xrms = Marshal.PtrToStringUTF8(xResourceString) ?? "";
            // With newlines and tabs removed, a key and value separated by a tab read as
            // Xft.dpi:120 and match the pattern.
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

            // For example, 120 gives 120 / 96.0 = 1.25, and a missing entry leaves 96 for a scale
            // of 1.0.
            return Dpi / 96.0;
        }
        catch (Exception ex)
        {
            Logger.Error("X11 Dpi 转换出错:", true);
            Logger.Error(ExceptionExtension.GetMessageAndStackTrace(ex, "GetDpiScale"), true);
            return 1.0;
        }
    }


    public void OpenUrl(string url)
    {
        var started = false;
        string argument = url;
        foreach (string command in osxCommands)
            try
            {
                if (started)
                    break;

                var parts = command.Split(' ', 2);
                ProcessStartInfo currentProcess = new ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] + " " + argument : argument);
                currentProcess.CreateNoWindow = true;
                Process.Start(currentProcess);
                started = true;
                break;
            }
            catch
            {
                // A launcher that fails to start is logged and the next one is tried. If none
                // starts, nothing is opened and no error reaches the caller.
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
            // Bash runs until its input ends, so closing the input is what lets it exit.
            p.StandardInput.Close();
            // Output is read to the end before WaitForExit, which keeps a full pipe from stalling
            // the child.
            var outputResult = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            p.Dispose();
            // Output that ends in a newline gives a final empty element.
            var strArr = outputResult.Split('\n');
            return strArr;
        }
        catch (Exception e)
        {
            // Any failure returns an empty array rather than throwing.
            var strArr = new string[0];
            return strArr;
        }
    }

    public void AddAccess777Rule(string path)
    {
        AddAccessRule(path, 0x1ff);
    }

    /// <summary>
    /// The catches cover failures to load or call into libc. RuntimeWrappedException wraps thrown
    /// objects that do not derive from Exception.
    /// </summary>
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
