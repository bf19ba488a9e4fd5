using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml.MarkupExtensions;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using Avalonia.Media;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Avalonia.Media.Immutable;
using Avalonia.Markup.Xaml.Templates;
using Newtonsoft.Json;
using Privotec.Cbas;
using DrabeTia.Glue;

namespace DrabeTia.Widgets
{
    partial class PrivotecPeriodsPanel : PrivotecControl
    {
        internal global::Avalonia.Controls.UserControl elPanel;
        internal global::DrabeTia.UI.Avalonia.Controls.PrivotecItemsControl periodsButtonPanel;
        internal global::DrabeTia.UI.Avalonia.Controls.PrivotecTag btnSelect;
        internal global::Avalonia.Controls.Primitives.Popup PART_Popup;
        internal global::Avalonia.Controls.ListBox lstItems;
        internal global::DrabeTia.UI.Avalonia.Controls.PrivotecTag F10BoardWidget;
        internal global::DrabeTia.UI.Avalonia.Controls.PrivotecTag F9BoardWidget;
        internal global::DrabeTia.UI.Avalonia.Controls.PrivotecItemsControl menu_trend;
        internal global::Avalonia.Controls.StackPanel menu_kLine;

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            elPanel = this.FindControl<global::Avalonia.Controls.UserControl>("elPanel");
            periodsButtonPanel = this.FindControl<global::DrabeTia.UI.Avalonia.Controls.PrivotecItemsControl>("periodsButtonPanel");
            btnSelect = this.FindControl<global::DrabeTia.UI.Avalonia.Controls.PrivotecTag>("btnSelect");
            PART_Popup = this.FindControl<global::Avalonia.Controls.Primitives.Popup>("PART_Popup");
            lstItems = this.FindControl<global::Avalonia.Controls.ListBox>("lstItems");
            F10BoardWidget = this.FindControl<global::DrabeTia.UI.Avalonia.Controls.PrivotecTag>("F10BoardWidget");
            F9BoardWidget = this.FindControl<global::DrabeTia.UI.Avalonia.Controls.PrivotecTag>("F9BoardWidget");
            menu_trend = this.FindControl<global::DrabeTia.UI.Avalonia.Controls.PrivotecItemsControl>("menu_trend");
            menu_kLine = this.FindControl<global::Avalonia.Controls.StackPanel>("menu_kLine");
        }
    }
}
