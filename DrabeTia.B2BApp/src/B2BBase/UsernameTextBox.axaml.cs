/*
 * A themed username text box whose drop-down menu of names is built once at initialization and
 * anchored below the box at a fixed 250 width. The Tail pointer handler opens that menu, but only
 * when it already holds items.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Layout;

namespace DrabeTia.B2BApp.B2BBase;

public class UsernameTextBox : TextBox
{
    private ContextMenu _usernamesDropMenu = null!;

    public UsernameTextBox()
    {
        InitializeComponent();
        // Runs after XAML loading, so this local null takes precedence over the ContextMenu the
        // style setter would otherwise apply.
        ContextMenu = null;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        Watermark = "请输入用户名";
        _usernamesDropMenu = MakeUserMenu();
    }

    private ContextMenu MakeUserMenu()
    {
        var contextMenu = new ContextMenu();
        contextMenu.Padding = Thickness.Parse("0 0 0 0");
        contextMenu.Width = 250;
        contextMenu.PlacementTarget = this;
        contextMenu.PlacementMode = PlacementMode.Bottom;
        return contextMenu;
    }

    private void Tail_PointerPressed(object sender, PointerPressedEventArgs e)
    {
        // Opening is skipped while the menu is empty, so an empty list never shows a blank popup.
        if (_usernamesDropMenu != null && _usernamesDropMenu.ItemCount > 0)
        {
            _usernamesDropMenu.Open(this);
        }
    }

    /// <summary>
    /// The drop-down lists the remembered user names; picking one closes it and puts the name in the box
    /// (closed first: the name's history rebuilds the list, which leaves the menu no item of its own to close it).
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == UserNamesProperty && _usernamesDropMenu != null)
        {
            var items = new List<MenuItem>();
            foreach (var name in UserNames ?? new List<string>())
            {
                var item = new MenuItem { Header = name };
                item.Click += (sender, e) => { _usernamesDropMenu.Close(); Text = name; };
                items.Add(item);
            }
            _usernamesDropMenu.ItemsSource = items;
        }
    }

    public static readonly StyledProperty<List<string>> UserNamesProperty = AvaloniaProperty.Register<UsernameTextBox, List<string>>("UserNames");

    public List<string> UserNames
    {
        get => GetValue<List<string>>(UserNamesProperty);
        set => SetValue(UserNamesProperty, value);
    }

    public static readonly StyledProperty<bool> DropMenuDisplayProperty = AvaloniaProperty.Register<UsernameTextBox, bool>("DropMenuDisplay", true);

    public bool DropMenuDisplay
    {
        get => GetValue<bool>(DropMenuDisplayProperty);
        set => SetValue(DropMenuDisplayProperty, value);
    }
}
