/*
 * Returns true only when the current application is an App whose IsPreRelease is true.
 */
using Avalonia;

namespace DrabeTia.B2BApp.B2BCore
{
    internal static class ApplicationExtension
    {
        public static bool IsPreRelease(this Application application)
        {
            return (application as App)?.IsPreRelease == true;
        }
    }
}
