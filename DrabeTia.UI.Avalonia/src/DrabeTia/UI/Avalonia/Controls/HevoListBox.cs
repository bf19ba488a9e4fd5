/*
 * A list box that, when IfScrollToLastItem is true, scrolls the last item into view after the
 * Items collection changes or ItemsSource is replaced.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace DrabeTia.UI.Avalonia.Controls
{
    /// <summary>
    /// 具有自动滚动至最后一项的列表框。
    /// </summary>
    public class HevoListBox : ListBox
    {
        /// <summary>
        /// Defaults to false, so auto-scrolling stays off unless enabled; the value is not
        /// inherited from parent controls.
        /// </summary>
        public static readonly StyledProperty<bool> IfScrollToLastItemProperty =
            AvaloniaProperty.Register<HevoListBox, bool>(nameof(IfScrollToLastItem), defaultValue: false, inherits: false,
            defaultBindingMode: BindingMode.OneWay);

        public bool IfScrollToLastItem
        {
            get => GetValue(IfScrollToLastItemProperty);
            set => SetValue(IfScrollToLastItemProperty, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Other property changes, including turning IfScrollToLastItem on, cause no scroll.
            if (e.Property != ItemsSourceProperty) return;

            if(IfScrollToLastItem && this.ItemCount > 0)
            {
                this.ScrollIntoView(this.ItemCount - 1);
            }
        }

        public HevoListBox() => Items.CollectionChanged += ItemsCollectionChanged;

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // ItemCount - 1 is the last index, so 5 items scroll to index 4; the count check
            // avoids asking for index -1 on an empty list.
            if (IfScrollToLastItem && this.ItemCount > 0)
            {
                this.ScrollIntoView(this.ItemCount - 1);
            }
        }
    }
}
