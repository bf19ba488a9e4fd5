/*
 * Builds a check box whose template, state colours and tick all come from its loaded XAML.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class LoginCheckBox: CheckBox 
{
    public LoginCheckBox()
    {
        this.InitializeComponent();
    }

}
