/*
 * Declares the bindable settings for a verification-code input as four styled properties, each
 * wrapped by a CLR property that reads and writes through Avalonia's property system. The
 * control's template binds the fetch button's caption, command and foreground to these values.
 * Creating the control loads its markup, which supplies that template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 验证码
    /// </summary>
    public partial class VerificationTextBox : UserControl
    {
        /// <summary>
        /// Registered without a default, so the value is false until something sets it.
        /// </summary>
        public static readonly StyledProperty<bool> VerificationButtonIsEnabledProperty =
            AvaloniaProperty.Register<VerificationTextBox, bool>("VerificationButtonIsEnabled");

        /// <summary>
        /// Defaults to null, which leaves the fetch button without a caption.
        /// </summary>
        public static readonly StyledProperty<string> VerificationButtonContentProperty =
            AvaloniaProperty.Register<VerificationTextBox, string>("VerificationButtonContent");

        /// <summary>
        /// The template binds the fetch button's Command to this value, so while it is null,
        /// clicking the button runs no command.
        /// </summary>
        public static readonly StyledProperty<ICommand> FetchSMSCodeProperty =
            AvaloniaProperty.Register<VerificationTextBox, ICommand>("FetchSMSCode");

        public static readonly StyledProperty<Brush> VerificationButtonForegroundProperty =
            AvaloniaProperty.Register<VerificationTextBox, Brush>("VerificationButtonForeground");

        /// <summary>
        /// 验证码是否可以点击
        /// </summary>
        public bool VerificationButtonIsEnabled
        {
            get { return this.GetValue<bool>(VerificationButtonIsEnabledProperty); }
            set { this.SetValue<bool>(VerificationButtonIsEnabledProperty, value); }
        }

        /// <summary>
        /// 验证码名称
        /// </summary>
        public string VerificationButtonContent
        {
            get { return this.GetValue<string>(VerificationButtonContentProperty); }
            set { this.SetValue<string>(VerificationButtonContentProperty, value); }
        }

        /// <summary>
        /// 获取验证码的命令
        /// </summary>
        public ICommand FetchSMSCode
        {
            get { return this.GetValue<ICommand>(FetchSMSCodeProperty); }
            set { this.SetValue<ICommand>(FetchSMSCodeProperty, value); }
        }

        /// <summary>
        /// 验证码按钮上的字体颜色
        /// </summary>
        public Brush VerificationButtonForeground
        {
            get { return this.GetValue<Brush>(VerificationButtonForegroundProperty); }
            set { this.SetValue<Brush>(VerificationButtonForegroundProperty, value); }
        }

        public VerificationTextBox()
        {
            this.InitializeComponent();
        }

    }
}
