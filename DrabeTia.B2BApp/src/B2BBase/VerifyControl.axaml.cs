/*
 * Provides a verification field with two modes: a visible four-digit random code that the user
 * types back, or a masked password with a checkbox that substitutes a fixed placeholder. Setting
 * VerifyTypeMode reconfigures the input box, code label and checkbox together. A fresh code is
 * drawn when the control attaches to the visual tree, when the code label is clicked, and whenever
 * the input box is cleared.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace DrabeTia.B2BApp.B2BBase;

public class VerifyControl : UserControl
{
    private VerifyType _verifyTypeMode = VerifyType.LocalAuthCode;
    public VerifyType VerifyTypeMode
    {
        get { return _verifyTypeMode; }
        // The mode is reapplied on every assignment, even when the value is unchanged, so
        // assigning the same mode still resets the input text.
        set { 
            _verifyTypeMode = value;
            VerifyTypeModeChanged(_verifyTypeMode);
        }
    }

    private readonly TextBlock _numberTextBlock;
    private readonly CheckBox _defaultCheckBox;
    private IDisposable? _textChangedSubscription;

    public readonly TextBox InputTextBox, SllInputTextBox;

    public VerifyControl()
    {
        InitializeComponent();
        InputTextBox = this.Get<TextBox>("InputTextBox");
        InputTextBox.ContextMenu = null;
        _numberTextBlock = this.Get<TextBlock>("NumberTextBlock");
        _defaultCheckBox = this.Get<CheckBox>("DefaultCheckBox");
        AttachedToVisualTree += (sender, e) =>
        {
            _textChangedSubscription ??= TextBox.TextProperty.Changed.Subscribe(VerifyTextPropertyChanged);
            RefershTargetVerifyText();
        };
        DetachedFromVisualTree += (sender, e) =>
        {
            _textChangedSubscription?.Dispose();
            _textChangedSubscription = null;
        };

        // This subscribes to the class-wide Text property change stream, which reports changes
        // from every TextBox, so the handler must filter by sender.
        _textChangedSubscription = TextBox.TextProperty.Changed.Subscribe(VerifyTextPropertyChanged);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void NumberTextBlock_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        RefershTargetVerifyText();
        // Marking the event handled keeps the click from reaching parent controls.
        e.Handled = true;
    }

    private void DefaultCheckBox_Checked(object? sender, RoutedEventArgs e)
    {
        InputTextBox.Text = "******";
        InputTextBox.IsEnabled = false;
    }

    private void DefaultCheckBox_UnChecked(object? sender, RoutedEventArgs e)
    {
        InputTextBox.Text = string.Empty;
        InputTextBox.IsEnabled = true;
    }

    private void VerifyTextPropertyChanged(AvaloniaPropertyChangedEventArgs<string> args)
    {
        if (args.Sender != InputTextBox)
        {
            return;
        }

        // An empty input, whether cleared by the user or by a mode switch, draws a new code, so a
        // stale code is never paired with fresh input.
        if (string.IsNullOrEmpty(args.NewValue.Value))
        {
            RefershTargetVerifyText();
        }
    }

    private void RefershTargetVerifyText()
    {

        var ran = GetRandomNumber();
        _numberTextBlock.Text = ran;
    }

    private string GetRandomNumber()
    {
        var randomNumber = new Random();
        // The upper bound is exclusive, so the result is always four digits, from 1000 to 9999.
        var ran = randomNumber.Next(1000, 10000).ToString();
        return ran;
    }

    private void VerifyTypeModeChanged(VerifyType verifyType)
    {
        switch (verifyType)
        {
            case VerifyType.LocalAuthCode:
                InputTextBox.Text = string.Empty;
                InputTextBox.IsEnabled = true;
                // A null password character turns masking off, so the typed code shows as plain
                // text.
                InputTextBox.PasswordChar = '\0';
                InputTextBox.FontSize = 14;
                _numberTextBlock.IsVisible = true;
                _defaultCheckBox.IsVisible = false;
                break;
            case VerifyType.SSLEncryption:
                InputTextBox.PasswordChar = '●';
                InputTextBox.FontSize = 10;
                // IsChecked is nullable. Only an explicit true locks the box with the placeholder;
                // both null and false leave it editable and empty.
                if (_defaultCheckBox.IsChecked != null && (bool)_defaultCheckBox.IsChecked)
                {
                    InputTextBox.IsEnabled = false;
                    InputTextBox.Text = "******";
                } 
                else
                {
                    InputTextBox.IsEnabled = true;
                    InputTextBox.Text = string.Empty;
                }              
                _numberTextBlock.IsVisible = false;
                _defaultCheckBox.IsVisible = true;
                break;
            default:
                break;
        }
    }
}
