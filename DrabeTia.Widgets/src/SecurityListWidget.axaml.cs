/*
 * Loads the panel's XAML layout, then looks up its two named watch list boxes and keeps them as
 * fields that other code in the assembly can reach.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Data;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Glue;
using Avalonia.Threading;
using Avalonia.Media.Immutable;
using Avalonia.Controls.Templates;
using Avalonia.Rendering;

namespace DrabeTia.Widgets
{
    public class SecurityListWidget : PrivotecControl
    {
        internal WatchListBox OtherWatchListBox;
        internal WatchListBox SelfWatchListBox;

        public SecurityListWidget()
        {
            InitializeComponent();
           
        }

        /// <summary>
        /// With loadXaml false the layout is not loaded here, so the lookups only succeed if it was
        /// loaded before; if no name scope is found, both fields are left null.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            OtherWatchListBox = this.FindNameScope()?.Find<WatchListBox>("OtherWatchListBox");
            SelfWatchListBox = this.FindNameScope()?.Find<WatchListBox>("SelfWatchListBox");
        }
    }
}
