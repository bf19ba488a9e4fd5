/*
 * Code-behind for the recommendation dialog: ShowDialog first awaits the view model's data load,
 * then opens modally only when Recommends holds items; an empty or null list returns without ever
 * showing the window.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.ViewBase;

namespace DrabeTia.Page.Views;

public class NewUserRecommendView: WindowImplBase
{
    /// <summary>
    /// Looked up by name after loading XAML; the window root itself carries that name.
    /// </summary>
    internal Window root_window;

    public NewUserRecommendView()
    {
        InitializeComponent();
    }

    public async Task ShowDialog(Window owner)
    {
        await (this.DataContext as NewUserRecommendViewModel).GetDataResult();
        var models = (this.DataContext as NewUserRecommendViewModel).Recommends;
        if (models is null || models.Count == 0)
        {
            return;
        }
        await base.ShowDialog(owner);
    }

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        root_window = this.FindNameScope()?.Find<Window>("root_window");
    }
}
