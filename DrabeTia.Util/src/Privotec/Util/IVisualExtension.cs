/*
 * Searches the visual tree. GetVisualChild returns the first descendant of type T with the given
 * Name, searching depth first; GetVisualChildren collects every descendant of type T into a list.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Privotec.Util
{
    public static class IVisualExtension
    {
        /// <summary>
        /// 获得子元素
        ///  在xaml里设置别名
        /// </summary>
        public static T GetVisualChild<T>(this Visual visual, string name) where T : Visual
        {
            if (visual == null) return null;
            var children = visual.GetVisualChildren();

            for (int i = 0; i < children.Count(); i++)
            {
                var child = children.ElementAt(i);
                if (child is T && ((T)child).Name == name)
                {
                    return (T)child;
                }

                // The search goes into a child's subtree before moving to the next sibling, so a
                // deeper match under an earlier child wins over a later direct child.
                var descendant = child.GetVisualChild<T>(name);
                if (descendant != null)
                    return descendant;
            }

            return null;
        }

        /// <summary>
        /// Adds every visual descendant of type T to the list, parents before their children.
        /// </summary>
        public static void GetVisualChildren<T>(this Visual visual, ref System.Collections.Generic.List<T> list)
        {
            // The list must be non-null; it is only appended to, never cleared.
            if (visual == null) return;
            foreach (var child in visual.GetVisualChildren())
            {
                if (child is T item) list.Add(item);
                child.GetVisualChildren(ref list);
            }
        }
    }
}
