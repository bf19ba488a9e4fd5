/*
 * Code-behind for the quote board control, which gets its visual content by loading its matching
 * XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 交易-交易界面的五档行情区
    /// </summary>
    public partial class SecurityQuoteDetailBoard : PrivotecControl
    {
        public SecurityQuoteDetailBoard()
        {
            // Must run before anything uses elements defined in the markup.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
