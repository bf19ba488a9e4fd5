/*
 * A settings window of fixed size that cannot be minimized. It hosts SystemSettingContent and
 * closes when Escape is pressed. Every close, whatever triggers it, tells the shared SystemConfig
 * instance to release its source.
 */
using Avalonia.Controls;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Widgets
{
    public class SystemSettingWindow : DrabeTia.UI.Avalonia.PrivotecWindow, IHotKey
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public SystemSettingWindow()
        {
            Title = "系统设置";
            Height = 516;
            Width = 593;
            CanResize = false;
            CanMin = false;
            SetContent(new SystemSettingContent());
            Closed += SystemSettingWindow_Closed;

            this.RegisterWindowHotKey(RegisterHotKey,
                new HotKeyRegisterPara(Avalonia.Input.Key.Escape)
            );
        }

        /// <summary>
        /// Runs on every close, including the one triggered by Escape.
        /// </summary>
        private void SystemSettingWindow_Closed(object sender, System.EventArgs e)
        {
            SystemConfig.Instance.ReleaseSource();
        }

        async void RegisterHotKey(object sender, HotKeyEventArgs keyEventArgs)
        {
            // The handler is registered only for Escape, yet the key is checked again before the
            // window closes.
            if (keyEventArgs.Key == Avalonia.Input.Key.Escape)
            {
                Close();
            }
        }
    }
}
