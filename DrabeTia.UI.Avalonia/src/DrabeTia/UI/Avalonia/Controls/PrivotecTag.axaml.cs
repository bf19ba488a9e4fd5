/*
 * Radio button whose constructor loads its markup, replacing the default template with a bordered
 * content presenter.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class PrivotecTag : RadioButton
    {
        public PrivotecTag()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
