/*
 * Keeps one process-wide table of hotkey callbacks and routes each key press to at most one of
 * them. The table is keyed by control, key and modifiers, and a null control marks an
 * application-wide hotkey. The register and unregister calls keep three things in step: the table,
 * a list of registered key combinations and the FocusTreeManager entries. Execute checks that list
 * first, asks FocusTreeManager for a container for the pressed keys, and falls back to the global
 * entry when none is returned. Registering the same control, key and modifiers again replaces the
 * callback, and a separate pair of methods saves and later restores keyboard focus.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Logging;
using Avalonia.VisualTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Input
{

  /// <summary>
  /// 快捷键分冲突,以添加时的覆盖为准
  /// </summary>
  public class PrivotecHotKeyManager
  {
    /// <summary>
    /// Single shared instance; the private constructor keeps it the only one, so every registration
    /// and every Execute call see the same table.
    /// </summary>
    public static PrivotecHotKeyManager Instance { get; } = new PrivotecHotKeyManager();

    /// <summary>
    /// The key uses null as the control of a global hotkey, so a global hotkey and a control hotkey
    /// on the same keys are separate entries.
    /// </summary>
    private readonly Dictionary<(IControl control, Key key, KeyModifiers keyModifiers), HotKeyEventHandler> _handlers = new Dictionary<(IControl control, Key key, KeyModifiers keyModifiers), HotKeyEventHandler>();

    /// <summary>
    /// Holds one entry per new table entry, so a combination registered on two controls appears
    /// twice; List.Remove drops only one occurrence, so Execute still lets the combination through
    /// while another registration remains.
    /// </summary>
    private readonly List<(Key key, KeyModifiers keyModifiers)> _registerKeys = new List<(Key key, KeyModifiers keyModifiers)>();

    /// <summary>
    /// Focus element and scope saved by ReserveHotKeyFocus; null when no snapshot is pending.
    /// </summary>
    private Tuple<IInputElement, IFocusScope> _reserveFocus;
    private PrivotecHotKeyManager()
    {

    }

    #region 应用程序全局
    /// <summary>
    /// 应用程序全局，任何情况均会触发
    /// </summary>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    internal void RegisterGlobalHotKey(Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      (IControl control, Key key, KeyModifiers keyModifiers) handler = (null, key, keyModifiers);
      if (!_handlers.ContainsKey(handler))
      {
        _handlers.Add(handler, callbackHotKey);
        _registerKeys.Add((key, keyModifiers));
      }
      else
      {
        // Same key and modifiers are already global, so only the callback changes and
        // _registerKeys keeps its single entry for them.
        _handlers[handler] = callbackHotKey;
      }
    }

    internal void UnRegisterGlobalHotKey(Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      (IControl control, Key key, KeyModifiers keyModifiers) handler = (null, key, keyModifiers);
      // Removing a combination that was never registered does nothing, which keeps _registerKeys
      // matched to the table.
      if (_handlers.ContainsKey(handler))
      {
        _handlers.Remove(handler);
        _registerKeys.Remove((key, keyModifiers));
      }
    }
    #endregion

    #region 窗体快捷键
    /// <summary>
    /// 窗体级快捷键，即窗体出现时候执行的快捷键，与活动窗体所在控件无关
    /// </summary>
    /// <param name="window"></param>
    /// <param name="key"></param>
    /// <param name="callbackHotKey"></param>
    /// <param name="keyModifiers"></param>
    internal void RegisterWindowHotKey(IControl window, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      Register(window, key, HotKeyType.Window, callbackHotKey, keyModifiers);
    }

    internal void UnRegisterWindowHotKey(IControl window, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      UnRegister(window, key, HotKeyType.Window, keyModifiers);
    }
    #endregion

    #region 窗体聚焦内控件快捷键
    /// <summary>
    /// 窗体内控件快捷键，活动窗体控件聚集的时候触发，控件可以是用户控件
    /// </summary>
    /// <param name="control">活动窗体</param>
    /// <param name="key">快捷键</param>
    /// <param name="callbackHotKey">快捷键回调事件</param>
    /// <param name="keyModifiers">快捷键控制转换按键</param>
    internal void RegiterControlHotKey(IControl control, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      Register(control, key, HotKeyType.Control, callbackHotKey, keyModifiers);
    }

    internal void UnRegisterControlHotKey(IControl control, Key key, KeyModifiers keyModifiers)
    {
      UnRegister(control, key, HotKeyType.Control, keyModifiers);
    }
    #endregion

    /// <summary>
    /// Works through each control that FocusTreeManager returns after dropping this one. It removes
    /// every table entry owned by that control and one matching key-list entry per removed entry.
    /// Global entries have a null control, so they are never matched here.
    /// </summary>
    internal void UnRegisterAllHotKey(IControl control)
    {
      FocusTreeManager.Instance.RemoveControl(control)
        .ForEach(child =>
        {
          _handlers.Where(t => t.Key.control == child)
                   .Select(t => t.Key).ToList()
                   .ForEach((handler) =>
                   {
                     _handlers.Remove(handler);
                     _registerKeys.Remove((handler.key, handler.keyModifiers));
                   });
        });
    }

    public void Execute(Key key, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      // Combinations with no registration anywhere return at once, without querying the focus
      // tree.
      if (_registerKeys.Contains((key, keyModifiers)))
      {
        //寻找聚焦控件中的快捷键
        PrivotecHotKeyManager.HotKeyContainer container = FocusTreeManager.Instance.GetHotKeyContainer(key, keyModifiers);
        HotKeyEventHandler actHandler;
        HotKeyType hotKeyType;
        IControl control = null;
        // When the focus tree returns no container, the global entry is used and the callback gets
        // a null sender.
        if (container == null)
        {
          actHandler = GetGlobalHotKeyHandler(key, keyModifiers);
          hotKeyType = HotKeyType.Global;
        }
        else
        {
          var handler = (container.Control, key, keyModifiers);
          // TryGetValue leaves actHandler null when the container's control has no table entry for
          // these keys, and then no callback runs.
          _handlers.TryGetValue(handler, out actHandler);
          control = container.Control;
          hotKeyType = container.HotKeyType;
        }

        if (actHandler != default)
        {
          actHandler?.Invoke(control, new HotKeyEventArgs() { Key = key, KeyModifiers = keyModifiers, HotKeyType = hotKeyType });
        }
      }
    }

    /// <summary>
    /// 预留快捷键的焦点,在方法@see RecoverHotKeyFocus 中恢复
    /// </summary>
    public void ReserveHotKeyFocus()
    {
      // Snapshots the current element and scope; a second call before RecoverHotKeyFocus
      // overwrites the first snapshot.
      _reserveFocus = new Tuple<IInputElement, IFocusScope>(FocusManager.Instance.Current, FocusManager.Instance.Scope);
    }

    public void RecoverHotKeyFocus()
    {
      if (_reserveFocus != null)
      {
        // The snapshot is cleared first so a repeat call does nothing; the scope is restored
        // before the element is focused.
        var tmpFocus = _reserveFocus;
        _reserveFocus = null;
        if (tmpFocus.Item2 != null)
        {
          FocusManager.Instance.SetFocusScope(tmpFocus.Item2);
        }
        if (tmpFocus.Item1 != null)
        {
          FocusManager.Instance.Focus(tmpFocus.Item1);
        }
      }
    }

    #region private
    private void Register(IControl focusControl, Key key, HotKeyType hotKeyType, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      (IControl control, Key key, KeyModifiers keyModifiers) handler = (focusControl, key, keyModifiers);
      // A new entry also adds the combination to _registerKeys; an existing entry only swaps its
      // callback.
      if (!_handlers.ContainsKey(handler))
      {
        _handlers.Add(handler, callbackHotKey);
        _registerKeys.Add((key, keyModifiers));
      }
      else
      {
        _handlers[handler] = callbackHotKey;
        FocusTreeManager.Instance.RemoveControl(focusControl, key, keyModifiers, hotKeyType);
      }
      // Runs on both paths, so every register call adds a focus-tree container that records the
      // hotkey type.
      FocusTreeManager.Instance.AddControl(new HotKeyContainer() { Control = focusControl, HotKeyType = hotKeyType, Key = key, KeyModifiers = keyModifiers });
    }
    private void UnRegister(IControl control, Key key, HotKeyType hotKeyType, KeyModifiers keyModifiers = KeyModifiers.None)
    {
      (IControl control, Key key, KeyModifiers keyModifiers) handler = (control, key, keyModifiers);
      FocusTreeManager.Instance.RemoveControl(control, key, keyModifiers, hotKeyType);
      if (_handlers.Remove(handler))
      {
        _registerKeys.Remove((key, keyModifiers));
      }
    }

    /// <summary>
    /// Looks up the null-control entry and returns null when no global hotkey uses these keys.
    /// </summary>
    private HotKeyEventHandler GetGlobalHotKeyHandler(Key key, KeyModifiers keyModifiers)
    {
      (IControl control, Key key, KeyModifiers keyModifiers) handler = (null, key, keyModifiers);
      _handlers.TryGetValue(handler, out var hotKeyEventHandler);
      return hotKeyEventHandler;
    }
    #endregion


    /// <summary>
    /// Entry stored in FocusTreeManager and returned to Execute; it names the control that owns a
    /// hotkey and whether that hotkey was registered as a window or a control hotkey.
    /// </summary>
    internal class HotKeyContainer
    {
      public IControl Control { get; set; }
      public HotKeyType HotKeyType { get; set; }
      public Key Key { get; set; }
      public KeyModifiers KeyModifiers { get; set; }

    }
  }
}
