/*
 * A radio button whose template and state styles are loaded from its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class PageTag : RadioButton
{
    public PageTag()
    {
        // Loads the paired markup; without this call the styles and underline template are never
        // applied.
        InitializeComponent();
    }
}
