/*
 * Code-behind for a Styles collection whose entries come from its paired XAML markup.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Data.Converters;

namespace DrabeTia.UI.Avalonia.Theme.ColorSchemes
{
    public partial class Default : global::Avalonia.Styling.Styles
    {
        public Default()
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
