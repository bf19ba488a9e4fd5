/*
 * Code-behind that loads the password control's markup, which holds its style and template, on
 * construction.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class PasswordTextBox : UserControl
{
    public PasswordTextBox()
    {
        this.InitializeComponent();
    }

}
