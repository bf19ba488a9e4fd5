/*
 * A user control that loads its XAML and uses itself as data context, so the markup binds directly
 * to the Datas list of CycleCost items.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Collections.Generic;

namespace DrabeTia.Widgets.Chips
{
  internal class CycleCostInfo : UserControl
  {
    internal static readonly StyledProperty<IList<CycleCost>> DatasProperty =
      AvaloniaProperty.Register<CycleCostInfo, IList<CycleCost>>(nameof(Datas));
    internal IList<CycleCost> Datas
    {
      get => GetValue(DatasProperty);
      set => SetValue(DatasProperty, value);
    }
    public CycleCostInfo()
    {
      InitializeComponent();
      DataContext = this;
    }

    private void InitializeComponent()
    {
      AvaloniaXamlLoader.Load(this);
    }
  }
}
