/*
 * Keeps a scrollable list of items and turns its vertical scrolling into input actions. Setting
 * Items jumps the PrivotecScrollViewer named "scroll" back to the top, and each scroll change with
 * vertical movement is sent to PrivotecCbas.Current as a slider input with three fixed string
 * labels.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Privotec.Cbas;
using System.Collections;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class CoreInterPretationPanel : UserControl
    {
        public static readonly StyledProperty<IEnumerable> ItemsProperty = AvaloniaProperty.Register<CoreInterPretationPanel, IEnumerable>(nameof(Items));

        public IEnumerable Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private readonly PrivotecScrollViewer scrollViewer;

        public CoreInterPretationPanel()
        {
            InitializeComponent();

            // This lookup comes after InitializeComponent because the named scroll viewer exists
            // only once the XAML is loaded.
            scrollViewer = this.FindControl<PrivotecScrollViewer>("scroll");
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

            this.PropertyChanged += CoreInterPretationPanel_PropertyChanged;
        }

        private void CoreInterPretationPanel_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            // The handler fires for every styled property change, so only a change of Items resets
            // the offset to the top-left.
            if (e.Property.Name.Equals(ItemsProperty.Name))
            {
                if (scrollViewer.IsVisible)
                {
                    scrollViewer.Offset = new Vector(0, 0);
                }
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CbasUserInput u;

            // Only the sign of the vertical delta matters: scrolling down (positive Y) sends
            // TouchSliderRight and scrolling up sends TouchSliderLeft. A change with zero vertical
            // delta sends nothing.
            if (e.OffsetDelta.Y > 0)
            {
                u = CbasUserInput.TouchSliderRight;
            }
            else if (e.OffsetDelta.Y < 0)
            {
                u = CbasUserInput.TouchSliderLeft;
            }
            else
            {
                return;
            }

            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput()
            {
                Left_value = u
            },
              "盘口", "财务", "核心解读滚动"
              );
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
