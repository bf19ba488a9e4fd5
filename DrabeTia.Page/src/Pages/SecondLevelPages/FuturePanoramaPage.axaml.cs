/*
 * Builds the futures overview page by loading its XAML layout when constructed.
 */
using Avalonia.Markup.Xaml;

namespace DrabeTia.Page.Pages.SecondLevelPages;

public class FuturePanoramaPage : DrabeTia.UI.Avalonia.Controls.PrivotecControl
{
    public FuturePanoramaPage()
    {
        InitializeComponent(true);
    }
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
