/*
 * Modal guest prompt shown over the desktop application's main window. Each of its three handlers
 * reports a Select value to the callback given to ShowDialog, hides the window and clears the
 * callback. Later clicks report nothing until the next ShowDialog.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia.Input;
using Privotec.Cbas;
using DrabeTia.Util;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// guest提示框
    /// </summary>
    public class GuestPrompter : Window
    {
        private Action<Select> _hideAction;

        public GuestPrompter()
        {
            AvaloniaXamlLoader.Load(this);
            PlatformExtensions.InitScaling(this);
            DataContext = this;
        }
        public void ShowDialog(Action<Select> action)
        {
            _hideAction = action;

            // Needs a classic desktop lifetime: under any other lifetime the as-cast gives null
            // and reading MainWindow throws.
            ShowDialog((Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
        }
        #region event handle
        private void CancelSelected(object sender, RoutedEventArgs e)
        {
            _hideAction?.Invoke(Select.None);
            Hide();
            _hideAction = null;
        }
        private void Login(object sender, RoutedEventArgs e)
        {
            // Records the click with the shared Cbas instance, tagged by three label strings,
            // before the callback runs.
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "自选板块", "游客提示框", "立即登录" });
            _hideAction?.Invoke(Select.Login);
            Hide();
            _hideAction = null;
        }
        private void Regist(object sender, RoutedEventArgs e)
        {
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "自选板块", "游客提示框", "免费注册" });
            _hideAction?.Invoke(Select.Regist);
            Hide();
            _hideAction = null;
        }
        #endregion
        /// <summary>
        /// Outcome passed to the callback; None comes from the cancel handler.
        /// </summary>
        public enum Select
        {
            /// <summary>
            /// 默认选择
            /// </summary>
            None,
            /// <summary>
            /// 登录
            /// </summary>
            Login,
            /// <summary>
            /// 注册
            /// </summary>
            Regist
        }
    }
}
