/*
 * Shared cursor instances for standard pointer shapes. They are created once when the type loads
 * and reused by every control that assigns them, so disposing one would affect all users.
 */
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Helpers
{   
    public static class Cursors
    {
        /// <summary>
        /// ArrowCursor
        /// </summary>
        public static readonly Cursor Arrow = new Cursor(StandardCursorType.Arrow);
        /// <summary>
        /// HandCursor
        /// </summary>
        public static readonly Cursor Hand = new Cursor(StandardCursorType.Hand);
        /// <summary>
        /// 自动调整形状,横向
        /// </summary>
        public static readonly Cursor SizeWestEast = new Cursor(StandardCursorType.SizeWestEast);

        public static readonly Cursor SizeAll = new Cursor(StandardCursorType.SizeAll);
    }
}
