/*
 * A list box that ignores all key presses and, by default, focuses itself whenever its items
 * source changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class NoneKeyListBox : ListBox
    {
        protected override Type StyleKeyOverride => typeof(ListBox);

        public event Action UpPageHandler;

        public event Action DownPageHandler;

        /// <summary>
        /// Defaults to true, so focusing on item changes is on unless a caller turns it off.
        /// </summary>
        public static readonly StyledProperty<bool> IsItemsChangedGetFocusProperty = AvaloniaProperty.Register<NoneKeyListBox, bool>(nameof(IsItemsChangedGetFocus), true);

        public bool IsItemsChangedGetFocus
        {
            get => GetValue(IsItemsChangedGetFocusProperty);
            set => SetValue(IsItemsChangedGetFocusProperty, value);
        }

        /// <summary>
        /// Empty and not calling base, so arrow keys and other key navigation never change the
        /// selection.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            // Matches any property whose name contains ItemsSource; focus is taken before the base
            // handling runs.
            if (change.Property.Name.Contains("ItemsSource") && IsItemsChangedGetFocus)
            {
                if (change.Sender is Control control)
                {
                    control?.Focus();
                }
            }

            base.OnPropertyChanged(change);
        }
    }
}
