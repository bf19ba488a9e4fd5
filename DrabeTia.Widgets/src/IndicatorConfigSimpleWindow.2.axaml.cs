/*
 * Shows a small popup window for one indicator. When the window opens, it fills a scrollable
 * description area and sets the window title from IndicatorStatus and the Period field, so both
 * should be set before the window is shown. The window closes on Escape or through the close
 * handler. Pressing the pointer on the grid starts a window move drag.
 */
namespace DrabeTia.Widgets
{
    using DrabeTia.UI.Avalonia;
    using DrabeTia.Util;
    using DrabeTia.Glue;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Interactivity;
    using Avalonia.Markup.Xaml;
    using Avalonia.Input;

    /// <summary>类：指标设置弹出窗口
    /// </summary>
    public class IndicatorConfigSimpleWindow : Window
    {
        /// <summary>
        /// Description area; LoadDefaultConfig shows or hides it and sets its content from
        /// IndicatorStatus.
        /// </summary>
        private ScrollViewer scrollDescription;

        /// <summary>
        /// 当前周期
        /// </summary>
        public string Period;

        /// <summary>字段与属性：当前指标公式
        /// </summary>
        public static readonly StyledProperty<Indicator> IndicatorProperty = AvaloniaProperty.Register<IndicatorConfigWindow, Indicator>(nameof(Indicator));

        /// <summary>字段与属性：配置指标公式的设置属性
        /// </summary>
        public static readonly StyledProperty<IndicatorStatus> IndicatorStatusProperty = AvaloniaProperty.Register<IndicatorConfigWindow, IndicatorStatus>(nameof(IndicatorStatus));

        /// <summary>方法：快捷键事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">键盘事件参数e</param>
        private void IndicatorKeyUp(object sender, Avalonia.Input.KeyEventArgs e)
        {
            // Only Escape acts here; releasing any other key is ignored.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>方法：指标配置界面打开时加载表单内容
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件参数</param>
        private void IndicatorConfigWindow_Opened(object sender, System.EventArgs e)
        {
            // Passes Indicator in, but the values actually loaded come from IndicatorStatus and
            // Period.
            this.LoadDefaultConfig(this.Indicator);
        }

        private void Grid_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Starting the move drag from the press lets the user drag the window by this grid.
            this.BeginMoveDrag(e);
        }

        /// <summary>
        /// 默认参数
        /// </summary>
        /// <param name="defaultIndicator">默认指标</param>
        private void LoadDefaultConfig(Indicator defaultIndicator)
        {
            // Reads IndicatorStatus directly, so it must already hold a value when the window
            // opens.
            this.scrollDescription.IsVisible = IndicatorStatus.IsShowDescription;
            this.scrollDescription.Content = IndicatorStatus.Description;

            // Example: status title "MACD" with Period "日" gives "MACD(日)"; a null Period
            // concatenates as empty, giving "MACD()".
            this.Title = this.IndicatorStatus.Title + "(" + Period + ")";
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">参数</param>
        private void CloseHandle(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>属性：当前指标公式
        /// </summary>
        public Indicator Indicator
        {
            get
            {
                return this.GetValue(IndicatorProperty);
            }

            set
            {
                this.SetValue(IndicatorProperty, value);
            }
        }

        /// <summary>属性：配置指标公式的设置属性
        /// </summary>
        public IndicatorStatus IndicatorStatus
        {
            get
            {
                return this.GetValue(IndicatorStatusProperty);
            }

            set
            {
                this.SetValue(IndicatorStatusProperty, value);
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
