/*
 * A user-name field control that exposes a list of remembered names and a command for its
 * drop-down. Running the command rebuilds the menu with MakeUserMenu. It then opens the menu on
 * this control only if a menu came back and the list has entries.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;

using DrabeTia.Glue;

using ReactiveUI;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class UserNameTextBox : UserControl
    {
        //包含用户名 
        public static readonly StyledProperty<List<string>> UserNamesProperty =
            AvaloniaProperty.Register<UserNameTextBox, List<string>>(nameof(UserNames), null);

        public List<string> UserNames
        {
            get => GetValue(UserNamesProperty);
            set => SetValue(UserNamesProperty, value);
        }

        //点击下拉框命令 
        public static readonly StyledProperty<ICommand> ShowMenuCommandProperty =
            AvaloniaProperty.Register<UserNameTextBox, ICommand>(nameof(ShowMenuCommand));

        public ICommand ShowMenuCommand
        {
            get => GetValue(ShowMenuCommandProperty);
            set => SetValue(ShowMenuCommandProperty, value);
        }

        public UserNameTextBox()
        {
            this.InitializeComponent();
            ContextMenu usernameDropMenu = null;
            // The menu is rebuilt on every run of the command rather than reusing the one made on
            // attach.
            ShowMenuCommand = ReactiveCommand.Create((() =>
            {
                usernameDropMenu = MakeUserMenu();
                if (usernameDropMenu != null && UserNames.Count > 0)
                {
                    usernameDropMenu.Open(this);
                }
            }));
            // Builds a first menu once the control is in the visual tree; the command replaces it
            // before each opening.
            this.AttachedToVisualTree += (sender, e) =>
                {
                    usernameDropMenu = MakeUserMenu();
                };
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
