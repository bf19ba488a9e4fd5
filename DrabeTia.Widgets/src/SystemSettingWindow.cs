/*
 * Builds a fixed-size, non-minimizable window around the settings content, closes it through an
 * Escape hotkey handler, and releases the shared configuration resources once it has closed.
 */
using System;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Widgets;

public class SystemSettingWindow : PrivotecWindow, IHotKey
{
    public SystemSettingWindow()
    {
        Title = "系统设置";
        Height = 516;
        Width = 593;

        CanResize = false;
        CanMin = false;
        SetContent(new SystemSettingContent());

        // Escape ends in Close(), so that path also reaches this release.
        Closed += SystemSettingWindow_Closed;
        //热键注册
        this.RegisterWindowHotKey(RegisterHotKey, new HotKeyRegisterPara(Avalonia.Input.Key.Escape));
    }

    private void SystemSettingWindow_Closed(object? sender, EventArgs e)
    {
        SystemConfig.Instance.ReleaseSource();
    }

    /// <summary>
    /// Only Escape is handled; any other key is ignored.
    /// </summary>
    private async void RegisterHotKey(object? sender, HotKeyEventArgs keyEventArgs)
    {
        switch (keyEventArgs.Key)
        {
            case Avalonia.Input.Key.Escape:
                Close();
                break;
        }
    }
}
