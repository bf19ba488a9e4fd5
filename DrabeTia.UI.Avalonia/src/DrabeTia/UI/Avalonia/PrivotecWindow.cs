/*
 * Base window that draws its content into the title-bar area and adds pseudo-classes that styles
 * can match on window state. If the platform cannot extend into the decorations, it falls back to
 * full system decorations with blur.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Platform;
using Avalonia.Styling;
using System;

namespace DrabeTia.UI.Avalonia
{
    public class PrivotecWindow : Window, IStyleable
    {
        /// <summary>
        /// Reporting Window as the style key makes ordinary Window styles and templates apply to
        /// this subclass.
        /// </summary>
        Type IStyleable.StyleKey => typeof(Window);

        /// <summary>
        /// 窗口基类
        /// </summary>
        public PrivotecWindow()
        {
            ExtendClientAreaToDecorationsHint = true;
            // A height of -1 keeps the platform's default title-bar height.
            ExtendClientAreaTitleBarHeightHint = -1;
            TransparencyLevelHint = WindowTransparencyLevel.None;
            this.GetObservable(WindowStateProperty)
              .Subscribe(x =>
              {
                  // Keeps :maximized and :fullscreen in step with WindowState so templates can
                  // restyle the chrome.
                  PseudoClasses.Set(":maximized", x == WindowState.Maximized);
                  PseudoClasses.Set(":fullscreen", x == WindowState.FullScreen);
              });

            this.GetObservable(IsExtendedIntoWindowDecorationsProperty)
              .Subscribe(x =>
              {
                  if (!x)
                  {
                      SystemDecorations = SystemDecorations.Full;
                      TransparencyLevelHint = WindowTransparencyLevel.Blur;
                  }
              });
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            // Set after the template is applied so the system caption buttons stay, preferring
            // native chrome.
            ExtendClientAreaChromeHints =
                ExtendClientAreaChromeHints.SystemChrome | ExtendClientAreaChromeHints.PreferSystemChrome;
        }
    }
}
