/*
 * A password field that masks input and toggles an on-screen keyboard: the pointer-press handler
 * creates the keyboard once against the desktop main window, then shows or hides it on each later
 * press.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;

namespace DrabeTia.B2BApp.B2BBase
{
    public class PasswordTextBox : TextBox
    {
        /// <summary>
        /// Created lazily on the first press and reused afterwards, so each box owns at most one
        /// keyboard.
        /// </summary>
        private SoftKeyboard _softKeyboard;
        public PasswordTextBox()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.ContextMenu = null;
            this.PasswordChar = '●';
            this.Watermark = "请输入密码";
        }

        /// <summary>
        /// 打开软键盘，如果软键盘打开则关闭
        /// </summary>
        private void Tail_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (_softKeyboard == null)
            {
                IClassicDesktopStyleApplicationLifetime mainLifeTime = Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

                _softKeyboard = new SoftKeyboard(mainLifeTime.MainWindow);
                // The offset uses the main window's size at creation time only.
                _softKeyboard.PixelOffset = new PixelPoint(
                    (int)mainLifeTime.MainWindow.Bounds.Width,
                    (int)mainLifeTime.MainWindow.Bounds.Height);

            }
            if (_softKeyboard.IsVisible)
            {
                _softKeyboard.Hide();
            }
            else
            {
                // InitUI runs before every show, not just after creation.
                _softKeyboard.InitUI();
                _softKeyboard.Show();
            }
        }
    }
}
