/*
 * Code-behind for a user control whose content comes entirely from its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls.Base
{
    public partial class GenericButton : UserControl
    {
        public GenericButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads that XAML into this instance; the constructor calls it.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
