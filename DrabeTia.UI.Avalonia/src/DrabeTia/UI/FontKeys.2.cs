/*
 * Holds the resource key that names the default font family.
 */
namespace DrabeTia.UI
{
    public sealed class FontKeys
    {
        private FontKeys()
        {
        }
        public static string DefaultFamily { get; } = "FontFamily.Default";
    }
}
