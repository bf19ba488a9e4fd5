/*
 * Extension methods let any IHotKey control register and unregister key-plus-modifier shortcuts in
 * three scopes, global, window and control, each forwarding to the shared PrivotecHotKeyManager
 * singleton. Every register method first calls InitHotKey on the receiver, so its KeyDown handler,
 * which passes presses to the manager, is attached before the binding is made. Batch overloads
 * take HotKeyRegisterPara values and bind one callback to each of them in order. Unregister
 * methods only call the manager and attach no handlers.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Input
{
    /// <summary>
    /// 扩展热键管理
    /// </summary>
    public static class HotKeyExt
    {
        #region Global
        /// <summary>
        /// 注册全局快捷键
        /// </summary>
        /// <param name="key">主键（单个字母：default；或者功能键combineKey</param>
        /// <param name="callbackHotKey">全局快捷执行回调</param>
        /// <param name="keyModifiers">组合按键，与主键的功能Key相结合</param>
        public static void RegisterGlobalHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // InitHotKey removes its handlers before adding them, so calling it on every
            // registration keeps one KeyDown subscription however many shortcuts this control
            // registers.
            hotKey.InitHotKey();
            // The global variant passes no owning element to the manager, unlike the window and
            // control variants, which pass the receiver or a given control.
            PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(key, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 注册全局快捷键
        /// </summary>
        /// <param name="calbbackHotKey">控件快捷执行回调</param>
        /// <param name="hotkeys">快捷键集合</param>
        public static void RegisterGlobalHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
        {
            // An empty or null batch returns before InitHotKey, so nothing is attached to the
            // receiver when nothing is registered.
            if (hotkeys == null || hotkeys.Length == 0) return;
            hotKey.InitHotKey();
            foreach (var model in hotkeys)
            {
                // All entries share one callback, and each element must be non-null, since its Key
                // and KeyModifiers are read directly.
                PrivotecHotKeyManager.Instance.RegisterGlobalHotKey(model.Key, calbbackHotKey, model.KeyModifiers);
            }

        }

        /// <summary>
        /// 取消注册全局快捷键
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">快捷按钮修改</param>
        public static void UnRegisterGlobalHotKey(this IHotKey hotKey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // Unregistering does not detach the receiver's KeyDown handler; that handler stays
            // until the control leaves the logical tree.
            PrivotecHotKeyManager.Instance.UnRegisterGlobalHotKey(key, keyModifiers);
        }

        /// <summary>
        /// 注册属于当前窗体快捷键
        /// </summary>
        /// <param name="key">主键（单个字母：default；或者功能键combineKey</param>
        /// <param name="callbackHotKey">窗体快捷执行回调</param>
        /// <param name="keyModifiers">组合按键，与主键的功能KEY相结合</param>
        public static void RegisterWindowHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            hotKey.InitHotKey();
            // The receiver itself is passed to the manager as the owner of this window-scope
            // binding.
            PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey, key, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 窗体批量注册快捷键
        /// </summary>
        /// <param name="calbbackHotKey">控件快捷执行回调</param>
        /// <param name="hotkeys">注册控件快捷集合</param>
        public static void RegisterWindowHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
        {
            if (hotkeys == null || hotkeys.Length == 0) return;
            hotKey.InitHotKey();
            foreach (var model in hotkeys)
            {
                PrivotecHotKeyManager.Instance.RegisterWindowHotKey(hotKey, model.Key, calbbackHotKey, model.KeyModifiers);
            }
        }

        /// <summary>
        /// 取消注册快捷键
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">快捷按钮附加修改</param>
        public static void UnRegisterWindowHotKey(this IHotKey hotkey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            PrivotecHotKeyManager.Instance.UnRegisterWindowHotKey(hotkey, key, keyModifiers);
        }
        #endregion

        #region Control
        /// <summary>
        /// 控件注册快捷键
        /// </summary>
        /// <param name="control">需要进行注册的控件</param>
        /// <param name="key">主键（单个字母：default；或者功能键combineKey</param>
        /// <param name="callbackHotKey">全局快捷执行回调，如果是窗体绑定，该参数无意义</param>
        /// <param name="keyModifiers">组合按键，与主键的功能KEY相结合</param>
        public static void WindowRegisterControlHotKey(this IHotKey hotKey, IControl control, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // InitHotKey runs on the receiver, not on control, so presses reach the manager
            // through the receiver's KeyDown handler while the binding is passed to the manager
            // under control.
            hotKey.InitHotKey();
            PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, key, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 控件批量注册快捷键
        /// </summary>
        /// <param name="control"></param>
        /// <param name="calbbackHotKey">控件快捷执行回调</param>
        /// <param name="hotkeys">注册控件快捷集合</param>
        public static void WindowRegisterControlHotKey(this IHotKey hotKey, IControl control, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
        {
            if (hotkeys == null || hotkeys.Length == 0) return;
            hotKey.InitHotKey();
            foreach (var model in hotkeys)
            {
                PrivotecHotKeyManager.Instance.RegiterControlHotKey(control, model.Key, calbbackHotKey, model.KeyModifiers);
            }
        }

        /// <summary>
        /// 取消绑定控件快捷键
        /// </summary>
        /// <param name="control">需要进行注册的控件</param>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">快捷按钮附加修改</param>
        public static void WindowUnRegisterControlHotKey(this IHotKey hotkey, IControl control, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(control, key, keyModifiers);
        }

        /// <summary>
        /// 注册当前控件快捷键
        /// </summary>
        /// <param name="key">主键（单个字母：default；或者功能键combineKey</param>
        /// <param name="callbackHotKey">全局快捷执行回调</param>
        /// <param name="keyModifiers">组合按键，与主键的功能KEY相结合</param>
        public static void RegisterControlHotKey(this IHotKey hotKey, Key key, HotKeyEventHandler callbackHotKey, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            hotKey.InitHotKey();
            // Here the receiver is both the element whose KeyDown handler is attached and the
            // control passed to the manager.
            PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey, key, callbackHotKey, keyModifiers);
        }

        /// <summary>
        /// 批量注册当前控件快捷键
        /// </summary>
        /// <param name="calbbackHotKey">控件快捷执行回调</param>
        /// <param name="hotkeys">注册控件快捷集合</param>
        public static void RegisterControlHotKey(this IHotKey hotKey, HotKeyEventHandler calbbackHotKey, params HotKeyRegisterPara[] hotkeys)
        {
            if (hotkeys == null || hotkeys.Length == 0) return;
            hotKey.InitHotKey();
            foreach (var model in hotkeys)
            {
                PrivotecHotKeyManager.Instance.RegiterControlHotKey(hotKey, model.Key, calbbackHotKey, model.KeyModifiers);
            }
        }

        /// <summary>
        /// 取消当前控件注册快捷键
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">快捷按钮附加修改</param>
        public static void UnRegisterControlHotKey(this IHotKey hotkey, Key key, KeyModifiers keyModifiers = KeyModifiers.None)
        {
            // This removes only one key and modifier pair; all of the receiver's shortcuts are
            // unregistered by IHotKey when it detaches from the logical tree.
            PrivotecHotKeyManager.Instance.UnRegisterControlHotKey(hotkey, key, keyModifiers);
        }
        #endregion
    }

    /// <summary>
    /// 控件快捷键参数模型
    /// </summary>
    public class HotKeyRegisterPara
    {
        /// <summary>
        /// 主键
        /// </summary>
        public Key Key { get; protected set; }

        /// <summary>
        /// 组合键
        /// </summary>
        public KeyModifiers KeyModifiers { get; protected set; }

        /// <summary>
        /// 单个主键
        /// </summary>
        /// <param name="key">主键</param>
        public HotKeyRegisterPara(Key key)
        {
            // KeyModifiers keeps its default value, which for the Avalonia KeyModifiers enum is
            // None, so this describes a bare key.
            Key = key;
        }

        /// <summary>
        /// 组合热键的构造函数
        /// </summary>
        /// <param name="key">主键</param>
        /// <param name="keyModifiers">组合键</param>
        public HotKeyRegisterPara(Key key, KeyModifiers keyModifiers)
        {
            // The setters are protected, so after construction only derived types can change the
            // pair.
            Key = key;
            KeyModifiers = keyModifiers;
        }
    }
}
