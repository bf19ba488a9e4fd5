/*
 * Adds an app-builder extension that binds IChartEventNotify to a single
 * ChartEventNotifyController in Avalonia's locator, then returns the builder so startup calls can
 * be chained.
 */
using DrabeTia.UI.ChartEventManager;
using Avalonia;
using DrabeTia.UI.ViewModels;
using Avalonia.Controls;

namespace DrabeTia.UI.Platform
{
    public static class UIAppBuilderDesktopExtensions
    {
        
        public static TAppBuilder UIInteraceRegister<TAppBuilder>(this TAppBuilder builder) where TAppBuilder : AppBuilderBase<TAppBuilder>, new()
        {
            AvaloniaLocator.CurrentMutable.Bind<IChartEventNotify>().ToSingleton<ChartEventNotifyController>();
            return builder;
        }

    }
}
