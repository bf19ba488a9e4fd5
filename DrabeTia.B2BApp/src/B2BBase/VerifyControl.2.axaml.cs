/*
 * Shows a four-digit verification code beside an input box. A new code is issued when the control
 * joins the visual tree, when the code is clicked, and whenever the input text is cleared. Both
 * parts are found by name after the XAML loads, so the markup must define InputTextBox and
 * NumberTextBlock.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Linq;


namespace DrabeTia.B2BApp.B2BBase
{
    public class VerifyControl : UserControl
    {
        public readonly TextBox InputTextBox;

        private readonly TextBlock _numberTextBlock;

        public VerifyControl()
        {
            InitializeComponent();

            this.InputTextBox = this.Get<TextBox>("InputTextBox");
            this.InputTextBox.ContextMenu = null;
            _numberTextBlock = this.Get<TextBlock>("NumberTextBlock");

            this.AttachedToVisualTree += (sender, e) =>
            {
                RefershTargetVerifyText();
            };

            // This subscription fires for every TextBox's text change, so
            // VerifyTextPropertyChanged first filters on the sender.
            TextBox.TextProperty.Changed.Subscribe(VerifyTextPropertyChanged);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void NumberTextBlock_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            RefershTargetVerifyText();
            // Marking the press handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        private void VerifyTextPropertyChanged(AvaloniaPropertyChangedEventArgs<string> args)
        {
            if (args.Sender != InputTextBox)
            {
                return;
            }
            //为空时，刷新验证码
            if (String.IsNullOrEmpty(args.NewValue.Value))
            {
                RefershTargetVerifyText();
            }
        }


        private void RefershTargetVerifyText()
        {
            string number = GetRandomNumber();
            this._numberTextBlock.Text = number;
        }

        private string GetRandomNumber()
        {
            Random random = new Random();
            // The upper bound is exclusive, so codes run from 1000 to 9999 and always have four
            // digits.
            return random.Next(1000, 10000).ToString();
        }
    }
}
