/*
 * Scope of a registered hot key (global, the focused window, or one control of it) and the
 * callback a hot key runs.
 */
namespace DrabeTia.UI.Avalonia.Input;

public enum HotKeyType
{
    Global,
    Window,
    Control,
}

public delegate void HotKeyEventHandler(object sender, HotKeyEventArgs e);
