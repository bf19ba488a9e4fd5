/*
 * Shows a naming dialog, checks the typed name again after every key release, and reports the
 * outcome once through a caller-supplied callback. ShowDialog stores the validity predicate and
 * the callback, opens the window over the parent, then fills in the text, the counter and the
 * caret. The key handler updates the error hint, the counter and whether OK is enabled. OK and
 * Cancel, whether from a button, the close icon, Enter or Escape, call the callback, hide the
 * window and clear both delegates.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.ViewBase;
using Privotec.Util;
namespace DrabeTia.Widgets;

public partial class EditBlock : WindowImplBase, IHotKey
{
    public static readonly StyledProperty<int> LengthProperty =
        AvaloniaProperty.Register<EditBlock, int>(nameof(Length));
    public int Length
    {
        get => GetValue(LengthProperty);
        set => SetValue(LengthProperty, value);
    }
    
    private readonly TextBox _input;
    private readonly TextBlock _inputLength;
    private readonly TextBlock _error;
    private readonly Button _okButton;
    private Func<string, bool> _nameValidFunc;
    private Action<bool, string> _hideAction;

    public EditBlock()
    {
        InitializeComponent();
        // Setting DataContext to the window itself lets the title bar's Title binding read this
        // window's Title.
        DataContext = this;
        _okButton = this.FindControl<Button>("ok_button");
        _error = this.FindControl<TextBlock>("error_text");
        _input = this.FindControl<TextBox>("input_text");
        _inputLength = this.FindControl<TextBlock>("inputLength");
        // Validation runs on KeyUp; ShowDialog runs the same check after setting the text in code,
        // so the hint and the OK state match the seeded name.
        _input.KeyUp += _input_KeyUp;

        //快捷键
        this.RegisterWindowHotKey(
            (_, e) =>
            {
                if (e.Key == Key.Escape)
                    CancelSelected(null, null);
                else if (e.Key == Key.Enter && _okButton.IsEnabled)
                    OkSelected(null, null);
            },
            new HotKeyRegisterPara(Key.Enter),
            new HotKeyRegisterPara(Key.Escape));
        titleName.Source = Application.Current.GetBitmap();
    }
    
    #region interface

    public void ShowDialog(string name, Window parent, Func<string,bool> nameValid, Action<bool, string> hideOperation)
    {
        _nameValidFunc = nameValid;
        _hideAction = hideOperation;
        ShowDialog(parent);
        _input.Text = name;
        _input_KeyUp(null, null);
        // The counter reflects the seeded name, e.g. "abc" gives "(3/20)"; null gives "(0/20)".
        _inputLength.Text = "(" + (name?.Length ?? 0) + "/20)";
        _input.Focus();
        // Puts the caret after the last character, e.g. index 3 for "abc".
        _input.CaretIndex = _input.Text?.Length ?? default;
        InvalidateVisual();
    }
    
    

    #endregion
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
            // The predicate returns true for an acceptable name, so false shows the duplicate-name
            // hint.
            _error.Text = "板块名称重复";
            _error.IsVisible = true;
            _okButton.IsEnabled = false;
        }
        else
        {
            _error.IsVisible = false;
            _okButton.IsEnabled = true;
        }
        _inputLength.Text = "(" + (_input.Text?.Length ?? 0) + "/20)";
    }

    #region pravite
    
    /// <summary>
    /// 取消
    /// </summary>
    private void CancelSelected(object sender,RoutedEventArgs e)
    {
        // Expects the callback stored by ShowDialog, since this call is not null-guarded.
        _hideAction(false, null);
        Hide();
        // Clearing both delegates means the next use must go through ShowDialog again.
        _hideAction = null;
        _nameValidFunc = null;
    }
    /// <summary>
    /// 确定
    /// </summary>
    private void OkSelected(object sender,RoutedEventArgs args)
    {
        _hideAction?.Invoke(true, _input.Text);
        Hide();
        _hideAction = null;
        _nameValidFunc = null;
    }

    private bool IsRepeat(string name)
    {
        if (_nameValidFunc != null)
            return _nameValidFunc(name);
        // Without a predicate every non-empty name fails, keeping OK disabled.
        return false;
    }
    #endregion
}
