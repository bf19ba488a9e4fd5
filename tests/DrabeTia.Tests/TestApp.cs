using System.Reflection;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Simple;
using Avalonia.Threading;

[assembly: AvaloniaTestApplication(typeof(DrabeTia.Tests.TestApp))]
// The plain tests run apart from the UI tests: a plain test that reaches Dispatcher.UIThread while a
// UI test runs is off its thread, and one that does so while the next UI test is set up spoils it.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DrabeTia.Tests
{
    // The application the headless UI tests run in: Simple theme, Skia drawing so frames can be captured.
    public class TestApp : Application
    {
        public override void Initialize() => Styles.Add(new SimpleTheme());

        /// <summary>
        /// The run keeps the program's user folders (configs, groups, watch lists, logs) in a folder of its
        /// own beside the tests, made anew, as on a fresh machine: neither an earlier run nor a run of
        /// another tree at the same time shares them.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OwnUserFolders()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "config");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        /// <summary>
        /// Each UI test gets a new dispatcher, made on its first use after the session drops the last one.
        /// A thread that an earlier test left running (a timer, a push) and that reaches Dispatcher.UIThread
        /// before the headless platform registers its dispatcher makes one without it, and the test's
        /// first await then fails in PushFrame; so that one is dropped just before the platform registers, and
        /// should one be made in between all the same, the platform is set up again.
        /// </summary>
        public static AppBuilder BuildAvaloniaApp()
        {
            var builder = AppBuilder.Configure<TestApp>()
                .UseSkia()
                .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
            var headless = builder.WindowingSubsystemInitializer;
            var reset = typeof(Dispatcher).GetMethod("ResetBeforeUnitTests", BindingFlags.NonPublic | BindingFlags.Static);
            return builder.UseWindowingSubsystem(() =>
            {
                do
                {
                    reset.Invoke(null, null);
                    headless();
                } while (!Dispatcher.UIThread.SupportsRunLoops); // one made in between is without the platform: set up again
            }, builder.WindowingSubsystemName);
        }
    }
}
