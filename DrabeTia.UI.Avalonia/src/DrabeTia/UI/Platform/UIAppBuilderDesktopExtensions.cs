/*
 * Adds an app-builder extension that creates the one ChartEventNotifyController (the instance
 * Singleton hands out, which the chart masks take as their IChartEventNotify; Avalonia 11 keeps its
 * service locator internal), then returns the builder so startup calls can be chained.
 */
using DrabeTia.UI.ChartEventManager;
using Avalonia;
using Avalonia.Controls;

namespace DrabeTia.UI.Platform
{
    public static class UIAppBuilderDesktopExtensions
    {
        
        public static AppBuilder UIInteraceRegister(this AppBuilder builder)
        {
            DrabeTia.Util.Singleton<ChartEventNotifyController>.GetInstance();
            return builder;
        }

    }
}
