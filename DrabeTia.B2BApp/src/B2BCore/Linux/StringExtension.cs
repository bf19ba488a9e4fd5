/*
 * Adds a string extension that runs the string as a bash command line and returns its standard
 * output; LinuxOperatingSystemUtility uses it to read /proc/version.
 */
using System;
using System.Diagnostics;
using System.IO;
using Avalonia.Controls;

namespace DrabeTia.B2BApp.B2BCore.Linux
{
    public static class StringExtension
    {
        /// <summary>
        /// æ§è¡shellå½ä»¤ 
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static string Bash(this string cmd)
        {
            // Stays empty on any failure before output is read, because the catch below swallows
            // exceptions and execution falls through to the return.
            var output = string.Empty;
            try
            {
                // Escapes only double quotes, because the command is wrapped in double quotes for
                // -c. For example, echo "a" becomes -c "echo \"a\"".
                var escapedArgs = cmd.Replace("\"", "\\\""); 
                using (var process = new Process()) 
                { 
                    process.StartInfo = new ProcessStartInfo
                    {
                        FileName = "/bin/bash", 
                        Arguments = $"-c \"{escapedArgs}\"", 
                        RedirectStandardOutput = true, 
                        UseShellExecute = false, 
                        CreateNoWindow = true
                    }; 
                    process.Start();
                    // ReadToEnd blocks until the process closes its output, so all output is
                    // captured before the wait and kill.
                    output = process.StandardOutput.ReadToEnd(); 
                    process.WaitForExit(1500); 
                    // output is already assigned at this point, so if Kill throws, the catch still
                    // lets the captured text be returned.
                    process.Kill(); 
                } 
            }
            catch  
            {
                
            }
            return output;
        }

        /// <summary>
        /// Window icon from an image file (App's Privotec.App.ico); null when the file is missing.
        /// </summary>
        public static WindowIcon LoadWindowIconByUrl(this string path)
        {
            return File.Exists(path) ? new WindowIcon(path) : null;
        }
    }
}
