/*
 * Creates each cursor once at type initialization, so every caller shares one instance.
 */
using Avalonia.Input;

namespace DrabeTia.Page.Helpers;

public static class Cursors {
  public static readonly Cursor Arrow = new Cursor(StandardCursorType.Arrow);
  public static readonly Cursor Hand = new Cursor(StandardCursorType.Hand);
}
