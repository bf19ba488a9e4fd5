/*
 * Dialog for renaming a board. ShowDialog stores a validity callback and a close callback and
 * fills the text box. Every key release re-runs validation, which shows an error and disables OK
 * when the name is empty or the callback rejects it. Enter and Escape go through a window hotkey
 * to the same OK and Cancel handlers as the buttons. Both handlers report the outcome, hide the
 * window and drop both callbacks, so the instance can be shown again with new ones.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using Privotec.Util;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 编辑板块名称
    /// </summary>
    public class EditBlock : Window, IHotKey
    {
        private readonly TextBox _input;
        private readonly TextBlock _inputLength;
        private readonly TextBlock _error;
        private readonly Button _okButton;

        /// <summary>
        /// 板块重命名时实时提示变更的名称是否重复
        /// </summary>
        private Func<string, bool> _nameValidFunc;

        /// <summary>
        /// Receives (true, entered text) on OK and (false, null) on cancel; it is cleared after
        /// each close.
        /// </summary>
        private Action<bool, string> _hideAction;

        public static readonly StyledProperty<int> LengthProperty =
            AvaloniaProperty.Register<EditBlock,int>(nameof(Length), 0);

        public int Length
        {
            get => GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }

        public EditBlock()
        {
            AvaloniaXamlLoader.Load(this);
            PlatformExtensions.InitScaling(this);

            DataContext = this;
            _okButton = this.FindControl<Button>("ok_button");
            _error = this.FindControl<TextBlock>("error_text");
            _input = this.FindControl<TextBox>("input_text");
            _inputLength = this.FindControl<TextBlock>("inputLength");
            _input.KeyUp += _input_KeyUp;
            // esc key :back
            this.RegisterWindowHotKey(new HotKeyEventHandler((object _, HotKeyEventArgs e) =>
            {
                if (e.Key == Key.Escape)
                {
                    CancelSelected(null, null);
                }
                else if (e.Key == Key.Enter && _okButton.IsEnabled)
                {
                    OkSelected(null, null);
                }
            }), new HotKeyRegisterPara(Key.Enter), new HotKeyRegisterPara(Key.Escape));

            this.FindControl<Image>("titleName").Source=Avalonia.Application.Current.GetBitmap();
        }
        public void ShowDialog(string name, Window parent, Func<string, bool> nameValid, Action<bool, string> hideOperation)
        {
            _nameValidFunc = nameValid;
            _hideAction = hideOperation;
            // The dialog opens before the text is set; validation then runs on the new text so the
            // error and OK state match the initial name.
            ShowDialog(parent);

            _input.Text = name;
            _inputLength.Text = "(" + (name?.Length ?? 0) + "/20)";
            _input_KeyUp(null, null);
            _input.Focus();
            // Puts the caret after the last character, e.g. index 5 for "Alpha".
            _input.CaretIndex = _input.Text?.Length ?? 0;
            InvalidateVisual();
        }

        private void _input_KeyUp(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(_input.Text))
            {
                _error.Text = "名称不能为空";
                _error.IsVisible = true;
                _okButton.IsEnabled = false;
            }
            else if (!IsRepeat(_input.Text))
            {
                _error.Text = "板块名称重复";
                _error.IsVisible = true;
                _okButton.IsEnabled = false;
            }
            else
            {
                _error.IsVisible = false;
                _okButton.IsEnabled = true;
            }

            // The counter shows the current length over 20, e.g. "(5/20)" for "Alpha" and "(0/20)"
            // for null text.
            _inputLength.Text = "(" + (_input.Text?.Length ?? 0) + "/20)";
        }

        private void CancelSelected(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            _hideAction(false, null);
            Hide();
            _hideAction = null;
            _nameValidFunc = null;
        }
        private void OkSelected(object sender, Avalonia.Interactivity.RoutedEventArgs args)
        {
            _hideAction?.Invoke(true, _input.Text);
            Hide();
            _hideAction = null;
            _nameValidFunc = null;
        }

        private bool IsRepeat(string name)
        {
            // True only when a callback is set and it accepts the name.
            return _nameValidFunc != null && _nameValidFunc(name);
        }
    }
}
