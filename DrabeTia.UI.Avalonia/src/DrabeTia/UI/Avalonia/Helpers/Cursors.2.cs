/*
 * Shared Cursor instances for four standard Avalonia cursor types, created once when the class is
 * first used so controls can reuse them instead of building new ones.
 */
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Helpers
{
    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor(StandardCursorType.Arrow);
        public static readonly Cursor Hand = new Cursor(StandardCursorType.Hand);
        public static readonly Cursor SizeWestEast = new Cursor(StandardCursorType.SizeWestEast);
        public static readonly Cursor SizeAll = new Cursor(StandardCursorType.SizeAll);

    }
}
