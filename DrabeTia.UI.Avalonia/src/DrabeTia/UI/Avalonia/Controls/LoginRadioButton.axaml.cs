/*
 * The constructor loads the paired XAML, which defines this control's styles and checked look.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class LoginRadioButton : RadioButton
{
    public LoginRadioButton()
    {
        InitializeComponent();
    }

}
