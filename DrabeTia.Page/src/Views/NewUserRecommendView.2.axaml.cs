/*
 * Window that fetches recommendations through its view model and opens as a dialog only when at
 * least one comes back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Page.ViewModels;
using DrabeTia.Util;
using System.Threading.Tasks;

namespace DrabeTia.Page.Views
{
    public class NewUserRecommendView : Window
    {
        public NewUserRecommendView()
        {
            AvaloniaXamlLoader.Load(this);
            this.InitScaling();
        }

        /// <summary>
        /// Hides rather than overrides the base method, so the check runs only when called through
        /// this type.
        /// </summary>
        public new async Task ShowDialog(Window owner) 
        {
            await (this.DataContext as NewUserRecommendViewModel).GetDataResult();
            var data = (this.DataContext as NewUserRecommendViewModel).Recommends;
            if (data == null || data.Count == 0)
                return;
            await base.ShowDialog(owner);
        }
    }
}
