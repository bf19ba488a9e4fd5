/*
 * Lets any control opt into hotkeys through default interface methods and extension calls that
 * forward to PrivotecHotKeyManager. Every register extension first calls InitHotKey, which wires
 * exactly one KeyDown handler and one detach handler on the implementing control. The KeyDown
 * handler passes each key press to Execute and marks the press handled only when a callback ran.
 * When the control leaves the logical tree, all hotkeys of it and its children are unregistered
 * and both handlers are unhooked, so a control that is attached again must register its hotkeys
 * anew. HotKeyRegisterPara carries one key and modifier pair for the batch overloads.
 */
using System.Reactive.Subjects;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace DrabeTia.UI.Avalonia.Input;

/// <summary>
/// 热键接口
/// </summary>
public interface IHotKey
{
    /// <summary>
    /// 初始化热键
    /// </summary>
    public void InitHotKey()
    {
        // Only a Control can hold routed-event handlers. For any other implementer this method
        // does nothing, although a global registration made afterwards still reaches the manager.
        if (this is Control control)
        {
            // Removing before adding keeps a single subscription however often the register
            // extensions call InitHotKey. The method-group delegates compare equal because they
            // bind the same instance and method.
            control.RemoveHandler(InputElement.KeyDownEvent,IHotKey_KeyDown);
            // With Direct plus Bubble, presses raised on this control or bubbling up from its
            // descendants reach the handler, unless something below has already marked them
            // handled.
            control.AddHandler(InputElement.KeyDownEvent, IHotKey_KeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);

            // The detach event uses the same remove-then-add pattern, so repeated InitHotKey calls
            // never stack cleanup handlers.
            control.DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
            control.DetachedFromLogicalTree += IHotKey_DetachedFromLogicalTree;
        }

    }

    /// <summary>
    /// 脱离逻辑树
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void IHotKey_DetachedFromLogicalTree(object? sender, LogicalTreeAttachmentEventArgs e)
    {
        if (this is Control control)
        {
            // Clears the manager's tables for this control's subtree before unhooking, so no
            // callback keyed to a detached control can fire later.
            PrivotecHotKeyManager.Instance.UnRegisterAllHotKey(control);
            control.RemoveHandler(InputElement.KeyDownEvent, IHotKey_KeyDown);
            // Unsubscribing here makes detach cleanup run once; the next InitHotKey call hooks up
            // both handlers again.
            control.DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
        }
    }
    
    /// <summary>
    /// 快捷键调用函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void IHotKey_KeyDown(object? sender, KeyEventArgs e)
    {
        // sender is the control this handler is attached to, not necessarily the focused element.
        // Handled becomes true only when a callback ran, so unmatched keys keep bubbling to outer
        // handlers.
        e.Handled = PrivotecHotKeyManager.Instance.Execute(sender as Control, e.Key, e.KeyModifiers);
    }
}

