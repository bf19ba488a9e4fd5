/*
 * Provides a code entry box with a button beside it, whose template is loaded from the markup by
 * the constructor. The button's label and command come from the styled properties declared here,
 * so a view model can bind the command that requests the code. Each property defaults to one-way
 * binding, from the bound source into the control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class VerificationTextBox : UserControl
    {
        public static readonly StyledProperty<bool> VerificationButtonIsEnabledProperty =
            AvaloniaProperty.Register<VerificationTextBox, bool>(
                nameof(VerificationButtonIsEnabled),
                defaultValue: false,
            defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public bool VerificationButtonIsEnabled
        {
            get { return GetValue(VerificationButtonIsEnabledProperty); }
            set { SetValue(VerificationButtonIsEnabledProperty, value); }
        }


        public static readonly StyledProperty<string> VerificationButtonContentProperty =
            AvaloniaProperty.Register<VerificationTextBox, string>(
                nameof(VerificationButtonContent),
                defaultValue: null,
            defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public string VerificationButtonContent
        {
            get { return GetValue(VerificationButtonContentProperty); }
            set { SetValue(VerificationButtonContentProperty, value); }
        }

        /// <summary>
        /// Null by default, in which case the templated button has no command to run when clicked.
        /// </summary>
        public static readonly StyledProperty<ICommand> FetchSMSCodeProperty =
            AvaloniaProperty.Register<VerificationTextBox, ICommand>(
                nameof(FetchSMSCode),
                defaultValue: null,
            defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public ICommand FetchSMSCode
        {
            get { return GetValue(FetchSMSCodeProperty); }
            set { SetValue(FetchSMSCodeProperty, value); }
        }

        public VerificationTextBox()
        {
            // The markup loaded here supplies the style whose template builds the text box, button
            // and underline, so it must run during construction.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
