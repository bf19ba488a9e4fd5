/*
 * Code-behind for a page that loads its XAML layout and caches the named SecurityGridWidget. It
 * moves keyboard focus into that grid each time the page is attached to the visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using DrabeTia.Widgets;
using DrabeTia.Glue;
using Avalonia.Styling;
using Avalonia.Media;
using DrabeTia.UI.Avalonia.App;
using DrabeTia.Resources;
using DrabeTia.Page.Factory;

namespace DrabeTia.Page.Pages
{
    public class UsaPage : UserControl
    {

        public SecurityGridWidget SecurityDataGrid { get; private set; }

        public UsaPage()
        {
            InitializeComponent();
            InitSecurityDataGrid();
            // Subscribing in the constructor makes focus apply on every attach, including after
            // the page is removed and added again.
            AttachedToVisualTree += UsaPageAttachedToVisualTree;
        }

        private void UsaPageAttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
        {
            // Null when the layout has no SecurityDataGrid control, in which case nothing is
            // focused.
            SecurityDataGrid?.SetTableFocus();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void InitSecurityDataGrid()
        {
            SecurityDataGrid = this.Find<SecurityGridWidget>("SecurityDataGrid");
        }

    }
}
