/*
 * Hosts a security grid declared in markup: construction loads the markup and looks the grid up by
 * name, and starting a refresh moves keyboard focus into the grid's table.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;

namespace DrabeTia.Page.Pages
{
    public  class HkPage : PrivotecControl
    {
        internal DrabeTia.Widgets.SecurityGridWidget SecurityDataGrid;

        public DrabeTia.Widgets.SecurityGridWidget SecurityGridWidget => SecurityDataGrid;

        public HkPage()
        {
            InitializeComponent();
        }

        public override void StartRefreshData()
        {
            // The field stays null if the name lookup found no grid, so the refresh then does
            // nothing.
            SecurityDataGrid?.SetTableFocus();
        }

        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            SecurityDataGrid = this.FindNameScope()?.Find<DrabeTia.Widgets.SecurityGridWidget>("SecurityDataGrid");
        }
    }
}
