/*
 * Defines a label that loads its markup-defined content and styling when constructed.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Custom;
using Avalonia.Xaml.Interactivity;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class LoginLabel : Label
    {
        public LoginLabel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the XAML tied to this type at runtime, so values set in that markup are applied
        /// during construction.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
