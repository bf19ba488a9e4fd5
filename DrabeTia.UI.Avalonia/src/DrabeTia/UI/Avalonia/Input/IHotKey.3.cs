/*
 * A default-implemented interface that routes a control's key presses to PrivotecHotKeyManager.
 * InitHotKey attaches a KeyDown handler and a DetachedFromLogicalTree handler; the detach handler
 * unregisters all of the control's shortcuts and removes both handlers, so a later InitHotKey
 * starts again from none.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace DrabeTia.UI.Avalonia.Input
{
    /// <summary>
    /// 【热键状态类接口】
    /// </summary>
    public interface IHotKey : IControl
    {
        /// <summary>
        /// 初始化快捷键
        /// </summary>
        public void InitHotKey()
        {
            this.RemoveHandler(InputElement.KeyDownEvent, IHotKey_KeyDown);
            // The false argument means already-handled events are skipped, so a child that handles
            // the key first suppresses the shortcut.
            this.AddHandler(InputElement.KeyDownEvent, IHotKey_KeyDown, RoutingStrategies.Bubble | RoutingStrategies.Direct, false);
            DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
            DetachedFromLogicalTree += IHotKey_DetachedFromLogicalTree;
        }

        /// <summary>
        /// 控件从可视树中移除事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IHotKey_DetachedFromLogicalTree(object sender, LogicalTreeAttachmentEventArgs e)
        {
            PrivotecHotKeyManager.Instance.UnRegisterAllHotKey(this);
            this.RemoveHandler(InputElement.KeyDownEvent, IHotKey_KeyDown);
            DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
        }

        /// <summary>
        /// 快捷键处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IHotKey_KeyDown(object sender, KeyEventArgs e)
        {
            PrivotecHotKeyManager.Instance.Execute(e.Key, e.KeyModifiers);
            // Handled is set unconditionally, so every press stops bubbling here whether or not a
            // shortcut matched it.
            e.Handled = true;
        }
    }
}
