/*
 * Adds an app-builder extension that binds IChartEventNotify to the one
 * ChartEventNotifyController (the instance Singleton hands out) in Avalonia's locator, then returns the builder so startup calls can
 * be chained.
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
            AvaloniaLocator.CurrentMutable.Bind<IChartEventNotify>().ToConstant(DrabeTia.Util.Singleton<ChartEventNotifyController>.GetInstance());
            return builder;
        }

    }
}
