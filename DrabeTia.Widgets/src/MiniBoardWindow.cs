/*
 * A movable floating window that hosts a WatchAssistWidget. The widget receives the window's data
 * context. Dragging the title grid moves the window. Opening the window starts data refresh on
 * every PrivotecControl found among its visual children. Closing it through the close icon hides
 * it and stops refresh on those same controls.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using DrabeTia.UI.Avalonia.Controls;
using System.Collections.Generic;
using Avalonia.Interactivity;
using Privotec.Util;

namespace DrabeTia.Widgets
{
    public partial class MiniBoardWindow : Window
    {
        private readonly Grid _titleGrid;
        private readonly TextBlock _titleTextBlock;
        private readonly PrivotecIcon _closeIcon;
        private readonly WatchAssistWidget _watchAssistWidget;
        public MiniBoardWindow(object dataContext) : this()
        {
            // Chains to the parameterless constructor first, so _watchAssistWidget is set before
            // the context is assigned.
            SetDataContext(dataContext);
        }

        public void SetDataContext(object dataContext)
        {
            // Only the hosted widget gets this context; the window's own DataContext is left
            // unchanged.
            _watchAssistWidget.DataContext = dataContext;
        }
        private void TitleGrid_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            this.BeginMoveDrag(e);
        }

        private void CloseIcon_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, not closed, so the same window can be shown again, and refresh is stopped so
            // hidden controls stop pulling data.
            this.Hide();

            foreach (var hControl in GetVisualPrivotecControlChildren())
            {
                hControl.StopRefreshData();
            }
        }

        private void MiniBoardWindow_Opened(object sender, System.EventArgs e)
        {
            foreach (var hControl in GetVisualPrivotecControlChildren())
            {
                hControl.StartRefreshData();
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private IEnumerable<PrivotecControl> GetVisualPrivotecControlChildren()
        {
            List<PrivotecControl> controls = new List<PrivotecControl>();
            (this as IVisual).GetVisualChildren(ref controls);
            return controls;
        }
    }
}
