/*
 * Extends the text box with a bindable username list, a drop-menu flag and a private context menu
 * placed below the box. The constructor loads the XAML, sets a watermark and builds that menu,
 * then removes the inherited ContextMenu. A pointer handler opens the private menu, but only when
 * it already holds items.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System.Collections.Generic;

namespace DrabeTia.B2BApp.B2BBase
{
    public class UsernameTextBox : TextBox
    {
        public List<string> UserNames
        {
            get { return GetValue(UserNamesProperty); }
            set
            {
                SetValue(UserNamesProperty, value);
            }
        }

        public bool DropMenuDisplay
        {
            get { return GetValue(DropMenuDisplayProperty); }
            set { SetValue(DropMenuDisplayProperty, value); }
        }


        /// <summary>
        /// Registered as styled properties so the list and flag can be bound or styled from markup;
        /// DropMenuDisplay defaults to true.
        /// </summary>
        public static readonly StyledProperty<List<string>> UserNamesProperty =
        AvaloniaProperty.Register<UsernameTextBox, List<string>>(nameof(UserNames));

      
        public static readonly StyledProperty<bool> DropMenuDisplayProperty =
           AvaloniaProperty.Register<UsernameTextBox, bool>(nameof(DropMenuDisplay) , true);



        private ContextMenu _usernamesDropMenu;


        public UsernameTextBox()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, so right-click shows no standard menu, while the
            // username menu stays held in _usernamesDropMenu.
            this.ContextMenu = null;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.Watermark = "请输入用户名";
            this._usernamesDropMenu = MakeUserMenu();
        }
         

        private ContextMenu MakeUserMenu()
        {
            ContextMenu menu = new ContextMenu()
            {
                Padding = Thickness.Parse("0 0 0 0"),
                Width=250,
                PlacementTarget=this,
                PlacementMode=PlacementMode.Bottom,
            };
            return menu;
        }

        private void Tail_PointerPressed(object sender, PointerPressedEventArgs e)
        {
            // The item count check keeps an empty menu closed.
            if (this._usernamesDropMenu != null && this._usernamesDropMenu.ItemCount > 0)
            {
                this._usernamesDropMenu.Open(this);
            }
        }
    }
}
