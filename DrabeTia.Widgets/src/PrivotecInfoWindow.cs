/*
 * Information window of the widgets and pages (explanations, help): a PrivotecWindow showing the
 * control given as WindowContent.
 */
using Avalonia.Controls;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecInfoWindow : PrivotecWindow
    {
        public Control WindowContent
        {
            get => GetContent();
            set => SetContent(value);
        }
    }
}
