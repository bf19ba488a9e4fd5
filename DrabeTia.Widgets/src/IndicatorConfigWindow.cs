/*
 * Avalonia dialog for editing an indicator's parameters and line styles, bound through styled
 * properties to an Indicator, its IndicatorStatus and a commit callback. LoadDefaultConfig clears
 * and rebuilds five stacked panels: name and value controls for string, int, uint and bool
 * parameters, and for each style a visibility checkbox, a thickness box and a colour swatch.
 * Committing closes the window, copies the control values back into the bound Indicator by
 * position through SaveConfig, and passes it to CommitIndicator with a flag for applying it to
 * all. Restore only rebuilds the controls from the stored defaults and commits nothing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using System;
using System.Linq;

namespace DrabeTia.Widgets {
    public class IndicatorConfigWindow : Window {
        public static readonly StyledProperty<Indicator> IndicatorProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, Indicator>(nameof(Indicator));
        public static readonly StyledProperty<IndicatorStatus> IndicatorStatusProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, IndicatorStatus>(nameof(IndicatorStatus));

        public static readonly StyledProperty<Action<Indicator, bool>> CommitIndicatorProperty =
            AvaloniaProperty.Register<IndicatorConfigWindow, Action<Indicator, bool>>(nameof(CommitIndicator));

        /// <summary>
        /// Tip text for the line-width boxes, matching their MinValue 1 and MaxValue 9 set in
        /// LoadDefaultConfig.
        /// </summary>
        private static string LineWidthRange = "设置范围:1-9";
        /// <summary>
        /// pNames and pValues are filled in step, so child i of pValues belongs to the i-th
        /// parameter that got a control; SaveConfig relies on this order.
        /// </summary>
        private StackPanel pNames;

        private StackPanel pValues;
        /// <summary>
        /// Each of these panels holds one child per style, in the order of Indicator.Styles, which
        /// SaveConfig uses to match controls to styles by index.
        /// </summary>
        private StackPanel sNames, sThicks, sColors;
        private ScrollViewer scrollDescription;

        /// <summary>
        /// Shown in parentheses after the title; separate from Indicator.Period, which Restore uses
        /// for the lookup.
        /// </summary>
        public string Period;

        public void HideButton() {
            var toAll = this.FindControl<Button>("btnApplyToAll");
            if (toAll != null) {
                toAll.IsVisible = false;
            }
        }

        public Indicator Indicator {
            get => GetValue(IndicatorProperty);
            set => SetValue(IndicatorProperty, value);
        }
        public IndicatorStatus IndicatorStatus {
            get => GetValue(IndicatorStatusProperty);
            set => SetValue(IndicatorStatusProperty, value);
        }
        public Action<Indicator, bool> CommitIndicator {
            get => GetValue(CommitIndicatorProperty);
            set => SetValue(CommitIndicatorProperty, value);
        }

        private void Grid_PointerPressed(object sender, PointerPressedEventArgs e) {
            BeginMoveDrag(e);
        }

        /// <summary>
        /// Enter closes the window without calling SaveConfig or the commit callback.
        /// </summary>
        private void IndicatorKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Enter) {
                this.Close();
            }
        }
        /// <summary>
        /// Indicator and IndicatorStatus must be set before the window opens, because
        /// LoadDefaultConfig reads both without null checks.
        /// </summary>
        private void IndicatorConfigWindow_Opened(object sender, EventArgs e) {
            this.LoadDefaultConfig(this.Indicator);
        }

        /// <summary>
        /// Reads user config from the entry assembly and rebuilds the controls from the default
        /// indicator for the same period and name. The bound Indicator is not replaced, so a later
        /// commit writes those defaults into it. Exceptions are logged, not rethrown.
        /// </summary>
        private void RestoreHandle(object sender, RoutedEventArgs e) {
            try {
                var userConfig = new UserConfig();
                userConfig.Load(System.Reflection.Assembly.GetEntryAssembly(), true);
                var defaultIndicator = userConfig.IndicatorConfig.GetDefaultIndicator(this.Indicator.Period, this.Indicator.Name);
                this.LoadDefaultConfig(defaultIndicator);
            } catch (Exception exp) {
                Privotec.Core.Protocols.Logger.Info("恢复默认设置异常：" + exp.Message, true);
                Privotec.Core.Protocols.Logger.Info(exp.StackTrace, true);
            }
        }

        /// <summary>
        /// Close runs first; SaveConfig still reads the panel children through the fields
        /// afterwards.
        /// </summary>
        private void CommitHandle(object sender, RoutedEventArgs e) {
            this.Close();
            var saveIndicator = this.SaveConfig();
            this.CommitConfig(saveIndicator, false);
        }

        private void CommitToAllHandle(object sender, RoutedEventArgs e) {
            this.Close();
            var saveIndicator = this.SaveConfig();
            this.CommitConfig(saveIndicator, true);
        }

        /// <summary>
        /// Does nothing when no callback is set.
        /// </summary>
        private void CommitConfig(Indicator indicator, bool toAll) {
            this.CommitIndicator?.Invoke(indicator, toAll);
        }

        /// <summary>
        /// Writes values into the bound Indicator itself and returns that same instance.
        /// </summary>
        private Indicator SaveConfig() {
            object value = null;
            var pValues = this.pValues.Children.ToList();
            // Same type filter LoadDefaultConfig uses when it creates controls, so shownParas[i]
            // is the parameter whose control sits at pValues[i].
            var shownParas = this.Indicator.Parameters.Where(p => new[] { "string", "int", "uint", "bool" }.Contains(p.ValueType)).ToList();
            for (int i = 0; i < pValues.Count; i++) {
                var control = pValues[i];
                var para = shownParas[i];
                // int parameters are converted to Int32; uint values keep the box's value as is,
                // and bool takes the checkbox's nullable state.
                value = control switch {
                    TextBox tb => tb.Text,
                    TextBlock tbk => tbk.Text,
                    NumericTextBox ntb => para.ValueType == "int" ? (object)Convert.ToInt32(ntb.Value) : (object)ntb.Value,
                    PrivotecCheckBox cb => cb.IsChecked,
                };
                para.Value = value;
            }

            // The control type decides which style member is set: thickness boxes set
            // StrokeThickness, checkboxes set IsVisible (an indeterminate state counts as
            // visible), and swatch borders set StrokeColor.
            foreach (var panel in new StackPanel[] { this.sNames, this.sThicks, this.sColors }) {
                var childrens = panel.Children.ToList();
                for (int i = 0; i < childrens.Count; i++) {
                    var control = childrens[i];
                    var style = this.Indicator.Styles[i];
                    switch (control) {
                        case NumericTextBox ntb:
                            style.StrokeThickness = ntb.Value;
                            continue;
                        case PrivotecCheckBox cbox:
                            style.IsVisible = cbox.IsChecked ?? true;
                            continue;
                        case Border br:
                            var solid = ((br.Child as Avalonia.Controls.Shapes.Rectangle).Fill as ISolidColorBrush).Color;
                            // Masking drops the alpha byte of the ARGB value, e.g. 0xFFFF0000
                            // gives "#FF0000", the form Brush.Parse reads back on the next load.
                            style.StrokeColor = "#" + (solid.ToUint32() & 0xffffff).ToString("X6");
                            continue;
                        default:
                            continue;
                    }
                }
            }
            return Indicator;
        }

        /// <summary>
        /// Rebuilds every panel from the given indicator, so repeated calls never stack controls.
        /// </summary>
        private void LoadDefaultConfig(Indicator defaultIndicator) {
            this.scrollDescription.IsVisible = IndicatorStatus.IsShowDescription;
            this.scrollDescription.Content = IndicatorStatus.Description;
            this.Title = IndicatorStatus.Title + "(" + Period + ")";
            this.pNames.Children.Clear();
            this.pValues.Children.Clear();
            this.sNames.Children.Clear();
            this.sThicks.Children.Clear();
            this.sColors.Children.Clear();
            // For this name the panels stay empty, and the range note and window height are left
            // as they were.
            if (defaultIndicator.Name == "Zhuan9") {
                 return;
            }

            // Parameters of any other type get neither a name nor a value control.
            foreach (var para in defaultIndicator.Parameters) {
                Avalonia.Controls.IControl control;
                switch (para.ValueType) {
                    case "string":
                        // String parameters are displayed read-only.
                        control = new TextBlock { Text = para.Value, Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") };
                        break;
                    case "int":
                    case "uint":
                        // The tooltip range text is built from the parameter's own bounds.
                        control = new NumericTextBox { Value = para.Value, MinValue = para.MinValue, MaxValue = para.MaxValue, TipContent = string.Format("设置范围:{0}-{1}", para.MinValue, para.MaxValue), Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") };
                        break;
                    case "bool":
                        control = new PrivotecCheckBox { IsChecked = para.Value, Height = 22, Width = 52, Margin = Thickness.Parse("0,4,0,4"), Padding = Thickness.Parse("8,0,0,0") };
                        break;
                    default:
                        continue;
                }
                this.pNames.Children.Add(new TextBlock { Text = para.Name, Height = 22, Margin = Thickness.Parse("0,4,0,4") });
                this.pValues.Children.Add(control);
            }
            var brush = DrabeTia.UI.Theme.Brushes[BrushKeys.L2];
            foreach (var style in defaultIndicator.Styles) {
                this.sNames.Children.Add(new PrivotecCheckBox { Content = style.Name, IsChecked = style.IsVisible, Height = 22, Width = 52, Margin = Thickness.Parse("0,4,0,4"), Padding = Thickness.Parse("8,0,0,0") });
                this.sThicks.Children.Add(new NumericTextBox { Value = style.StrokeThickness, MinValue=1, MaxValue=9, TipContent= LineWidthRange, Height = 22, Width = 50, Margin = Thickness.Parse("0,4,0,4") });
                var border = new Border { Height = 22, Width = 48, Margin = Thickness.Parse("0,4,0,4"), BorderThickness = new Thickness(1), BorderBrush = brush };
                // The swatch colour comes from parsing StrokeColor.
                var rect = new Avalonia.Controls.Shapes.Rectangle { Fill = Avalonia.Media.Brush.Parse(style.StrokeColor), Margin = new Thickness(3) };
                border.Child = rect;
                this.sColors.Children.Add(border);
            }
            var txtRange = this.FindControl<TextBlock>("txtIndicatorRange");
            // Names not listed leave the note text from any earlier load.
            switch (defaultIndicator.Name) {
                case "MA":
                    txtRange.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "Volume":
                    txtRange.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "MACDFS":
                case "MACD":
                    txtRange.Text = "注: 短周期(5-40) 长周期(10-200) 移动平均周期(2-40) 线宽(1-9)";
                    break;
                case "BOLLFS":
                case "BOLL":
                    txtRange.Text = "注: 计算周期(2-120) 股票参数特性(1-100) 移动平均周期(1-999) 线宽(1-9)";
                    break;
                case "KDJ":
                case "KDJFS":
                    txtRange.Text = "注: 计算周期(1-100) 移动平均周期(2-40) 线宽(1-9)";
                    break;
                default:
                    break;
            }
            // Counts come from the bound Indicator, not defaultIndicator, and include parameters
            // without controls; e.g. 3 parameters, 2 styles and a shown description give
            // 3*30+150+100 = 340.
            var height = Math.Max(Indicator.Parameters.Count, Indicator.Styles.Count) * 30 + 150 + (IndicatorStatus.IsShowDescription ? 100 : 0);
            this.Height = height;
        }

        private void CloseHandle(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void InitializeComponent() {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
