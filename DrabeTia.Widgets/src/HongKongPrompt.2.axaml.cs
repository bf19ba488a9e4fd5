namespace DrabeTia.Widgets
{
    using DrabeTia.UI.Avalonia.Controls;
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;

    /// <summary>
    /// 港股提示组件，仅供显示港交所提示文字
    /// </summary>
    public class HongKongPrompt : PrivotecControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HongKongPrompt"/> class.
        /// </summary>
        public HongKongPrompt()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
