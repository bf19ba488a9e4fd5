/*
 * Defines LoginProgressBar, a ProgressBar subclass whose look comes from its XAML, which the
 * constructor loads through AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DrabeTia.B2BApp.B2BBase;

public class LoginProgressBar : ProgressBar
{
    public LoginProgressBar()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);

    }
}
