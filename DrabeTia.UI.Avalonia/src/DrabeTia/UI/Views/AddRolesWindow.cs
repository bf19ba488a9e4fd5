/*
 * Window that builds its own AddRolesViewModel and makes it the DataContext before loading its
 * XAML, so the markup's bindings point at that view model.
 */
using Avalonia;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using ReactiveUI;

using Privotec.Glue.DTO;

namespace DrabeTia.UI.Views
{
    public class AddRolesWindow : Window
    {
        /// <summary>
        /// Each window instance creates its own view model; nothing else supplies or replaces it.
        /// </summary>
        DrabeTia.UI.ViewModels.AddRolesViewModel ViewModel { get; } = new DrabeTia.UI.ViewModels.AddRolesViewModel();

        public AddRolesWindow()
        {
            DataContext = ViewModel;

            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
