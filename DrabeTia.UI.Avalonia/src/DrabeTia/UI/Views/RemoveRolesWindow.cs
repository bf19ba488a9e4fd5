/*
 * Window that builds its own RemoveRolesViewModel and makes it the DataContext before loading its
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
    public class RemoveRolesWindow : Window
    {
        /// <summary>
        /// Each window instance creates its own view model; nothing else supplies or replaces it.
        /// </summary>
        DrabeTia.UI.ViewModels.RemoveRolesViewModel ViewModel { get; } = new DrabeTia.UI.ViewModels.RemoveRolesViewModel();

        public RemoveRolesWindow()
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
