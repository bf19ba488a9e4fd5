/*
 * Provides shared Avalonia cursor instances for the standard arrow, hand and sizing shapes. It
 * also walks a user control's parent chain upward to find the Window that hosts it.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using System.Security.Cryptography;

namespace DrabeTia.UI.Avalonia.Helpers
{
    public static class Cursors
    {
        /// <summary>
        /// Shown when cursor doesn't override it. (Defined by OS)
        /// </summary>
        public static readonly Cursor Arrow = new Cursor(StandardCursorType.Arrow);
        //
        // 摘要:
        //     The pointing hand cursor that typically indicates a link.
        public static readonly Cursor Hand = new Cursor(StandardCursorType.Hand);
        //
        // 摘要:
        //     The double-headed arrow pointing west and east that typically indicates something
        //     that can be horizontally resized.
        public static readonly Cursor SizeWestEast = new Cursor(StandardCursorType.SizeWestEast);
        //
        // 摘要:
        //     The four-headed sizing cursor, which consists of four joined arrows that point
        //     north, south, east, and west.
        public static readonly Cursor SizeAll = new Cursor(StandardCursorType.SizeAll);
    }

    public static class Helper
    {
        /// <summary>
        /// 获取控件所属窗口
        /// </summary>
        /// <returns></returns>
        public static Window GetParentWindow(UserControl userControl)
        {
            // The search begins with the control's parent, so the control itself is never tested.
            // A parent that is not a Control ends the walk early, because the cast yields null.
            Control control = userControl;
            // 限制迭代最大层数为10
            for (int i = 0; i < 10; i++)
            {
                if (control is null) break;
                var parent = control.Parent;
                if (parent is not null)
                {
                    if (parent is Window)
                    {
                        return parent as Window;
                    }
                }
                control = parent as Control;
            }

            // A control more than ten levels deep, or one not yet attached, gets a brand-new
            // unshown Window instead of null. Callers therefore always receive a usable instance.
            return new Window();
        }
    }
}
