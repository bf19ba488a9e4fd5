/*
 * A trading history control whose content comes from its matching markup, loaded during
 * construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Privotec.Sdk;
using DrabeTia.Glue;
using ReactiveUI;
using System.Reactive.Linq;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class TradingHistory : PrivotecControl
    {
        public TradingHistory()
        {
            // Loads the markup here, so the control's content exists once construction finishes.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
