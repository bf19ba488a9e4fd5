using Avalonia;
using Avalonia.Headless;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(DrabeTia.Tests.TestApp))]

namespace DrabeTia.Tests
{
    // Headless application for the UI tests; each test adds the styles and resources it needs.
    public class TestApp : Application
    {
        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}
