/*
 * Wraps a TextBox and two arrow icons into a numeric editor whose only stored number is _value.
 * Arrow clicks bubble to the icon grid and step the value using decimal arithmetic, while typed
 * input and Enter or Space reparse the box text. Every path goes through the Value setter, which
 * raises values below the minimum to it, rewrites the text, moves the caret to the end and raises
 * ValueChanged. The inner text box width is recomputed whenever a NumericTextBox's Width changes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class NumericTextBox : Border
    {
        TextBox textBox = null;
        Grid grid = null;

        double _minValue = 0;
        double _maxValue = double.MaxValue;
        double _value = 0
           ;
        double _stepLength = 1;
        string _tipContent = "";

        /// <summary>
        /// Direct property so bindings can observe Value; its default binding mode is OneWay and
        /// data validation is enabled.
        /// </summary>
        public static readonly DirectProperty<NumericTextBox, double> ValueProperty =
            AvaloniaProperty.RegisterDirect<NumericTextBox, double>(
            nameof(Value),
            component => component.Value,
            (component, v) => component.Value = v,
            0,
            BindingMode.OneWay,
            true
        );

        public event Action<NumericTextBox, double> ValueChanged;

        public double Value
        {
            get => _value;
            // Example with min 0 and max 10: 7 is stored, -3 becomes 0, and 12 becomes 10. In
            // all three cases the text is rewritten and ValueChanged is raised, even when nothing
            // changed.
            set
            {
                if (value >= _minValue && value <= _maxValue)
                    SetAndRaise(ValueProperty, ref _value, value);
                else if (value < _minValue)
                    SetAndRaise(ValueProperty, ref _value, _minValue);
                else if (value > _maxValue)
                    SetAndRaise(ValueProperty, ref _value, _maxValue);

                textBox.Text = _value.ToString();
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionEnd = textBox.Text.Length;

                ValueChanged?.Invoke(this, _value);
            }
        }

        public double MinValue
        {
            get => _minValue;
            set { _minValue = value; }
        }
        public double MaxValue
        {
            get => _maxValue;
            set { _maxValue = value; }
        }
        public double StepLength
        {
            get => _stepLength; set
            {
                // Zero or negative steps are ignored, so the previous step stays.
                if (value > 0)
                {
                    _stepLength = value;
                }
            }
        }
        public string TipContent
        {
            get => _tipContent; set
            {
                _tipContent = value;
            }
        }
        public NumericTextBox()
        {

            this.InitializeComponent();
            textBox = this.FindControl<TextBox>("txtBox");
            grid = this.FindControl<Grid>("gridControl");



            // One handler on the grid catches Click routed from either arrow, and the icon name
            // decides the direction.
            grid.AddHandler(Button.ClickEvent, this.btnChangeValue);
            // Bubble with handledEventsToo runs this handler after the TextBox has inserted the input,
            // even though the input was already marked handled.
            textBox.AddHandler(InputElement.TextInputEvent, this.txtChangeValue, RoutingStrategies.Bubble, true);
            textBox.AddHandler(InputElement.KeyUpEvent, this.txtKeyUp);

            // PropertyChanged fires for every property of this control, so only Width changes are
            // passed on.
            PropertyChanged += (s, a) => { if (a.Property == WidthProperty) WidthProperty_Changed(a); };

        }



        private void btnChangeValue(object sender, RoutedEventArgs e)
        {
            var btn = (PrivotecIcon)e.Source;

            if (btn == null) return;

           if (btn.Name== "btnUp")
            {
                this.Value = DecimalAddCalc(Value, StepLength);
            }
            else
            {
                this.Value = DecimalSubCalc(Value, StepLength);
            }

        }

        private void txtChangeValue(object sender, TextInputEventArgs e)
        {

            var v = textBox.Text;
            // Text that does not parse, and any input while the control is disabled, puts back the
            // last accepted value.
            if (double.TryParse(v, out double f) && IsEnabled)
            {
                Value = f;
            }
            else
                textBox.Text = _value.ToString();
            e.Handled = true;

        }


        private void txtKeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                // An emptied box commits MinValue before the text is parsed.
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = MinValue.ToString();
                    Value = MinValue;

                    textBox.SelectionStart = textBox.Text.Length;
                    textBox.SelectionEnd = textBox.Text.Length;
                }
                if (double.TryParse(textBox.Text, out double f))
                {
                    Value = f;
                }

            }
        }

        private void WidthProperty_Changed(AvaloniaPropertyChangedEventArgs args)
        {
            NumericTextBox numericTextBox = args.Sender as NumericTextBox;

            if (numericTextBox != null)
            {

                // Gives the text box the space left beside the arrow column. For example, Width
                // 100 with no border and a grid width of 12 leaves 88.
                numericTextBox.textBox.Width = numericTextBox.Width - numericTextBox.BorderThickness.Left - numericTextBox.BorderThickness.Right - numericTextBox.grid.Width;
            }
        }


        /// <summary>
        /// Goes through decimal so that steps such as 0.1 + 0.2 land on exactly 0.3 instead of
        /// building up binary rounding error.
        /// </summary>
        private double DecimalAddCalc(double calc1, double calc2)
        {
            return (double)((decimal)calc1 + (decimal)calc2);
        }
        private double DecimalSubCalc(double calc1, double calc2)
        {
            return (double)((decimal)calc1 - (decimal)calc2);

        }

    }

}
