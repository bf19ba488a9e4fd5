/*
 * Builds a borderless dialog that edits one indicator's parameters and line styles, and hands the
 * result to a caller-supplied callback. When the window opens, LoadDefaultConfig fills five
 * stacked panels with one row per parameter and one row per style. SaveConfig reads those rows
 * back by position and writes them into the Indicator property. The dialog therefore depends on
 * the i-th row in each panel matching the i-th entry of Indicator.Parameters or Indicator.Styles.
 * Indicator and IndicatorStatus must be set before the window opens, because the Opened handler
 * reads both.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using OxyPlot.Avalonia;
using DrabeTia.Glue;
using DrabeTia.Resources;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.ViewBase;
using Privotec.Util;
using Privotec.Core.Common;
using Privotec.Core.Protocols;
using System.Reactive;
using Avalonia.Interactivity;

namespace DrabeTia.Widgets
{
    public partial class IndicatorConfigWindow : WindowImplBase
    {
        /// <summary>
        /// Tip text for every line-width box; it matches the MinValue 1 and MaxValue 9 set on those
        /// boxes.
        /// </summary>
        static string LineWidthRange = "设置范围:1-9";

        /// <summary>
        /// Declared as styled properties so the caller can set or bind them; the registration makes
        /// bindings one-way by default.
        /// </summary>
        public static readonly StyledProperty<Indicator> IndicatorProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, Indicator>(nameof(Indicator), null, false, Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<IndicatorStatus> IndicatorStatusProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, IndicatorStatus>(nameof(IndicatorStatus), null, false, Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<Action<Indicator, bool>> CommitIndicatorProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, Action<Indicator, bool>>(nameof(CommitIndicator), null, false, Avalonia.Data.BindingMode.OneWay);

        /// <summary>
        /// Parameter panels: row i of pNames is the label for row i of pValues.
        /// </summary>
        private StackPanel pNames;
        private StackPanel pValues;
        /// <summary>
        /// Style panels: row i of each panel belongs to Indicator.Styles[i], as the visibility
        /// check box, the thickness box and the colour swatch.
        /// </summary>
        private StackPanel sNames;
        private StackPanel sThicks;
        private StackPanel sColors;
        private ScrollViewer scrollDescription;

        /// <summary>
        /// Appended in parentheses to the window title, so it must be set before the window opens.
        /// </summary>
        public string Period = "";

        public IndicatorConfigWindow()
        {
            // The controls must exist before FindControl can locate them by name, so the lookups
            // come after this call.
            InitializeComponent(true);
            scrollDescription = this.FindControl<ScrollViewer>("DescrptionViewer");
            pNames = this.FindControl<StackPanel>("ParameterNames");
            pValues = this.FindControl<StackPanel>("ParameterValues");
            sNames = this.FindControl<StackPanel>("StyleNames");
            sThicks = this.FindControl<StackPanel>("StyleThickness");
            sColors = this.FindControl<StackPanel>("StyleColors");
            var title = this.FindControl<Image>("TitleImage");

            this.Opened += IndicatorConfigWindow_Opened;
            this.KeyUp += IndicatorKeyUp;
            // The title bar's DockPanel drags the window, because SystemDecorations is None and
            // there is no native caption.
            this.panel.PointerPressed += Grid_PointerPressed;
            title.Source = Application.Current.GetBitmap();
        }

        /// <summary>
        /// Used when applying the settings to every period is not offered; the null check keeps the
        /// call harmless if the button is absent.
        /// </summary>
        public void HideButton()
        {
            var btnApplyToAll = this.FindControl<Button>("btnApplyToAll");
            if (btnApplyToAll is not null)
            {
                btnApplyToAll.IsVisible = false;
            }
        }

        private void Grid_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            BeginMoveDrag(e);
        }

        private void IndicatorKeyUp(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Builds the rows from the current Indicator when the window is shown, not in the
        /// constructor, so properties assigned after construction are used.
        /// </summary>
        private void IndicatorConfigWindow_Opened(object? sender, EventArgs e)
        {
            LoadDefaultConfig(Indicator);
        }

        /// <summary>
        /// Rebuilds the rows from the stored default for the same period and name. Only the
        /// controls change; Indicator itself is not touched until a commit reads them back.
        /// </summary>
        private void RestoreHandle(object? sender, RoutedEventArgs e)
        {
            try
            {
                var config = new UserConfig();
                config.Load(Assembly.GetEntryAssembly()!,true);
                var indicatorConfig = config.IndicatorConfig;
                var indicator = indicatorConfig.GetDefaultIndicator(Indicator.Period, Indicator.Name);
                LoadDefaultConfig(indicator);
            }
            catch (Exception ex)
            {
                Logger.Info("恢复默认设置异常：" + ex.Message, true);
                Logger.Info(ex.StackTrace, true);
            }
        }

        private void CommitHandle(object? sender, RoutedEventArgs e)
        {
            // The window closes first, but the row controls are still in memory, so SaveConfig can
            // read them afterwards.
            Close();
            var indicator = SaveConfig();
            CommitConfig(indicator,false);
        }

        private void CommitToAllHandle(object? sender, RoutedEventArgs e)
        {
            Close();
            var indicator = SaveConfig();
            CommitConfig(indicator,true);
        }

        /// <summary>
        /// Passes false for the current period and true for all periods; with no callback set, the
        /// edits stay only in Indicator.
        /// </summary>
        private void CommitConfig(Indicator indicator,bool toAll)
        {
            CommitIndicator?.Invoke(indicator, toAll);
        }

        /// <summary>
        /// Writes control values into the existing Indicator in place and returns that same
        /// instance, so after a restore the defaults shown are copied into it.
        /// </summary>
        private Indicator SaveConfig()
        {
            object? value = null;
            var list = pValues.Children.ToList();
            var editable = Indicator.Parameters.Where(p => p.ValueType is "string" or "int" or "uint" or "bool").ToList();
            for (var i = 0; i < list.Count; i++)
            {
                var control = list[i];
                var indicatorPara = editable[i];
                var parameter = indicatorPara;
                value = control switch
                {
                    TextBox tb => tb.Text,
                    TextBlock tbk => tbk.Text,
                    NumericTextBox ntb => indicatorPara.ValueType == "int" ? (object)Convert.ToInt32(ntb.Value) : ntb.Value,
                    PrivotecCheckBox cb => cb.IsChecked
                };
                // parameter and indicatorPara refer to the same object, so this sets the value on
                // the matching entry of Indicator.Parameters.
                parameter.Value = value;
            }

            // Every panel is walked with its own index; the control type selects which style field
            // that panel writes.
            var children = new[] { sNames, sThicks, sColors };
            foreach (var panel in children)
            {
                var source = panel.Children.ToList();
                for (var i = 0; i < source.Count; i++)
                {
                    var control = source[i];
                    var indicatorStyle = Indicator.Styles[i];
                    switch (control)
                    {
                        case NumericTextBox ntb:
                            indicatorStyle.StrokeThickness = ntb.Value;
                            break;
                        case PrivotecCheckBox cb:
                            // A check box in the unset state is treated as visible.
                            indicatorStyle.IsVisible = cb.IsChecked ?? true;
                            break;
                        case Border border:
                            {
                                if (border.Child is Rectangle rect)
                                {
                                    var color = rect.Fill.ToColor();
                                    // ToUInt32 packs the colour as ARGB; the mask drops alpha and
                                    // X6 pads to six digits, so opaque red 0xFFFF0000 becomes
                                    // #FF0000.
                                    indicatorStyle.StrokeColor = "#" + (color.ToUInt32() & 0xFFFFFF).ToString("X6");
                                }
                                break;
                            }
                    }
                }
            }
            return Indicator;
        }

        /// <summary>
        /// Shows the given indicator's values in freshly built rows and resizes the window.
        /// IndicatorStatus must be non-null.
        /// </summary>
        private void LoadDefaultConfig(Indicator defaultIndicator)
        {
            scrollDescription.IsVisible = IndicatorStatus.IsShowDescription ;
            scrollDescription.Content = IndicatorStatus.Description;
            Title = $"{IndicatorStatus.Title}({Period})";
            // All panels are cleared first, so a restore replaces the rows instead of adding to
            // them.
            pNames.Children.Clear();
            pValues.Children.Clear();
            sNames.Children.Clear();
            sThicks.Children.Clear();
            sColors.Children.Clear();

            // For this indicator the title and description are set, but the panels stay empty and
            // the tip text and height are left unchanged.
            if (defaultIndicator.Name == "Zhuan9") return;

            foreach (var parameter in defaultIndicator.Parameters)
            {
                Control tb;
                switch (parameter.ValueType)
                {
                    case "string":
                        tb = new TextBlock { Text = parameter.Value, Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") };
                        break;
                    case "int":
                    case "uint":
                        tb = new NumericTextBox { Value = parameter.Value, MinValue = Convert.ToDouble(parameter.MinValue), MaxValue = Convert.ToDouble(parameter.MaxValue), TipContent = string.Format("设置范围:{0}-{1}", (object)parameter.MinValue, (object)parameter.MaxValue), Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") };
                        break;
                    case "bool":
                        tb = new PrivotecCheckBox { IsChecked = parameter.Value, Height = 22,  Width = 52, Margin = Thickness.Parse("0,4,0,4"), Padding = Thickness.Parse("8,0,0,0") };
                        break;
                    default:
                        // Types with no editor add neither a label nor a value row.
                        continue;
                }

                pNames.Children.Add(new TextBlock() { Text = parameter.Name, Height = 22, Margin = Thickness.Parse("0,4,0,4") });
                pValues.Children.Add(tb);
            }

            // One border brush is fetched from the theme and shared by every colour swatch.
            var brush = PrivotecTheme.Brushes[BrushKeys.L2];
            foreach (var style in defaultIndicator.Styles)
            {
                sNames.Children.Add(new PrivotecCheckBox { Content = style.Name, IsChecked = style.IsVisible, Height = 22, Width = 52,  Margin = Thickness.Parse("0,4,0,4") , Padding = Thickness.Parse("8,0,0,0") });
                sThicks.Children.Add(new NumericTextBox { Value = style.StrokeThickness, MinValue = 1, MaxValue = 9, TipContent = LineWidthRange, Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") });

                var border = new Border
                {
                    Height = 22,
                    Width = 48,
                    Margin = Thickness.Parse("0,4,0,4"),
                    BorderThickness = new Thickness(1),
                    BorderBrush = brush,
                };
                var rectangle = new Rectangle
                {
                    Fill = Brush.Parse(style.StrokeColor),
                    Margin = new Thickness(3)
                };
                border.Child = rectangle;
                sColors.Children.Add(border);
            }
            var tbTips = this.FindControl<TextBlock>("txtIndicatorRange");
            // Only the names listed here change the tip text; any other indicator keeps the text
            // already shown.
            switch (defaultIndicator.Name)
            {
                case "MA":
                    tbTips.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "Volume":
                    tbTips.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "MACD":
                case "MACDFS":
                    tbTips.Text = "注: 短周期(5-40) 长周期(10-200) 移动平均周期(2-40) 线宽(1-9)";
                    break;
                case "BOLL":
                case "BOLLFS":
                    tbTips.Text = "注: 计算周期(2-120) 股票参数特性(1-100) 移动平均周期(1-999) 线宽(1-9)";
                    break;
                case "KDJ":
                case "KDJFS":
                    tbTips.Text = "注: 计算周期(1-100) 移动平均周期(2-40) 线宽(1-9)";
                    break;
            }
            // Each row is 22 high plus 4 above and 4 below, so 30 per row. For 3 parameters, 2
            // styles and a visible description: 3 * 30 + 150 + 100 = 340.
            var maxcount = Math.Max(pValues.Children.Count, sNames.Children.Count);
            var height = maxcount * 30 + 150 + (IndicatorStatus.IsShowDescription ? 100 : 0);
            Height = height;
        }

        private void CloseHandle(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        public Indicator Indicator
        {
            get => GetValue(IndicatorProperty);
            set => SetValue(IndicatorProperty, value);
        }

        public IndicatorStatus IndicatorStatus
        {
            get => GetValue(IndicatorStatusProperty);
            set => SetValue(IndicatorStatusProperty, value);
        }

        /// <summary>
        /// Invoked with the edited indicator and whether it applies to all periods.
        /// </summary>
        public Action<Indicator, bool>? CommitIndicator
        {
            get => GetValue(CommitIndicatorProperty);
            set => SetValue(CommitIndicatorProperty, value);
        }
    }
}
