/*
 * Shows a securities grid bound to the view model's UsaSecurityGridViewModel and gives it keyboard
 * focus each time the page is attached to the visual tree, so returning to the page refocuses the
 * grid.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity; 
using Avalonia.VisualTree;
using DrabeTia.Widgets;


namespace DrabeTia.Page.Pages;

public partial class UsaPage : UserControl
{
    public SecurityGridWidget SecurityGridWidget => this.SecurityDataGrid;


    public UsaPage()
    {
        this.InitializeComponent();
        this.AttachedToVisualTree += this.UsaPageAttachedToVisualTree;
    }

    private void UsaPageAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        SecurityDataGrid?.SetTableFocus();
    }
}
