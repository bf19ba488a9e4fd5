/*
 * Provides a resource dictionary for drawing resources, but Populate adds no entries, so Build
 * always returns a new, empty ResourceDictionary.
 */
namespace DrabeTia.UI.Avalonia.Theme.Svgs
{
    internal static class DrawingGroupResources
    {
        public static void Populate(global::System.IServiceProvider serviceProvider, global::Avalonia.Controls.ResourceDictionary resources)
        {
        }

        public static global::Avalonia.Controls.ResourceDictionary Build(global::System.IServiceProvider serviceProvider)
        {
            var resources = new global::Avalonia.Controls.ResourceDictionary();
            Populate(serviceProvider, resources);
            return resources;
        }
    }
}
