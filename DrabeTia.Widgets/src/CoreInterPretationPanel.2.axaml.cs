/*
 * Hosts a scroll viewer loaded from XAML that jumps back to the top whenever Items changes while
 * the viewer is visible. Each vertical scroll is reported to PrivotecCbas as a scroll-up or
 * scroll-down action, tagged with a fixed three-part label path.
 */
using System;
using System.Collections;
using Privotec.Cbas;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.Visuals.Media.Imaging;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets
{
    public class CoreInterPretationPanel : UserControl
    {
        private readonly PrivotecScrollViewer scrollViewer;
        public static readonly StyledProperty<IEnumerable> ItemsProperty =
            AvaloniaProperty.Register<CoreInterPretationPanel, IEnumerable>(nameof(Items));

        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public CoreInterPretationPanel()
        {
            // Must run before FindControl, because the XAML load is what creates the element named
            // "scroll".
            InitializeComponent();
            scrollViewer = this.FindControl<PrivotecScrollViewer>("scroll");
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            this.PropertyChanged += CoreInterPretationPanel_PropertyChanged;
        }

        private void CoreInterPretationPanel_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            //刷新滚动条滚动位置
            if (e.Property.Name.Equals(ItemsProperty.Name) && scrollViewer.IsVisible)
            {
                scrollViewer.Offset = new Vector();
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CbasUserInput key;
            // Only the sign of the vertical delta matters: +30 gives ScrollDown and -30 gives
            // ScrollUp. A zero Y delta, such as a horizontal-only change, sends nothing.
            if (e.OffsetDelta.Y > 0)
            {
                key = CbasUserInput.ScrollDown;
            }
            else if (e.OffsetDelta.Y < 0)
            {
                key = CbasUserInput.ScrollUp;
            }
            else
            {
                return;
            }
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = key }, new string[] { "盘口", "财务", "核心解读滚动" });
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

    }
}
