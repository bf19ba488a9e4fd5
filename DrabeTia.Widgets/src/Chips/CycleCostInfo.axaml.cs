/*
 * User control that exposes a list of period cost entries as a styled property and loads markup
 * that shows each entry's color, title and percentage.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Collections.Generic;

namespace DrabeTia.Widgets.Chips
{
    class CycleCostInfo : UserControl
    {
        internal IList<CycleCost> Datas
        {
            get { return GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        internal static readonly StyledProperty<IList<CycleCost>> DatasProperty = AvaloniaProperty.Register<CycleCostInfo, IList<CycleCost>>("Datas");

        public CycleCostInfo()
        {
            this.InitializeComponent();
            // Bindings in the markup resolve against the control itself, which is how they reach
            // Datas.
            this.DataContext = this;
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
