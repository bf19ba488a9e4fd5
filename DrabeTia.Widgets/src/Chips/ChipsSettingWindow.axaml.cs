/*
 * A modal dialog that edits a copy of a chip cost setting and broadcasts the result on save. Show
 * clones the caller's setting and loads it through Reset. The editable arrays, the decay-factor
 * text and the algorithm combo are then bound to the window's own properties. The text box's
 * property changes keep Valid current, and Valid enables the confirm button. Save builds a fresh
 * setting and sends it through Messenger under a token. Default reloads the JSON defaults, and
 * none of these paths close the window: they hide it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.Input;
using ReactiveUI;
using System.Windows.Input;
using Newtonsoft.Json;
using Privotec.Util;
using Privotec.Sdk;
using DrabeTia.Resources;
using DrabeTia.Glue;
using DrabeTia.Util;
using DrabeTia.UI.ViewBase;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Widgets.Chips;

internal partial class ChipsSettingWindow : WindowImplBase
{
    /// <summary>
    /// Styled properties are used so the XAML bindings see changes when Reset or Default replace
    /// the arrays.
    /// </summary>
    internal static readonly StyledProperty<CostSetting[]> FarCostsProperty = AvaloniaProperty.Register<ChipsSettingWindow, CostSetting[]>(nameof(FarCosts), null, inherits: false, defaultBindingMode: BindingMode.OneWay);
    internal static readonly StyledProperty<CostSetting[]> NearCostsProperty = AvaloniaProperty.Register<ChipsSettingWindow, CostSetting[]>(nameof(NearCosts), null, inherits: false, defaultBindingMode: BindingMode.OneWay);
    internal static readonly StyledProperty<int> CostSelectIndexProperty = AvaloniaProperty.Register<ChipsSettingWindow, int>(nameof(CostSelectIndex), 0, inherits: false, BindingMode.OneWay);
    internal static readonly StyledProperty<bool> ValidProperty = AvaloniaProperty.Register<ChipsSettingWindow, bool>(nameof(Valid), true, inherits: false, BindingMode.OneWay);

    private readonly ComboBox _comboBox;
    private readonly TextBox _weaken;
    private ChipsSetting _setting;

    internal CostSetting[] FarCosts
    {
        get => GetValue(FarCostsProperty);
        set => SetValue(FarCostsProperty, value);
    }

    internal CostSetting[] NearCosts
    {
        get => GetValue(NearCostsProperty);
        set => SetValue(NearCostsProperty, value);
    }

    internal int CostSelectIndex
    {
        get => GetValue(CostSelectIndexProperty);
        set => SetValue(CostSelectIndexProperty, value);
    }

    internal bool Valid
    {
        get => GetValue(ValidProperty);
        set => SetValue(ValidProperty, value);
    }

    /// <summary>
    /// Runs after a checkbox toggles its bound IsSelected. If the box was just unchecked and this
    /// leaves either list with no selected item, the box is re-checked, so each list always keeps
    /// at least one selection. For example, unchecking the only selected near cost turns it
    /// straight back on.
    /// </summary>
    internal ICommand CheckSelectCommand => ReactiveCommand.Create<PrivotecCheckBox>(check =>
     {
         if (check != null && check.IsChecked != true && (!GetPartIsSelected(NearCosts) || !GetPartIsSelected(FarCosts)))
         {
             check.IsChecked = true;
         }
     });

    public ChipsSettingWindow()
    {
        InitScaling = false;
        InitializeComponent();
        // Bindings in the XAML resolve against this window's own properties.
        DataContext = this;
        _comboBox = this.FindControl<ComboBox>("combo");
        _weaken = this.FindControl<TextBox>("weaken_text");
        _weaken.PropertyChanged += _weaken_PropertyChanged;
        ChipSettingWindowImage.Source = Avalonia.Application.Current.GetBitmap();
        KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape)
            {
                // Hiding keeps the window instance alive, so Show can be called on it again.
                Hide();
            }
        };
    }

    public void Show(ChipsSetting setting, ChipsType type = ChipsType.Peek)
    {
        // The dialog edits a clone, so cancelling leaves the caller's setting as it was.
        ChipsSetting cloned = (ChipsSetting)setting.Clone();
        Reset(cloned);
        // Real opens the second tab, the near costs; any other type opens the far-cost tab.
        CostSelectIndex = type == ChipsType.Real ? 1 : 0;
        ShowDialog((Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow);
    }

    private void Reset(ChipsSetting setting)
    {
        // A null setting leaves the current state as it is.
        if (setting == null) return;
        _setting = setting;
        NearCosts = setting.NearCosts;
        FarCosts = setting.FarCosts;
        // Setting Text raises the property-change handler, which recomputes Valid for the loaded
        // value.
        _weaken.Text = setting.Weaken.ToString();
        // Triangle maps to the first combo item; every other algorithm maps to the second,
        // Average.
        if (setting.CostAlgorithmType == CostAlgorithmType.Triangle) _comboBox.SelectedIndex = 0;
        else _comboBox.SelectedIndex = 1;
    }

    private void _weaken_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (sender == _weaken && e.Property == TextBox.TextProperty)
        {
            // The range is inclusive: "0.1" and "10" are valid, while "0.05", "10.5" and
            // non-numeric text are not.
            if (double.TryParse((string)e.NewValue, out double value) && value >= 0.1 && value <= 10)
            {
                Valid = true;
            }
            else Valid = false;
        }
    }

    private void ClosedWindow(object sender, RoutedEventArgs e) => Hide();

    private void Save(object sender, RoutedEventArgs e)
    {
        // Text that fails to parse does nothing and leaves the dialog open.
        if (double.TryParse(_weaken.Text, out double weaken))
        {
            // Only the fields this dialog edits come from the controls. The selection type and the
            // detail display state are carried over from the loaded setting.
            ChipsSetting setting = new()
            {
                FarCosts = FarCosts,
                NearCosts = NearCosts,
                CostAlgorithmType = _comboBox.SelectedIndex == 0 ? CostAlgorithmType.Triangle : CostAlgorithmType.Average,
                Weaken = weaken,
                SelectChipsType = _setting.SelectChipsType,
                IsShowDetail = _setting.IsShowDetail,
                ShowDetailY=_setting.ShowDetailY
            };
            // Listeners registered for this token receive the new setting.
            Messenger.Default.Send(setting, "ChipsSettingChangedToken");
            Hide();
        }
    }

    private void Default(object sender, RoutedEventArgs e)
    {
        // The defaults replace only the edited fields; the display state is kept. Nothing is
        // broadcast until Save.
        ChipsSetting setting = JsonConvert.DeserializeObject<ChipsSetting>(DefaultConfigs.Chips);
        setting.IsShowDetail = _setting.IsShowDetail;
        setting.ShowDetailY = _setting.ShowDetailY;
        setting.SelectChipsType = _setting.SelectChipsType;
        Reset(setting);
    }

    private void ChipsSettingWindow_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // With system decorations off, the title bar starts a window drag on pointer press.
        BeginMoveDrag(e);
    }

    /// <summary>
    /// Returns true as soon as any element is selected. An empty array gives false.
    /// </summary>
    internal static bool GetPartIsSelected(CostSetting[] settings)
    {
        bool result = false;
        foreach (var part in settings)
        {
            if (part.IsSelected)
            {
                result = true;
                break;
            }
        }
        return result;
    }
}