/// <summary>
/// 热键扩展方法
/// </summary>
public static class HotKeyExt
{
    /// <summary>
    /// 注册全局快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    public static void RegisterGlobalHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey,
        KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // Global callbacks are reached through the KeyDown handler that InitHotKey installs on
        // this control.
        hotKey.InitHotKey();
        PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(key, callbackHotKey, keyModifiers);
    }

    /// <summary>
    /// 批量样注册快捷键方法
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="calbbackHotKey"></param>
    /// <param name="hotkeys"></param>
    public static void RegisterGlobalHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
        // A null or empty batch returns before InitHotKey, so the control stays unwired.
        if (hotkeys == null || hotkeys.Length == 0)
            return;
        hotKey.InitHotKey();
        foreach (var hotkey in hotkeys)
        {
            // Every key in a batch shares one callback, which can tell the keys apart by the Key
            // and KeyModifiers in HotKeyEventArgs.
            PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(hotkey.Key, calbbackHotKey, hotkey.KeyModifiers);
        }
    } 

    /// <summary>
    /// 注销全局快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    public static void UnRegisterGlobalHotKey(this IHotKey hotKey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // Unregistering leaves the KeyDown handler in place until the control is detached.
        PrivotecHotKeyManager.Instance.UnRegisterGlobalHotKey(key, keyModifiers);
    }

    /// <summary>
    /// 注册窗口快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    public static void RegisterWindowHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey,
        KeyModifiers keyModifiers = KeyModifiers.None)
    {
        hotKey.InitHotKey();
        // hotKey as Control is null for non-control implementers, and the manager then ignores the
        // registration.
        PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey as Control, key, callbackHotKey, keyModifiers);
    }

    /// <summary>
    /// 批量样注册快捷键方法
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="calbbackHotKey"></param>
    /// <param name="hotkeys"></param>
    public static void RegisterWindowHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
        if (hotkeys == null || hotkeys.Length == 0)
            return;
        hotKey.InitHotKey();
        foreach (var hotkey in hotkeys)
        {
            PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey as Control, hotkey.Key, calbbackHotKey, hotkey.KeyModifiers);
        }
    }
    /// <summary>
    /// 注销窗口快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    public static void UnRegisterWindowHotKey(this IHotKey hotKey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        PrivotecHotKeyManager.Instance.UnRegisterWindowHotKey(hotKey as Control, key, keyModifiers);
    }

    /// <summary>
    /// 注册局部快捷键
    /// </summary>
    /// <param name="control"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    public static void WindowRegisterControlHotKey(this IHotKey hotKey, Control control, Key key, HotKeyEventHandler callbackHotKey,
        KeyModifiers keyModifiers = KeyModifiers.None)
    {
        hotKey.InitHotKey();
        // The handler is installed on the calling IHotKey control while the registration belongs
        // to the given control. Presses raised in that control reach Execute when they bubble up
        // to this handler.
        PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, key, callbackHotKey, keyModifiers);
    }

    /// <summary>
    /// 批量样注册快捷键方法
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="calbbackHotKey"></param>
    /// <param name="hotkeys"></param>
    public static void WindowRegisterControlHotKey(this IHotKey hotKey, Control control, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
        if (hotkeys == null || hotkeys.Length == 0)
            return;
        hotKey.InitHotKey();
        foreach (var hotkey in hotkeys)
        {
            PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, hotkey.Key, calbbackHotKey, hotkey.KeyModifiers);
        }
    }
    /// <summary>
    /// 注销窗口快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    public static void WindowUnRegisterControlHotKey(this IHotKey hotkey, Control control, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        // The manager's UnRegisterControlHotKey has no default for modifiers; this extension
        // supplies None.
        PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(control, key, keyModifiers);
    }

    /// <summary>
    /// 注册局部快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    public static void RegisterControlHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey,
        KeyModifiers keyModifiers = KeyModifiers.None)
    {
        hotKey.InitHotKey();
        // Registers against the implementing control itself, so the focus tree can match it when
        // the key arrives there.
        PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey as Control, key, callbackHotKey, keyModifiers);
    }

    /// <summary>
    /// 批量样注册快捷键方法
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="calbbackHotKey"></param>
    /// <param name="hotkeys"></param>
    public static void RegisterControlHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
        if (hotkeys == null || hotkeys.Length == 0)
            return;
        hotKey.InitHotKey();
        foreach (var hotkey in hotkeys)
        {
            PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey as Control, hotkey.Key, calbbackHotKey, hotkey.KeyModifiers);
        }
    }

    /// <summary>
    /// 注销局部快捷键
    /// </summary>
    /// <param name="hotKey"></param>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    public static void UnRegisterControlHotKey(this IHotKey hotKey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
        PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(hotKey as Control, key, keyModifiers);
    }
}

/// <summary>
/// 热键参数
/// </summary>
public class HotKeyRegisterPara
{
    /// <summary>
    /// 热键
    /// </summary>
    public Key Key { get; protected set; }
    /// <summary>
    /// 热键扩展按键
    /// </summary>
    public KeyModifiers KeyModifiers { get; protected set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="key"></param>
    public HotKeyRegisterPara(Key key)
    {
        // Modifiers stay at their default, None, so this constructor describes a bare key.
        this.Key = key;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="key"></param>
    /// <param name="keyModifiers"></param>
    public HotKeyRegisterPara(Key key, KeyModifiers keyModifiers)
    {
        this.Key = key;
        this.KeyModifiers = keyModifiers;
    }
}
