/*
 * Finds the nearest visual ancestor of a given type, such as the chart root a chart registers its
 * pointer events with.
 */
using Avalonia;
using Avalonia.VisualTree;

namespace DrabeTia.Widgets
{
    internal static class VisualParentExtensions
    {
        public static T GetParent<T>(this Visual visual) where T : class
        {
            for (var parent = visual?.GetVisualParent(); parent != null; parent = parent.GetVisualParent())
                if (parent is T found) return found;
            return null;
        }
    }
}
