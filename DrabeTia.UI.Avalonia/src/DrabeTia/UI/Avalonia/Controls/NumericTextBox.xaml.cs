/*
 * Numeric input built from a text box and step buttons, holding a value clamped to
 * MinValue–MaxValue. Typed text, the buttons and Backspace/Delete all feed the Value setter, which
 * clamps, rewrites the text, moves the caret to the end and raises ValueChanged.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using System;

namespace DrabeTia.UI.Avalonia.Controls;

public class NumericTextBox : Border
{
    public static readonly DirectProperty<NumericTextBox, double> ValueProperty =
    AvaloniaProperty.RegisterDirect<NumericTextBox, double>(nameof(Value), component => component.Value,
            (component, v) => component.Value = v, defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay,enableDataValidation:true);
    /// <summary>
    /// <para>
    /// TextBox 事件
    /// </para>
    /// </summary>
    public event Action<NumericTextBox, double> ValueChanged;
    public double Value
    {
        get => _value;
        // Clamps into [MinValue, MaxValue]: with range 0–10, 15 stores 10 and -3 stores 0, while
        // NaN matches no branch and keeps the old value. The text, the caret and ValueChanged are
        // updated on every assignment, even when the number is unchanged.
        set
        {
            //检查范围与特殊值
            if (value >= _minValue && value <= _maxValue)
            {
                SetAndRaise(ValueProperty, ref _value, value);
            }
            else if (value < _minValue)
            {
                SetAndRaise(ValueProperty, ref _value, _minValue);
            }
            else if (value > _maxValue)
            {
                SetAndRaise(ValueProperty, ref _value, _maxValue);
            }
            textBox.Text = _value.ToString();
            //seletion在改变textbox的text的时候不会刷新，所以必须赋值text后赋值
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionEnd = textBox.Text.Length;
            ValueChanged?.Invoke(this, _value);
        }
    }

    double _maxValue = double.MaxValue;
    /// <summary>
    /// Changing a bound does not re-clamp the current Value; only later assignments see it.
    /// </summary>
    public double MinValue
    {
        get
        {
            return _minValue;
        }
        set
        {
            _minValue = value;
        }
    }
    public double MaxValue
    {
        get
        {
            return _maxValue;
        }
        set
        {
            _maxValue = value;
        }
    }
    double _stepLength = 1;
    public double StepLength
    {
        get
        {
            return _stepLength;
        }
        set
        {
            // Zero or negative steps are ignored, keeping the previous step.
            if (value > 0)
                _stepLength = value;
        }
    }
    string _tipContent = "";
    public string TipContent
    {
        get { return _tipContent; }
        set { _tipContent = value; }
    }
    private double _value = 0;
    private double _minValue = 0;
    private TextBox textBox;
    private Grid grid;
    /// <summary>
    /// The XAML must load before the named parts are looked up. Text input is hooked with
    /// handledEventsToo so the handler still runs after the TextBox itself has handled the event.
    /// </summary>
    public NumericTextBox()
    {
        //获取组件

        this.InitializeComponent();
        textBox = this.FindControl<TextBox>("txtBox");
        grid = this.FindControl<Grid>("gridControl");
        this.grid.AddHandler(Button.ClickEvent, btnChangeValue);
        this.textBox.AddHandler(InputElement.TextInputEvent, txtChangeValue, RoutingStrategies.Bubble, true);
        this.textBox.AddHandler(KeyUpEvent, txtKeyUp);
        this.PropertyChanged += (s, args) =>
        {
            if (args.Property == WidthProperty)
                WidthProperty_Changed(args);
        };
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// The icon named btnUp adds StepLength and any other subtracts it, and the result passes
    /// through the clamping setter.
    /// </summary>
    private void btnChangeValue(object sender, RoutedEventArgs e)
    {
        var icon = (PrivotecIcon)e.Source;
        if (icon == null)
        {
            return;
        }
        if (icon.Name == "btnUp")
        {
            Value = DecimalAddCalc(Value, StepLength);
        }
        else
        {
            Value = DecimalSubCalc(Value, StepLength);
        }
    }
    /// <summary>
    /// Text that fails to parse, or any input while disabled, is replaced by the stored value, so
    /// typing "a" after "12" restores "12". Marking the event handled stops further bubbling.
    /// </summary>
    private void txtChangeValue(object sender, TextInputEventArgs e)
    {
        if (double.TryParse(textBox.Text, out var res) && IsEnabled)
        {
            this.Value = res;
        }
        else
        {
            textBox.Text = _value.ToString();
        }
        e.Handled = true;
    }
    /// <summary>
    /// <para>
    /// 按下退格或删除键的时候
    /// </para>
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void txtKeyUp(object sender, KeyEventArgs e)
    {
        // On key-up the deletion is already in the text. An emptied box falls back to MinValue;
        // otherwise the rest is reparsed, so deleting the 5 from 15 stores 1.
        if (e.Key is Key.Back or Key.Delete)
        {
            if (string.IsNullOrEmpty(textBox.Text))
            {
                textBox.Text = this.MinValue + "";
                this.Value = this.MinValue;
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionEnd = textBox.Text.Length;
            }
            if (double.TryParse(textBox.Text, out var result))
            {
                //强制更新
                this.Value = result;
            }
        }
    }
    private void WidthProperty_Changed(AvaloniaPropertyChangedEventArgs args)
    {
        if (args.Sender is NumericTextBox numeric)
        {
            // For Width 120, borders of 1 on each side and a 20-wide button grid, the text box
            // becomes 98 wide.
            numeric.textBox.Width = numeric.Width - numeric.BorderThickness.Left - numeric.BorderThickness.Right - numeric.grid.Width;
        }
    }
    /// <summary>
    /// Adds in decimal so steps avoid binary rounding: 0.1 + 0.2 gives 0.3, not
    /// 0.30000000000000004. Values beyond decimal's range throw OverflowException.
    /// </summary>
    private double DecimalAddCalc(double calc1, double calc2)
    {
        decimal new_calc1 = (decimal)calc1;
        decimal new_calc2 = (decimal)calc2;
        decimal new_calc3 = new_calc1 + new_calc2;
        return (double)new_calc3;
    }
    /// <summary>
    /// Same decimal round trip, subtracting instead.
    /// </summary>
    private double DecimalSubCalc(double calc1, double calc2)
    {
        decimal new_calc1 = (decimal)calc1;
        decimal new_calc2 = (decimal)calc2;
        decimal new_calc3 = new_calc1 - new_calc2;
        return (double)new_calc3;
    }
}
