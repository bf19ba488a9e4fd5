/*
 * Supplies IFormulas for Windows: the scale comes from the screen DPI, and links open through the
 * shell's URL handler. ExecuteCommand returns an empty array and AddAccess777Rule does nothing.
 */
using System;
using System.Diagnostics;
using DrabeTia.Util.Platform;

namespace DrabeTia.Util.Platform;

public class Win32Formulas : IFormulas
{
    public double GetDpiScale()
    {
         using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
            // A 120 DPI screen gives 120 / 96 = 1.25.
            return graphics.DpiX/96D;
        }
    }

    public void OpenUrl(string url)
    {
        //https://stackoverflow.com/questions/4580263/how-to-open-in-default-browser-in-c-sharp
        // rundll32 hands the link to url.dll's FileProtocolHandler. A failure to start it
        // propagates to the caller.
        ProcessStartInfo startInfo = new ProcessStartInfo("rundll32", "url.dll,FileProtocolHandler " + url);
        startInfo.CreateNoWindow = true;
        Process.Start(startInfo);
    }
    
    public string[] ExecuteCommand(string pmCommand)
    {
        var strArr = new string[0];
        return strArr;
    }

    public void AddAccess777Rule(string path)
    {
    }
}
