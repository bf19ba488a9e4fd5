/*
 * Shows a drop-down of remembered user names under the control and lets the user pick or delete
 * one. ShowMenuCommand rebuilds a ContextMenu from UserNames on every run and opens it only when
 * the list has entries. Clicking an entry writes that name into Content, which the template binds
 * two-way to the text box. Each entry's close icon removes the name from UserNames and from
 * UserRecordHistory, then saves the history to UserHistoryPath.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using static Privotec.Sdk.UserDataService;
using ReactiveUI;

using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DrabeTia.UI.Avalonia.Controls;

public partial class UserNameTextBox : UserControl
{
    public UserNameTextBox()
    {
        InitializeComponent();
        ContextMenu usernameDropMenu = null;
        // The menu is rebuilt on each run, so names removed earlier no longer appear.
        ShowMenuCommand = ReactiveCommand.Create(() => 
        { 
            usernameDropMenu = MakeUserMenu();
            if (usernameDropMenu != null && UserNames.Count > 0)
            {
                usernameDropMenu.Open(this);
            }
        });
        // The menu is built here as well, so UserNames must already be non-null when the control
        // is attached, or the foreach in MakeUserMenu throws.
        this.AttachedToVisualTree += (sender, e) => 
        {
            usernameDropMenu = MakeUserMenu();
        };
    }
    public static readonly StyledProperty<List<string>> UserNamesProperty =
    AvaloniaProperty.Register<UserNameTextBox, List<string>>(nameof(UserNames));

    public static readonly StyledProperty<ICommand> ShowMenuCommandProperty =
      AvaloniaProperty.Register<UserNameTextBox, ICommand>(nameof(ShowMenuCommand));

    public List<string> UserNames
    {
        get => GetValue(UserNamesProperty);
        set => SetValue(UserNamesProperty, value);
    }

    public ICommand ShowMenuCommand
    {
        get => GetValue(ShowMenuCommandProperty);
        set => SetValue(ShowMenuCommandProperty, value);
    }
    /// <summary>
    /// Builds one MenuItem per name: a DockPanel header with the name docked left and a close icon
    /// docked right. Items are two pixels narrower than the control with one-pixel side margins, so
    /// a 208-wide control gives 206-wide items.
    /// </summary>
    private ContextMenu MakeUserMenu()
    {
        var menu = new ContextMenu()
        {
            PlacementTarget = this,
            Placement = PlacementMode.Bottom,
            Background = Brushes.White
            
            
        };
        System.Collections.Generic.List<MenuItem> menus = new();
        foreach (var username in UserNames)
        {
            var header = new DockPanel()
            {
                LastChildFill = false,
                Width = 220,
            };
            TextBlock textBlock = new TextBlock()
            {
                Text = username,
                Margin = new Thickness(30, 2, 0, 0),
            };
            header.Children.Add(textBlock);
            DockPanel.SetDock(textBlock, global::Avalonia.Controls.Dock.Left);
            var gmberClose = new PrivotecIcon()
            {
                IconGeometryKey = "DrawingGroup.CloseBtn",
                IconFill = Brush.Parse("#FFB4B6B8"),
                IconHoverFill = Brush.Parse("#FF63656C"),
                IconHoverBack = Brushes.Transparent
            };
            header.Children.Add(gmberClose);
            DockPanel.SetDock(gmberClose, global::Avalonia.Controls.Dock.Right);
            MenuItem menuItem = new MenuItem()
            {
                Header = header,
                Foreground = Brushes.Black,
                Width = Width - 2,
                Padding = new Thickness(5, 0, 0, 0),
                Margin = new Thickness(1, 0, 1, 0),                
            };

            // Focus and pointer hover set the same light-grey highlight, and leaving either one
            // resets the item to white.
            menuItem.GotFocus += (sender, e) => { menuItem.Background = Brush.Parse("#FFF0F0F0"); };
            menuItem.LostFocus += (sender, e) => { menuItem.Background = Brushes.White; };
            menuItem.PointerEntered += (sender, e) => { menuItem.Background = Brush.Parse("#FFF0F0F0"); };
            menuItem.PointerExited += (sender, e) => { menuItem.Background = Brushes.White; };

            menuItem.Click += (sender, e) =>
            {
                Content = username;
            };
            // The steps run in order: remove from the list, delete from the history, save, then
            // clear Content only if it matches the removed name. An exception is swallowed, so if
            // Save throws, Content keeps the name and the menu stays open.
            gmberClose.Click += (sender, e) =>
            {
                try
                {
                    UserNames.Remove(username);
                    UserRecordHistory.DeleteUser(username);
                    UserRecordHistory.Save(UserHistoryPath);
                    if (Content != null && Content.ToString() == username)
                    {
                        Content = "";
                    }
                    e.Handled = true;
                    menu.Close();
                }
                catch (System.Exception)
                {

                }
            };
            menus.Add(menuItem);
        }
        menu.ItemsSource = menus;
        return menu;
    }
}
