/*
 * Edits a copy of a chips setting in a modal dialog. Show clones the given setting and Reset loads
 * its near and far cost arrays, weaken value and algorithm choice into the bound properties and
 * controls. Save builds a new ChipsSetting from the current values and broadcasts it through
 * Messenger under "ChipsSettingChangedToken"; nothing is written back to the caller's object.
 * Default reloads factory values but keeps the display fields of the setting being edited. Save
 * and Default read _setting, which only Reset assigns, so Show must run before either.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using ReactiveUI;
using System.Collections.Generic;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using Newtonsoft.Json;
using Privotec.Sdk;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Privotec.Util;
using System.Windows.Input;
using DrabeTia.Resources;

namespace DrabeTia.Widgets.Chips
{
  internal class ChipsSettingWindow : Window
  {

    internal static readonly StyledProperty<CostSetting[]> FarCostsProperty =
        AvaloniaProperty.Register<ChipsSettingWindow, CostSetting[]>(nameof(FarCosts));
    internal CostSetting[] FarCosts
    {
      get => GetValue(FarCostsProperty);
      set => SetValue(FarCostsProperty, value);
    }
    internal static readonly StyledProperty<CostSetting[]> NearCostsProperty =
      AvaloniaProperty.Register<ChipsSettingWindow, CostSetting[]>(nameof(NearCosts));
    internal CostSetting[] NearCosts
    {
      get => GetValue(NearCostsProperty);
      set => SetValue(NearCostsProperty, value);
    }
    internal static readonly StyledProperty<int> CostSelectIndexProperty =
      AvaloniaProperty.Register<ChipsSettingWindow, int>(nameof(CostSelectIndex));
    internal int CostSelectIndex
    {
      get => GetValue(CostSelectIndexProperty);
      set => SetValue(CostSelectIndexProperty, value);
    }

    internal static readonly StyledProperty<bool> ValidProperty =
      AvaloniaProperty.Register<ChipsSettingWindow, bool>(nameof(Valid), true);
    internal bool Valid
    {
      get => GetValue(ValidProperty);
      set => SetValue(ValidProperty, value);
    }

    private readonly ComboBox _comboBox;
    private readonly TextBox _weaken;
    private ChipsSetting _setting;

    /// <summary>
    /// Runs after the checkbox has toggled. An uncheck that leaves NearCosts or FarCosts with no
    /// selected entry is undone, so neither list ends up empty of selections.
    /// </summary>
    internal ICommand CheckSelectCommand => ReactiveCommand.Create<PrivotecCheckBox>(check =>
    {
      if (!check.IsChecked.GetValueOrDefault())
      {
        if ((!IsUseCost(NearCosts)) || (!IsUseCost(FarCosts)))
        {
          check.IsChecked = true;
        }
      }
    });

    /// <summary>
    /// Stops at the first selected entry. An empty array gives false, and a null array throws in
    /// the foreach.
    /// </summary>
    internal static bool IsUseCost(CostSetting[] settings)
    {
      bool use = false;
      foreach (CostSetting s in settings)
      {
        if (s.IsSelected)
        {
          use = true;
          break;
        }
      }
      return use;
    }

    public ChipsSettingWindow()
    {
      AvaloniaXamlLoader.Load(this);
      DataContext = this;
      // Both controls are looked up once here and used by Reset, Save and the validator for the
      // window's lifetime.
      _comboBox = this.Find<ComboBox>("combo");
      _weaken = this.Find<TextBox>("weaken_text");
      _weaken.PropertyChanged += _weaken_PropertyChanged;
      var image = this.Find<Avalonia.Controls.Image>("ChipSettingWindowImage");
      image.Source = Application.Current.GetBitmap();
      KeyDown += (_, e) =>
      {
        if (e.Key == Key.Escape)
        {
          // The window is hidden rather than closed, so the same instance can be passed to Show
          // again.
          Hide();
        }
      };
    }

    /// <summary>
    /// Valid follows the weaken text on every edit, within the inclusive range 0.1 to 10.0. For
    /// example, "2.5" sets true, while "0.05", "12" or "abc" set false. Parsing uses the current
    /// culture.
    /// </summary>
    private void _weaken_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
    {
      if (sender == _weaken && e.Property == TextBox.TextProperty)
      {
        if (e.NewValue is string txt and not null)
        {
          if (double.TryParse(txt, out double value) && (value >= 0.1 && value <= 10.0))
          {
            Valid = true;
            return;
          }
        }
        Valid = false;
      }
    }

    public void Show(ChipsSetting setting, ChipsType type = ChipsType.Rating | ChipsType.Exchange)
    {
      // Reset works on a clone, so the caller's instance is not the one held in _setting.
      ChipsSetting newe = (ChipsSetting)setting.Clone();
      Reset(newe);
      // Only ChipsType.Safe opens cost tab 1. Any other value, including the default
      // Rating|Exchange combination, opens tab 0.
      CostSelectIndex = type == ChipsType.Safe ? 1 : 0;
      // The dialog is owned by the main window, which assumes a classic desktop application
      // lifetime.
      ShowDialog((Application.Current.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime).MainWindow);
    }

    private void Reset(ChipsSetting setting)
    {
      if (setting is null) return;
      _setting = setting;
      NearCosts = setting.NearCosts;
      FarCosts = setting.FarCosts;
      _weaken.Text = setting.Weaken.ToString();
      // Every algorithm other than Default maps to combo index 1. Save maps index 1 back to Safe.
      if (setting.CostAlgorithmType == CostAlgorithmType.Default)
      {
        _comboBox.SelectedIndex = 0;
      }
      else
      {
        _comboBox.SelectedIndex = 1;
      }
    }

    private void ClosedWindow(object sender, RoutedEventArgs e)
    {
      Hide();
    }

    private void Save(object sender, RoutedEventArgs e)
    {
      // Nothing is saved unless the weaken text parses as a double, and Save does not recheck the
      // range.
      if (double.TryParse(_weaken.Text, out double w))
      {
        // The fields this window does not edit are carried over from _setting.
        var setting = new ChipsSetting
        {
          FarCosts = FarCosts,
          NearCosts = NearCosts,
          CostAlgorithmType = _comboBox.SelectedIndex == 0 ? CostAlgorithmType.Default : CostAlgorithmType.Safe,
          Weaken = w,
          SelectChipsType = _setting.SelectChipsType,
          IsShowDetail = _setting.IsShowDetail,
          ShowDetailY = _setting.ShowDetailY,
        };
        Messenger.Default.Send(setting, "ChipsSettingChangedToken");
        Hide();
      }
    }

    private void Default(object sender, RoutedEventArgs e)
    {
      // Only the UI is refreshed here. The defaults are not broadcast until Save is pressed.
      var setting = JsonConvert.DeserializeObject<ChipsSetting>(DefaultConfigs.Chips);
      setting.IsShowDetail = _setting.IsShowDetail;
      setting.ShowDetailY = _setting.ShowDetailY;
      setting.SelectChipsType = _setting.SelectChipsType;
      Reset(setting);
    }

    private void ChipsSettingWindow_PointerPressed(object sender, PointerPressedEventArgs e)
    {
      // A press on the bound area starts a window drag.
      BeginMoveDrag(e);
    }

  }
}
