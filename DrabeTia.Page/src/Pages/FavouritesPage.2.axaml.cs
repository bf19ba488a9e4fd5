/*
 * Holds the controls named in the page's XAML, looked up by name after loading, and an AddSecurity
 * handler that opens the same security selector as the add-security button.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using DrabeTia.Glue;
using DrabeTia.Glue.SelfBlock;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using DrabeTia.Widgets;

namespace DrabeTia.Page.Pages
{
    public partial class FavouritesPage
    {
        internal PrivotecItemsControl blocks_panel;

        internal BlockComboRadio combo_blocks;

        internal Border manager_panel;

        internal PrivotecIcon add_button;

        internal PrivotecIcon manager_button;

        internal FavouriteSecurityGridWidget SecurityDataGrid;

        internal BlockSecurityGridWidget BlockSecurityDataGrid;

        internal PrivotecIcon add_security_button;

        /// <summary>
        /// With loadXaml false, the XAML load is skipped and the named controls are only looked up.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            blocks_panel = this.FindControl<PrivotecItemsControl>("blocks_panel");
            combo_blocks = this.FindControl<BlockComboRadio>("combo_blocks");
            manager_panel = this.FindControl<Border>("manager_panel");
            add_button = this.FindControl<PrivotecIcon>("add_button");
            manager_button = this.FindControl<PrivotecIcon>("manager_button");
            SecurityDataGrid = this.FindControl<FavouriteSecurityGridWidget>("SecurityDataGrid");
            BlockSecurityDataGrid = this.FindControl<BlockSecurityGridWidget>("BlockSecurityDataGrid");
            add_security_button = this.FindControl<PrivotecIcon>("add_security_button");
        }

        /// <summary>
        /// The parameter is ignored; the selector always opens for the view model's current block.
        /// </summary>
        private void AddSecurity(object parameter)
        {
            _addSecurityButton_Click(null, null);
        }
    }
}
