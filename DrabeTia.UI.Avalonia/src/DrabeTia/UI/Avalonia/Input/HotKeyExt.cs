/*
 * Extension methods that let an IHotKey control register and unregister global, window and control
 * hotkeys with PrivotecHotKeyManager. Each register call first runs InitHotKey on the calling
 * control, because that hook is what feeds its key presses into Execute. The unregister calls
 * leave the hook in place. The params overloads register one callback for every key combination
 * given.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DrabeTia.UI.Avalonia.Input;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Input
{
  /// <summary>
  /// 快捷键注册类
  /// </summary>
  public static class HotKeyExt
  {
    public static void RegisterGlobalHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      hotKey.InitHotKey();
      PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(key, callbackHotKey, keyModifiers);
    }

    /// <summary>
    /// A null or empty array registers nothing and does not run InitHotKey.
    /// </summary>
    public static void RegisterGlobalHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
      if (hotkeys != default(HotKeyRegisterPara[]) && hotkeys.Length > 0)
      {
        hotKey.InitHotKey();
        hotkeys.ToList().ForEach(p => PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(p.Key, calbbackHotKey, p.KeyModifiers));
      }
    }
    /// <summary>
    /// Global hotkeys are keyed only by key and modifiers, so this removes the entry whichever
    /// control registered it.
    /// </summary>
    public static void UnRegisterGlobalHotKey(this IHotKey hotKey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      PrivotecHotKeyManager.Instance.UnRegisterGlobalHotKey(key, keyModifiers);
    }

    /// <summary>
    /// The calling control itself becomes the window that owns the hotkey.
    /// </summary>
    public static void RegisterWindowHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      hotKey.InitHotKey();
      PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey, key, callbackHotKey, keyModifiers);
    }

    public static void RegisterWindowHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
      if (hotkeys != default(HotKeyRegisterPara[]) && hotkeys.Length > 0)
      {
        hotKey.InitHotKey();
        hotkeys.ToList().ForEach(p => PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey, p.Key, calbbackHotKey, p.KeyModifiers));
      }
    }

    public static void UnRegisterWindowHotKey(this IHotKey hotkey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      PrivotecHotKeyManager.Instance.UnRegisterWindowHotKey(hotkey, key, keyModifiers);
    }
    /// <summary>
    /// The hotkey belongs to the given control, but the key-down hook is installed on the calling
    /// control, not on that control.
    /// </summary>
    public static void WindowRegisterControlHotKey(this IHotKey hotKey, IControl control, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      hotKey.InitHotKey();
      PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, key, callbackHotKey, keyModifiers);
    }

    public static void WindowRegisterControlHotKey(this IHotKey hotKey, IControl control, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
      if (hotkeys != default(HotKeyRegisterPara[]) && hotkeys.Length > 0)
      {
        hotKey.InitHotKey();
        hotkeys.ToList().ForEach(p => PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, p.Key, calbbackHotKey, p.KeyModifiers));
      }
    }

    /// <summary>
    /// Removes the registration but leaves in place the key-down hook that InitHotKey installed.
    /// </summary>
    public static void WindowUnRegisterControlHotKey(this IHotKey hotkey, IControl control, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(control, key, keyModifiers);
    }


    /// <summary>
    /// The calling control is both the hook owner and the control that owns its own hotkey.
    /// </summary>
    public static void RegisterControlHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      hotKey.InitHotKey();
      PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey, key, callbackHotKey, keyModifiers);
    }

    public static void RegisterControlHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
    {
      if (hotkeys != default(HotKeyRegisterPara[]) && hotkeys.Length > 0)
      {
        hotKey.InitHotKey();
        hotkeys.ToList().ForEach(p => PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey, p.Key, calbbackHotKey, p.KeyModifiers));
      }
    }

    public static void UnRegisterControlHotKey(this IHotKey hotkey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(hotkey, key, keyModifiers);
    }
  }
}
