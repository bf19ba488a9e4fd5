/*
 * A tab control whose template hides the header strip, so only the selected page's content is
 * shown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class NoHeaderTabControl : TabControl
    {
        public NoHeaderTabControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Left empty without calling base, so key presses never switch tabs.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }
    }
}
