/*
 * Keeps one process-wide table of hotkey callbacks and resolves each key press to at most one of
 * them. Registrations are keyed by owner control, key and modifiers, and a null owner marks a
 * global hotkey. Window and control registrations are also handed to FocusTreeManager as
 * HotKeyContainer entries. Execute asks that manager which container matches the sender, falls
 * back to the global entry when none does, and invokes the callback. A parallel list of key pairs
 * lets Execute reject unregistered keys before any lookup, so every add or remove has to update
 * both collections together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace DrabeTia.UI.Avalonia.Input;

/// <summary>
/// 热键管理类
/// </summary>
public class PrivotecHotKeyManager
{
    /// <summary>
    /// The private constructor makes this the only instance, so every window and control registers
    /// into the same tables.
    /// </summary>
    public static PrivotecHotKeyManager Instance { get; } = new PrivotecHotKeyManager();

    /// <summary>
    /// 可注册的全局热键对象，焦点无关
    /// </summary>
    private readonly Dictionary<(Control, Key, KeyModifiers), HotKeyEventHandler> _handlers = new();

    /// <summary>
    /// 已注册快捷键临时记录
    /// </summary>
    private readonly List<(Key, KeyModifiers)> _registerKeys = new();

    /// <summary>
    /// Focused element saved by ReserveHotKeyFocus and given back by RecoverHotKeyFocus; it is null
    /// when nothing is reserved.
    /// </summary>
    private IInputElement? _reserveFocus = null;

    /// <summary>
    /// 构造
    /// </summary>
    private PrivotecHotKeyManager()
    {
    }

    /// <summary>
    /// 注册热键
    /// </summary>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    internal void RegisterGlobalHotKey(Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // A tuple whose Control is null is the global slot, so a global registration and
        // per-control registrations of the same key can sit side by side in _handlers.
        var hotkey = (null as Control, key, keyModifiers);
        if (!_handlers.ContainsKey(hotkey))
        {
            _handlers.Add(hotkey, callbackHotKey);
            // _registerKeys gets one entry per owner of a key pair, so it acts as a count.
            // List.Remove later drops a single occurrence, and the pair stays known while other
            // owners still hold it.
            _registerKeys.Add((key, keyModifiers));
        }
        else
        {
            // Registering an existing global key again only swaps the callback; _registerKeys is
            // not appended, so the list keeps one entry for this registration.
            _handlers[hotkey] = callbackHotKey;
        }

    }

    /// <summary>
    /// Removes only the global slot; window or control registrations of the same key are left in
    /// place.
    /// </summary>
    internal void UnRegisterGlobalHotKey(Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        var hotkey = (null as Control, key, keyModifiers);
        if (_handlers.ContainsKey(hotkey))
        {
            _handlers.Remove(hotkey);
            _registerKeys.Remove((key, keyModifiers));
        }

    }

    /// <summary>
    /// 注册热键（焦点窗口，对应的windows会调用）
    /// 临时方案：扫描 Window 及其 Child 并注册Focusable = true
    /// 优先级：焦点控件的热键 > 焦点窗口热键 > 全局热键
    /// </summary>
    /// <param name="window"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    internal void RegisterWindowHotKey(Control window, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        Register(window, key, HotKeyType.Window, callbackHotKey, keyModifiers);
    }

    internal void UnRegisterWindowHotKey(Control window, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        UnRegister(window, key, HotKeyType.Window, keyModifiers);
    }

    internal void RegiterControlHotKey(Control control, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        Register(control, key, HotKeyType.Control, callbackHotKey, keyModifiers);
    }

    internal void UnRegisterControlHotKey(Control control, Key key, KeyModifiers keyModifiers)
    {
        UnRegister(control, key, HotKeyType.Control, keyModifiers);
    }

    /// <summary>
    /// 注销控件及其子控件的所有快捷键
    /// </summary>
    /// <param name="control"></param>
    internal void UnRegisterAllHotKey(Control control)
    {
        // RemoveControl returns the controls dropped from the focus tree. Only those controls'
        // entries are cleared from _handlers, and one _registerKeys entry is removed per handler.
        var children = FocusTreeManager.Instance.RemoveControl(control);
        children.ForEach(child =>
        {
            // ToList copies the matching keys first, so entries can be removed from the dictionary
            // inside ForEach without breaking the enumeration.
            _handlers.Where(t => t.Key.Item1 == child).Select(t => t.Key).ToList().ForEach(handler =>
            {
                _handlers.Remove(handler);
                _registerKeys.Remove((handler.Item2, handler.Item3));
            });
        });
    }

    /// <summary>
    /// 注册z只需要注册一次
    /// </summary>
    /// <param name="focusControl"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    private void Register(Control focusControl, Key key, HotKeyType hotKeyType, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // A null owner or callback is ignored without error, which is how window and control
        // registrations from a non-Control IHotKey end up doing nothing.
        if (focusControl == null || callbackHotKey == null)
        {
            return;
        }
        focusControl.Focusable = true; // 为了让按键事件能传播；及PreviewKeyDown
        var hotKey = (focusControl, key, keyModifiers); //注册专用：字典只认：Key和keyModifiers = 
        if (!_handlers.ContainsKey(hotKey))
        {
            _handlers.Add(hotKey, callbackHotKey);
            _registerKeys.Add((key, keyModifiers));
        }
        else
        {
            // A repeat registration replaces the callback without adding a second _registerKeys
            // entry.
            _handlers[hotKey] = callbackHotKey;
            FocusTreeManager.Instance.RemoveControl(focusControl, key, keyModifiers, hotKeyType);        // 先进行删除，多添加会有异常的        
        }

        var container = new HotKeyContainer
        {
            Control = focusControl,
            HotKeyType = hotKeyType,
            Key = key,
            KeyModifiers = keyModifiers
        };
        // A container is added on every call, new or repeated, and that entry is what
        // FocusTreeManager matches when a key arrives.
        FocusTreeManager.Instance.AddControl(container);

    }

    /// <summary>
    /// 移除快捷键
    /// </summary>
    /// <param name="control"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    private void UnRegister(Control control, Key key, HotKeyType hotKeyType, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        var hotKey = (control, key, keyModifiers);
        // The focus-tree and handler removals run whether or not the pair was registered; each
        // does nothing when its entry is absent. _registerKeys is trimmed only when a handler was removed.
        FocusTreeManager.Instance.RemoveControl(control, key, keyModifiers, hotKeyType);        // 先进行删除，多添加会有异常的        
        if (_handlers.Remove(hotKey))
        {
            _registerKeys.Remove((key, keyModifiers));
        }
    }

    /// <summary>
    /// 获取全局快捷键属性
    /// </summary>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    /// <returns></returns>
    private HotKeyEventHandler? GetGlobalHotKeyHandler(Key key, KeyModifiers keyModifiers)
    {
        // Looks up the null-owner slot and returns null when no global callback exists.
        var globalHotkey = (null as Control, key, keyModifiers);
        _handlers.TryGetValue(globalHotkey, out var handler);
        return handler;
    }

    /// <summary>
    /// 执行快捷键
    /// </summary>
    /// <param name="senderControl"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    /// <returns></returns>
    public bool Execute(Control? senderControl, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // This pre-check returns false for keys no owner ever registered, without consulting the
        // focus tree.
        if (_registerKeys.Contains((key, keyModifiers)))
        {
            HotKeyType hotKeyType;
            Control? control = null;
            // FocusTreeManager chooses the container for this sender and key. A null result means
            // no window or control registration applies, and the global slot is used.
            HotKeyContainer container = FocusTreeManager.Instance.GetHotKeyContainer(senderControl, key, keyModifiers);

            HotKeyEventHandler? handler;
            if (container == null)
            {
                // 全局热键
                handler = GetGlobalHotKeyHandler(key, keyModifiers);
                hotKeyType = HotKeyType.Global;
            }
            else
            {
                // The handler is looked up by the container's control, not by the sender, so the
                // callback that runs belongs to the matched owner.
                var hotKey = (container.Control, key, keyModifiers);
                _handlers.TryGetValue(hotKey, out handler);
                control = container.Control;
                hotKeyType = container.HotKeyType;
            }

            // Returns true only when a callback ran, so the caller can mark the event handled.
            // Global callbacks receive a null sender. For example, with Ctrl+S registered globally
            // and on a window: if the focus tree returns the window's container, the window
            // callback runs with that window as sender; otherwise the global one runs with null.
            if (handler != null)
            {
                handler(control, new HotKeyEventArgs { Key = key, KeyModifiers = keyModifiers, HotKeyType = hotKeyType });
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Focus-tree record of one registration. Its Control, Key and KeyModifiers form the same
    /// triple that _handlers is keyed by.
    /// </summary>
    internal class HotKeyContainer
    {
        public Control Control { get; set; }
        public HotKeyType HotKeyType { get; set; }
        public Key Key { get; set; }

        public KeyModifiers KeyModifiers { get; set; }
    }

    public void ReserveHotKeyFocus()
    {
        // Captures the focused element of the main window. Outside a classic desktop lifetime, or
        // with no main window, the chain yields null and nothing is reserved.
        this._reserveFocus = ((global::Avalonia.Application.Current.ApplicationLifetime as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow)?.FocusManager?.GetFocusedElement();
    }

    public void RecoverHotKeyFocus()
    {
        // Restores focus once and then clears the reservation, so a second call without a new
        // reserve does nothing.
        this._reserveFocus?.Focus();
        this._reserveFocus = null;
    }
}
