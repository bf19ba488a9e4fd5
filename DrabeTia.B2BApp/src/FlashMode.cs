/*
 * The display mode the application styles are chosen by (App.SetStyles/SetResources): long mode
 * takes the new icon set and the light base dictionaries, light mode the light colour table.
 * Nothing switches them on, so the terminal runs in the dark standard mode.
 */
namespace DrabeTia.B2BApp
{
    internal static class FlashMode
    {
        public static bool IsLongMode { get; set; }

        public static bool IsLightMode { get; set; }
    }
}
