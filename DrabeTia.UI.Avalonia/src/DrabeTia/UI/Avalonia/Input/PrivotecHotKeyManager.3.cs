/*
 * Keeps one shared table of hot-key callbacks keyed by control, key and modifiers, where a null
 * control marks a global binding, plus a list with one entry per binding that acts as a quick
 * filter. Window and control bindings are also pushed into FocusTreeManager as HotKeyContainer
 * records. Execute asks that manager which container answers a key press and falls back to the
 * global binding when it returns none. Registration and removal go through these methods so that
 * the dictionary, the list and the focus tree stay in step. The focus helpers let a caller save
 * the current focus before a hot key runs and restore it afterwards.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Input
{
    /// <summary>
    /// HotKey管理器
    /// 创建快捷键管理器，用于注册、取消注册和处理快捷键事件
    /// </summary>
    public class PrivotecHotKeyManager
    {
        #region Field
        /// <summary>
        /// Focused element and focus scope captured by ReserveHotKeyFocus; null when nothing is
        /// waiting to be restored.
        /// </summary>
        private Tuple<IInputElement, IFocusScope> _reserveFocus;
        /// <summary>
        /// Callback per binding. A null control in the key means a global hot key, so the same key
        /// combination can be bound once globally and once per control.
        /// </summary>
        private readonly Dictionary<(IControl control, Key key, KeyModifiers keyModifiers), HotKeyEventHandler> _handlers = new Dictionary<(IControl, Key, KeyModifiers), HotKeyEventHandler>();
        /// <summary>
        /// Holds one entry per binding, so duplicates are expected: Ctrl+S bound globally and on
        /// one window appears twice, and removing the window binding leaves one entry, so Execute
        /// still reacts to Ctrl+S.
        /// </summary>
        private readonly List<(Key key, KeyModifiers keyModifiers)> _registerKeys = new List<(Key, KeyModifiers)>();
        #endregion

        #region Property      
        /// <summary>
        /// Record handed to FocusTreeManager for one window or control binding; Execute reads its
        /// Control to look up the callback in _handlers.
        /// </summary>
        internal class HotKeyContainer
        {
            public IControl Control { get; set; }
            public HotKeyType HotKeyType { get; set; }
            public Key Key { get; set; }
            public KeyModifiers KeyModifiers { get; set; }
        }
        #endregion

        #region  Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        private PrivotecHotKeyManager()
        {
        }

        /// <summary>
        /// 快捷键管理器单例
        /// </summary>
        public static PrivotecHotKeyManager Instance { get; } = new PrivotecHotKeyManager();
        #endregion

        #region Method  
        #region  Internal
        /// <summary>
        /// 注册全局热键（不绑定控件）
        /// <para>key：热键，keyModifiers：按键附加功能（alt，shit等）组合按键</para>
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="callbackHotKey">触发回调</param>
        /// <param name="keyModifiers">组合键</param>
        internal void RegisterGlobalHotKey(Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // Global bindings use a null control as the first part of the dictionary key.
            var handler = (default(IControl), key, keyModifiers);
            // An entry is added to _registerKeys only for a new binding. Re-registering just swaps
            // the callback, so the number of list entries per key combination still matches the
            // number of bindings.
            if (!_handlers.ContainsKey(handler))
            {
                //添加全局快捷键
                _handlers.Add(handler, callbackHotKey);
                _registerKeys.Add((key, keyModifiers));
            }
            else
            {
                _handlers[handler] = callbackHotKey;
            }
        }

        /// <summary>
        /// 取消注册全局热键
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">组合键</param>
        internal void UnRegisterGlobalHotKey(Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            var handler = (default(IControl), key, keyModifiers);
            // Only an existing binding removes an entry from _registerKeys, so entries counted for
            // other bindings of the same combination stay in place.
            if (_handlers.ContainsKey(handler))
            {
                //移除全局快捷键
                _handlers.Remove(handler);
                _registerKeys.Remove((key, keyModifiers));
            }
        }

        /// <summary>
        /// 窗体注册热键
        /// </summary>
        /// <param name="window">需要绑定快捷建的窗体</param>
        /// <param name="key">主键</param>
        /// <param name="callbackHotKey">触发回调</param>
        /// <param name="keyModifiers">组合键</param>
        internal void RegisterWindowHotKey(IControl window, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            Register(window, key, HotKeyType.Window, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 窗体取消注册热键
        /// </summary>
        /// <param name="window">需要绑定快捷键的窗体</param>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">组合键</param>
        internal void UnRegisterWindowHotKey(IControl window, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            UnRegister(window, key, HotKeyType.Window, keyModifiers);
        }

        /// <summary>
        /// 窗体的控件注册热键
        /// </summary>
        /// <param name="control">需要绑定快捷键的控件</param>
        /// <param name="key">主键</param>
        /// <param name="callbackHotKey">触发回调</param>
        /// <param name="keyModifiers">组合键</param>
        internal void RegiterControlHotKey(IControl control, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            Register(control, key, HotKeyType.Control, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 窗体的控件取消注册热键
        /// </summary>
        /// <param name="control">需要绑定快捷键的控件</param>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">组合键</param>
        internal void UnRegisterControlHotKey(IControl control, Key key, KeyModifiers keyModifiers)
        {
            UnRegister(control, key, HotKeyType.Control, keyModifiers);
        }

        /// <summary>
        /// 取消注册所有热键
        /// </summary>
        /// <param name="control">需要取消绑定快捷键的控件</param>
        internal void UnRegisterAllHotKey(IControl control)
        {
            // RemoveControl returns a list of controls for the given control. Every dictionary
            // binding owned by any of them is dropped, together with one matching _registerKeys
            // entry per binding.
            FocusTreeManager.Instance.RemoveControl(control).ForEach(child =>
            {
                // Keys are collected into a list first because the dictionary cannot be modified
                // while it is being enumerated.
                var handlerRemoves = _handlers.Where((t) => t.Key.control == child).Select((t) => t.Key).ToList();
                handlerRemoves.ForEach((handler) =>
                {
                    _handlers.Remove(handler);
                    _registerKeys.Remove((handler.key, handler.keyModifiers));
                });
            });
        }
        #endregion

        #region External
        /// <summary>
        /// Dispatches a key press. Nothing happens unless at least one binding uses this exact key
        /// and modifier pair.
        /// </summary>
        public void Execute(Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            if (_registerKeys.Contains((key, keyModifiers)))
            {
                HotKeyType keyType;
                IControl control = null;
                // FocusTreeManager decides which window or control binding applies. A null result
                // means none does, and the global binding is tried instead.
                HotKeyContainer hotKeyContainer = FocusTreeManager.Instance.GetHotKeyContainer(key, keyModifiers);
                HotKeyEventHandler handler;
                if (hotKeyContainer == null)
                {
                    handler = GetGlobalHotKeyHandler(key, keyModifiers);
                    keyType = HotKeyType.Global;
                }
                else
                {
                    // The container's control plus the pressed keys rebuild the dictionary key. If
                    // that binding is missing, handler stays null and nothing is invoked.
                    var handlerKey = (hotKeyContainer.Control, key, keyModifiers);
                    _handlers.TryGetValue(handlerKey, out handler);
                    control = hotKeyContainer.Control;
                    keyType = hotKeyContainer.HotKeyType;
                }

                if (handler != null)
                {
                    // The sender is null for global hot keys and the bound control otherwise;
                    // HotKeyType tells the callback which kind of binding matched.
                    handler?.Invoke(control, new HotKeyEventArgs
                    {
                        Key = key,
                        KeyModifiers = keyModifiers,
                        HotKeyType = keyType
                    });
                }
            }
        }

        /// <summary>
        /// 保留热键执行时的焦点
        /// </summary>
        public void ReserveHotKeyFocus()
        {
            // Overwrites any earlier capture that has not yet been restored.
            _reserveFocus = new Tuple<IInputElement, IFocusScope>(FocusManager.Instance.Current, FocusManager.Instance.Scope);
        }

        /// <summary>
        /// 根据保留的焦点记录，恢复热键执行后的焦点
        /// </summary>
        public void RecoverHotKeyFocus()
        {
            if (_reserveFocus != null)
            {
                // The field is cleared before restoring, so each capture is restored at most once
                // and a second call without a new capture does nothing.
                Tuple<IInputElement, IFocusScope> reserveFocus = _reserveFocus;
                _reserveFocus = null;
                if (reserveFocus.Item2 != null)
                {
                    // The scope is set before the element is focused. Either step is skipped when
                    // that part was null at capture time.
                    FocusManager.Instance.SetFocusScope(reserveFocus.Item2);
                }
                if (reserveFocus.Item1 != null)
                {
                    FocusManager.Instance.Focus(reserveFocus.Item1);
                }
            }
        }
        #endregion

        #region Private method
        /// <summary>
        /// 注册热键执行回调
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="hotKeyType">控件类型</param>
        /// <param name="callbackHotKey">触发回调</param>
        /// <param name="focusControl">需要绑定快捷建的控件</param>
        /// <param name="keyModifiers">组合键</param>
        private void Register(IControl focusControl, Key key, HotKeyType hotKeyType, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // Same dictionary key shape as global bindings, but with the window or control in
            // place of null.
            var handler = (focusControl, key, keyModifiers);
            if (!_handlers.ContainsKey(handler))
            {
                //添加控件绑定快捷键
                _handlers.Add(handler, callbackHotKey);
                _registerKeys.Add((key, keyModifiers));
            }
            else
            {
                // For an existing binding the callback is replaced and the old focus-tree record
                // is removed before the new one is added below, so the tree does not receive a
                // second record for the same binding.
                _handlers[handler] = callbackHotKey;
                FocusTreeManager.Instance.RemoveControl(focusControl, key, keyModifiers, hotKeyType);
            }
            //添加控件绑定快捷
            FocusTreeManager.Instance.AddControl(new HotKeyContainer
            {
                Control = focusControl,
                HotKeyType = hotKeyType,
                Key = key,
                KeyModifiers = keyModifiers
            });
        }

        /// <summary>
        /// 取消注册热键执行回调
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="hotKeyType">控件类型</param>
        /// <param name="control">需要绑定快捷建的控件</param>
        /// <param name="keyModifiers">组合键</param>
        private void UnRegister(IControl control, Key key, HotKeyType hotKeyType, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            var handler = (control, key, keyModifiers);

            // The focus-tree record is removed even when no callback is stored, while
            // _registerKeys loses an entry only when a dictionary binding was actually removed.
            FocusTreeManager.Instance.RemoveControl(control, key, keyModifiers, hotKeyType);
            if (_handlers.Remove(handler))
            {
                _registerKeys.Remove((key, keyModifiers));
            }
        }

        /// <summary>
        /// 获取全局热键回调
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">组合按键</param>
        /// <returns></returns>
        private HotKeyEventHandler GetGlobalHotKeyHandler(Key key, KeyModifiers keyModifiers)
        {
            // TryGetValue leaves handler null when no global binding exists, and Execute then
            // invokes nothing.
            _handlers.TryGetValue((default(IControl), key, keyModifiers), out var handler);
            return handler;
        }
        #endregion
        #endregion
    }
}
