/*
 * Numeric entry box loaded from XAML: a TextBox and buttons inside a grid, all feeding one Value
 * property. Button clicks, typed input and Backspace or Delete all end by assigning Value. Its
 * setter clamps the number to MinValue..MaxValue, rewrites the text and puts the caret at the end.
 * Typed text that does not parse is reverted to the last accepted value.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.UI.Avalonia.CommonControls
{
    public class NumericTextBox : Border
    {
        private TextBox textBox;
        private Grid grid;
        /// <summary>
        /// The setter clamps: with MinValue 0 and MaxValue 10, assigning 12 stores 10 and assigning
        /// -3 stores 0. A NaN matches none of the branches, so the old value stays and the text is
        /// rewritten from it.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                if (value >= _minValue && value <= _maxValue)
                {
                    _value = value;
                }
                else if (value < _minValue)
                {
                    _value = _minValue;
                }
                else if (value > _maxValue)
                {
                    _value = _maxValue;
                }
                textBox.Text = _value.ToString();
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionEnd = textBox.Text.Length;
            }
        }
        /// <summary>
        /// Changing a bound does not re-clamp the current value; the new bound applies from the
        /// next Value assignment.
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
            get { return _maxValue; }
            set { _maxValue = value; }
        }
        public string TipContent
        {
            get { return _tipContent; }
            set { _tipContent = value; }
        }
        private double _value;
        private double _minValue;
        /// <summary>
        /// With these defaults the range is 0 to double.MaxValue, so negative numbers are clamped
        /// to 0 until MinValue is lowered.
        /// </summary>
        private double _maxValue = double.MaxValue;
        private string _tipContent = "";
        public NumericTextBox()
        {
            // The XAML must be loaded first, because txtBox and gridControl are looked up by name
            // from it.
            this.InitializeComponent();
            textBox = this.FindControl<TextBox>("txtBox");
            grid = this.FindControl<Grid>("gridControl");
            grid.AddHandler(Button.ClickEvent,btnChangeValue,RoutingStrategies.Direct | RoutingStrategies.Bubble);
            // handledEventsToo is needed because the TextBox marks text input as handled itself;
            // without it this handler would not run.
            textBox.AddHandler(TextInputEvent, txtChangeValue, RoutingStrategies.Bubble, handledEventsToo: true);
            textBox.AddHandler(KeyUpEvent, txtKeyUp, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        private void btnChangeValue(object sender, RoutedEventArgs e)
        {
            var btn = (Controls.PrivotecIcon)e.Source;
            if (btn == null)
                return;
            // Only a source named btnUp steps up; any other name steps down.
            if (btn.Name == "btnUp")
            {
                // Each click moves by 1 through the clamping setter, so at MaxValue 10 an up click
                // leaves 10.
                Value += 1;
            }
            else
            {
                Value += -1;
            }
        }
        private void txtChangeValue(object sender, TextInputEventArgs e)
        {
            // Parses the whole box text, not just the typed characters; typing a letter after 5
            // gives 5a, which fails, so the text reverts to 5.
            if (double.TryParse(textBox.Text,out var res))
            {
                Value = res ;
            }
            else
            {
                textBox.Text = _value.ToString();
            }
            e.Handled=true;
        }
        private void txtKeyUp(object sender, KeyEventArgs e)
        {
            // Deletions are handled here on key release; a box emptied by them is reset to
            // MinValue, for example 0, and the caret moves to the end.
            if (e.Key==Key.Back||e.Key==Key.Delete)
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    textBox.Text = MinValue.ToString();
                    Value = MinValue;
                    textBox.SelectionStart = textBox.Text.Length;
                    textBox.SelectionEnd = textBox.Text.Length;
                }
                var temp = 0.0;
                if (double.TryParse(textBox.Text,out temp))
                {
                    Value = temp;
                }


            }
        }

    }

}
