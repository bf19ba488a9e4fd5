/*
 * Shows a dialog for editing an indicator's parameters and line styles, and passes the edited
 * indicator back through a callback. When the window opens, LoadDefaultConfig builds one editor
 * control per parameter and one name checkbox, thickness box and colour swatch per style, all in
 * parallel stack panels. SaveConfig reads those panels back into the same Indicator object, using
 * each parameter control's Tag and each style's child position to find the matching model entry.
 * The Restore handler rebuilds the panels from the indicator with the same Identity in a freshly
 * loaded UserConfig. The two commit handlers call CommitIndicator with a flag that is false for
 * the current indicator and true for the apply-to-all button.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.CommonControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// Indicator, IndicatorStatus and CommitIndicator have to be set before the window opens,
    /// because the Opened handler reads Indicator and IndicatorStatus straight away.
    /// </summary>
    public class IndicatorConfigWindow : Window
    {
        /// <summary>
        /// Hint text for the thickness boxes; it matches the 1 to 9 limits set on them in
        /// LoadDefaultConfig.
        /// </summary>
        private static string LineWidthRange = "设置范围:1-9";
        /// <summary>
        /// Parameter names and their editors sit in two panels, and style names, thicknesses and
        /// colours in three. SaveConfig depends on these panels staying in step with the model
        /// lists.
        /// </summary>
        private StackPanel pNames, pValues, sNames, sThicks, sColors;
        
        /// <summary>
        /// The indicator being edited. SaveConfig writes its results into this same object and
        /// returns it.
        /// </summary>
        public static readonly StyledProperty<Indicator> IndicatorProperty = AvaloniaProperty.Register<IndicatorConfigWindow, Indicator>("Indicator");
        public Indicator Indicator
        {
            get { return GetValue(IndicatorProperty); }
            set { SetValue(IndicatorProperty, value); }
        }

        /// <summary>
        /// Supplies the title, the description text and whether the description is shown.
        /// </summary>
        public static readonly StyledProperty<IndicatorStatus> IndicatorStatusProperty = AvaloniaProperty.Register<IndicatorConfigWindow, IndicatorStatus>("IndicatorStatus");
        public IndicatorStatus IndicatorStatus
        {
            get { return GetValue(IndicatorStatusProperty); }
            set { SetValue(IndicatorStatusProperty, value); }
        }

        /// <summary>
        /// Called after a commit button is pressed. The bool is true only for the apply-to-all
        /// button.
        /// </summary>
        public static readonly StyledProperty<Action<Indicator, bool>> CommitIndicatorProperty = AvaloniaProperty.Register<IndicatorConfigWindow, Action<Indicator, bool>>("CommitIndicator");
        public Action<Indicator, bool> CommitIndicator
        {
            get { return GetValue(CommitIndicatorProperty); }
            set { SetValue(CommitIndicatorProperty, value); }
        }

        /// <summary>
        /// Added to the title in parentheses. For example, a title of "MACD" and a Period of "5m"
        /// give "MACD(5m)".
        /// </summary>
        public string Period = "";
        private ScrollViewer scrollDescription;
        public IndicatorConfigWindow()
        {
            InitializeComponent();
            // The controls are looked up by name in the loaded XAML, so InitializeComponent has to
            // run first.
            scrollDescription = this.FindControl<ScrollViewer>("DescrptionViewer");
            pNames = this.FindControl<StackPanel>("ParameterNames");
            pValues = this.FindControl<StackPanel>("ParameterValues");
            sNames = this.FindControl<StackPanel>("StyleNames");
            sThicks = this.FindControl<StackPanel>("StyleThickness");
            sColors = this.FindControl<StackPanel>("StyleColors");

            this.Opened += IndicatorConfigWindow_Opened;
            this.KeyUp += IndicatorKeyUp;

            var img = this.FindControl<Image>("TitleImage");
            img.Source = Application.Current.GetBitmap();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void IndicatorKeyUp(object sender, global::Avalonia.Input.KeyEventArgs e)
        {
            if (e.Key == global::Avalonia.Input.Key.Escape)
                Close();
        }

        private void IndicatorConfigWindow_Opened(object sender, EventArgs e)
        {
            // Builds the editors from the Indicator property, so the values come from the caller's
            // current model.
            LoadDefaultConfig(Indicator);
        }

        private void RestoreHandle(object sender, RoutedEventArgs e)
        {
            try
            {

                // Loads a new UserConfig from the entry assembly and takes the indicator whose
                // Identity matches the one being edited. If there is no match, FirstOrDefault
                // returns null and LoadDefaultConfig throws on it. The catch below then logs the
                // message and the stack trace.
                UserConfig config = new UserConfig();
                config.Load(Assembly.GetEntryAssembly(), true);
                Indicator indicator = (from i in config.IndicatorConfig
                                       where i.Identity == Indicator.Identity
                                       select i).FirstOrDefault();
                LoadDefaultConfig(indicator);
            }
            catch (Exception ee)
            {
                Logger.Info("恢复默认设置异常：" + ee.Message, true);
                Logger.Info(ee.StackTrace, true);
            }
        }

        /// <summary>
        /// Commits only to the current indicator. CommitToAllHandle below does the same but passes
        /// true.
        /// </summary>
        private void CommitHandle(object sender, RoutedEventArgs e)
        {
            Close();
            var indicator = SaveConfig();
            CommitConfig(indicator, false);
        }

        private void CommitToAllHandle(object sender, RoutedEventArgs e)
        {
            Close();
            var indicator = SaveConfig();
            CommitConfig(indicator, true);
        }

        private void CommitConfig(Indicator indicator, bool toAll)
        {
            this.CommitIndicator?.Invoke(indicator, toAll);
        }
        /// <summary>
        /// 保存当前指标配置
        /// </summary>
        /// <returns>指标模型数据</returns>
        private Indicator SaveConfig()
        {
            // Each editor's Tag holds the index of its parameter in Indicator.Parameters. Its
            // place in the panel is not used, because parameters with an unsupported ValueType
            // have no editor.
            var parameters = this.pValues.Children.ToList();
            for (int i = 0; i < parameters.Count; i++)
            {
                var item = parameters[i];
                var pm = Indicator.Parameters[(int)item.Tag];
                // The value type follows the editor type: a string from a TextBox, a number from a
                // NumericTextBox and a nullable bool from a checkbox. For an "int" parameter the
                // number is converted with Convert.ToInt32, while a "uint" parameter keeps
                // numBox.Value as it is.
                pm.Value = item switch
                {
                    TextBox textbox => textbox.Text,
                    NumericTextBox numBox => pm.ValueType == "int" ? (object)Convert.ToInt32(numBox.Value) : numBox.Value,
                    PrivotecCheckBox checkbox => checkbox.IsChecked
                };
            }

            // Each style adds exactly one child to each of these panels, so child i in every panel
            // belongs to Styles[i]. Each control type updates a different style field.
            List<StackPanel> list = new List<StackPanel>()
            {
                sNames, sThicks, sColors
            };
            foreach (var panel in list)
            {
                var children = panel.Children.ToList();

                for (int i = 0; i < children.Count; i++)
                {
                    var item = children[i];
                    var style = Indicator.Styles[i];
                    switch (item)
                    {
                        case NumericTextBox numBox:
                            style.StrokeThickness = numBox.Value;
                            break;
                        case PrivotecCheckBox checkbox:
                            // An indeterminate (null) checkbox counts as visible.
                            style.IsVisible = checkbox.IsChecked ?? true;
                            break;
                        case Border border:
                            var color = ((border.Child as global::Avalonia.Controls.Shapes.Rectangle).Fill as global::Avalonia.Media.SolidColorBrush).Color;
                            // ToUint32 packs the colour as ARGB, and the mask drops the alpha
                            // byte. For example, 0xFF1E90FF becomes "#1E90FF".
                            style.StrokeColor = "#" + (color.ToUint32() & 0xFFFFFF).ToString("X6");
                            break;
                        default:
                            break;
                    }
                }
            }
            return Indicator;
        }

        /// <summary>
        /// 加载指标默认配置
        /// </summary>
        /// <param name="defaultIndicator">指标默认数据</param>
        private void LoadDefaultConfig(Indicator defaultIndicator)
        {
            // IndicatorStatus has to be non-null here. The title and description are refreshed on
            // every load, including a restore.
            scrollDescription.IsVisible = IndicatorStatus.IsShowDescription;
            scrollDescription.Content = IndicatorStatus.Description;
            this.Title = IndicatorStatus.Title + "(" + Period + ")";
            // All five panels are cleared, so restoring replaces the existing editors instead of
            // adding to them.
            pNames.Children.Clear();
            pValues.Children.Clear();
            sNames.Children.Clear();
            sThicks.Children.Clear();
            sColors.Children.Clear();
            // The index goes up for every parameter, including skipped ones, so each Tag keeps the
            // parameter's real position. For example, parameter types string, double and int give
            // editors tagged 0 and 2.
            int index = -1;
            foreach (var item in defaultIndicator.Parameters)
            {
                index++;
                Control values = null;
                switch (item.ValueType)
                {
                    case "string":
                        var textblock = new TextBox
                        {
                            Text = item.Value,
                            Height = 22,
                            Width = 50,
                            Margin = global::Avalonia.Thickness.Parse("0,4,0,4"),
                        };
                        values = textblock;
                        break;
                    case "int":
                    case "uint":
                        // The bounds and the hint text both come from the parameter's own MinValue
                        // and MaxValue.
                        var Ntextblock = new NumericTextBox
                        {
                            Value = item.Value,
                            MinValue = item.MinValue,
                            MaxValue = item.MaxValue,
                            TipContent = $"设置范围:{item.MinValue}-{item.MaxValue}",
                            Height = 22,
                            Width = 50,
                            Margin = global::Avalonia.Thickness.Parse("0,4,0,4"),
                        };
                        values = Ntextblock;
                        break;
                    case "bool":
                        var checkbox = new PrivotecCheckBox
                        {
                            IsChecked = item.Value,
                            Height = 22,
                            Width = 52,
                            Margin = global::Avalonia.Thickness.Parse("0,4,0,4"),
                            Padding = global::Avalonia.Thickness.Parse("8,0,0,0")
                        };
                        values = checkbox;
                        break;
                    default:
                        // Parameter types other than string, int, uint and bool get no name and no
                        // editor.
                        continue;
                }
                this.pNames.Children.Add(new TextBlock { Text = item.Name, Height = 22, Margin = global::Avalonia.Thickness.Parse("0,4,0,4") });
                values.Tag = index;
                this.pValues.Children.Add(values);
            }
            // The border brush is looked up once and shared by every colour swatch.
            global::Avalonia.Media.IBrush border = (Application.Current.FindResource("PalleteBrush.BorderLine.L4") as global::Avalonia.Media.IBrush);
            foreach (var item in defaultIndicator.Styles)
            {
                this.sNames.Children.Add(new PrivotecCheckBox
                {
                    Content = item.Name,
                    IsChecked = item.IsVisible,
                    Height = 22,
                    Width = 52,
                    Margin = global::Avalonia.Thickness.Parse("0,4,0,4"),
                    Padding = global::Avalonia.Thickness.Parse("8,0,0,0")
                });
                // Line thickness is limited to 1 to 9 whatever the indicator is.
                this.sThicks.Children.Add(new NumericTextBox { Value = item.StrokeThickness, MinValue = 1, MaxValue = 9, TipContent = LineWidthRange, Height = 22, Width = 50, Margin = global::Avalonia.Thickness.Parse("0,4,0,4") });
                var stam = new global::Avalonia.Controls.Border
                {
                    Height = 22,
                    Width = 48,
                    Margin = global::Avalonia.Thickness.Parse("0,4,0,4"),
                    BorderThickness = new global::Avalonia.Thickness(1),
                    BorderBrush = border,
                    Child = new global::Avalonia.Controls.Shapes.Rectangle
                    {
                        // The fill is parsed from the StrokeColor string. SaveConfig reads this
                        // Rectangle's SolidColorBrush colour back out.
                        Fill = global::Avalonia.Media.Brush.Parse(item.StrokeColor),
                        Margin = new global::Avalonia.Thickness(3)
                    }
                };
                this.sColors.Children.Add(stam);
            }

            var txtIndicatorRange = this.FindControl<TextBlock>("txtIndicatorRange");
            // Only MA, Volume and MACD get a range note. For any other name the text block keeps
            // whatever it already shows.
            switch (defaultIndicator.Name)
            {
                case "MA":
                    txtIndicatorRange.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "Volume":
                    txtIndicatorRange.Text = "注: 移动平均周期(0-999) 线宽(1-9)";
                    break;
                case "MACD":
                    txtIndicatorRange.Text = "注: 短周期(5-40) 长周期(10-200) 移动平均周期(2-40) 线宽(1-9)";
                    break;
                default:
                    break;
            }
        }

        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            // Closes without saving, just like pressing Escape in IndicatorKeyUp.
            this.Close();
        }
    }
}
