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

                var descendant = child.GetVisualChild<T>(name);
                if (descendant != null)
                    return descendant;
            }

            return null;
        }
    }
}
