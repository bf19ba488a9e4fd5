/*
 * Shows one alert row by holding four display strings and two brushes as Avalonia styled
 * properties on a borderless, transparent Border. The constructor loads the matching markup, whose
 * four text cells find this widget as their ancestor and bind to these properties, so changing a
 * property updates its cell. The columns take width in ratio 12:10:13:10, so a 450-pixel row gives
 * 120, 100, 130 and 100 pixels.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia.Series;
#nullable disable
namespace DrabeTia.Widgets;

public class WatchAssistItemWidget : Border
{
    /// <summary>
    /// Each property registers with a null default, no inheritance to child controls and one-way as
    /// its default binding mode.
    /// </summary>
    public static readonly StyledProperty<string> TimeStampProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(TimeStamp), null, false, BindingMode.OneWay);
    public string TimeStamp
    {
      get => this.GetValue<string>(WatchAssistItemWidget.TimeStampProperty);
      // Setting through the wrapper stores a local value, which outranks values from styles.
      set => this.SetValue<string>(WatchAssistItemWidget.TimeStampProperty, value, BindingPriority.LocalValue);
    }

    public static readonly StyledProperty<string> SecurityNameProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(SecurityName), null, false, BindingMode.OneWay);
    public string SecurityName
    {
      get => this.GetValue<string>(WatchAssistItemWidget.SecurityNameProperty);
      set => this.SetValue<string>(WatchAssistItemWidget.SecurityNameProperty, value, BindingPriority.LocalValue);
    }

    public static readonly StyledProperty<string> UnusualNameProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(UnusualName), null, false, BindingMode.OneWay);
    public string UnusualName
    {
      get => this.GetValue<string>(WatchAssistItemWidget.UnusualNameProperty);
      set => this.SetValue<string>(WatchAssistItemWidget.UnusualNameProperty, value, BindingPriority.LocalValue);
    }

    public static readonly StyledProperty<string> VolumeVolProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(VolumeVol), null, false, BindingMode.OneWay);
    public string VolumeVol
    {
      get => this.GetValue<string>(WatchAssistItemWidget.VolumeVolProperty);
      set => this.SetValue<string>(WatchAssistItemWidget.VolumeVolProperty, value, BindingPriority.LocalValue);
    }

    /// <summary>
    /// One brush colours the time stamp, unusual-activity and volume cells together.
    /// </summary>
    public static readonly StyledProperty<Brush> ValueForegroundProperty = AvaloniaProperty.Register<WatchAssistItemWidget, Brush>(nameof(ValueForeground), null, false, BindingMode.OneWay);
    public Brush ValueForeground
    {
      get => this.GetValue<Brush>(WatchAssistItemWidget.ValueForegroundProperty);
      set => this.SetValue<Brush>(WatchAssistItemWidget.ValueForegroundProperty, value, BindingPriority.LocalValue);
    }

    /// <summary>
    /// Colours only the security name cell, so the name can differ from the other values.
    /// </summary>
    public static readonly StyledProperty<Brush> SecurityNameForegroundProperty = AvaloniaProperty.Register<WatchAssistItemWidget, Brush>(nameof(SecurityNameForeground), null, false, BindingMode.OneWay);

    public Brush SecurityNameForeground
    {
      get => this.GetValue<Brush>(WatchAssistItemWidget.SecurityNameForegroundProperty);
      set => this.SetValue<Brush>(WatchAssistItemWidget.SecurityNameForegroundProperty, value, BindingPriority.LocalValue);
    }

    public WatchAssistItemWidget() => this.InitializeComponent();

    /// <summary>
    /// Passing false skips loading the markup, which leaves the row without its cells.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
      if (!loadXaml)
        return;
      AvaloniaXamlLoader.Load(this);
    }
}
