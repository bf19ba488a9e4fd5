/*
 * Keeps a growing list scrolled to its newest item while IfScrollToLastItem is true, and lets
 * wheel and key input switch that following off and back on. The owner supplies the callbacks:
 * Freeze when items change while following is off, UnFreeze when following resumes, and
 * UpdateItems when the user reaches the top.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class PrivotecListBox : ListBox
    {
        public static readonly StyledProperty<bool> IfScrollToLastItemProperty =
            AvaloniaProperty.Register<PrivotecListBox, bool>(nameof(IfScrollToLastItem));

        public PrivotecListBox()
        {
            ItemsPanel = new FuncTemplate<IPanel>(() => new PrivotecVirtualizingStackPanel());
        }

        /// <summary>
        /// Callbacks set by the owner, each skipped when null. UpdateItems gets a count: 1 for a
        /// wheel turn or Up at the top, the viewport height for PageUp.
        /// </summary>
        public Action? Freeze { get; set; }
        public Action? UnFreeze { get; set; }
        public Action<int>? UpdateItems { get; set; }

        /// <summary>
        /// Any wheel turn first stops following. A downward turn (negative Y) that ends at the
        /// bottom turns it back on. An upward turn at the very top asks for one earlier entry.
        /// </summary>
        private void PrivotecListBoxPointerWheelChanged(object sender, PointerWheelEventArgs e)
        {
            IfScrollToLastItem = false;
            if (sender is IScrollable scrollable)
                if (e.Delta.Y < 0)
                {
                    // The bottom test allows one unit of slack: offset 90, viewport 10 and extent
                    // 100 give 100 >= 99.
                    if (scrollable.Offset.Length + scrollable.Viewport.Height >= scrollable.Extent.Height - 1)
                    {
                        IfScrollToLastItem = true;
                        UnFreeze?.Invoke();
                    }
                }
                else if (e.Delta.Y > 0)
                {
                    if (scrollable.Offset.Length < 1) UpdateItems?.Invoke(1);
                }
        }

        public bool IfScrollToLastItem
        {
            get => GetValue(IfScrollToLastItemProperty);
            set => SetValue(IfScrollToLastItemProperty, value);
        }

        protected override void ItemsChanged(AvaloniaPropertyChangedEventArgs e)
        {
            base.ItemsChanged(e);
            UnFreeze?.Invoke();
            EnableScrollToLast();
        }

        /// <summary>
        /// While following, each change scrolls to the last item. Otherwise any change not starting
        /// at index 0 calls Freeze, so prepending at index 0 does not freeze, but an append, or a
        /// removal (new index -1), does.
        /// </summary>
        protected override void ItemsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.ItemsCollectionChanged(sender, e);
            if (ItemCount > 0)
            {
                if (IfScrollToLastItem)
                    ScrollIntoView(ItemCount - 1);
                else
                    if (e.NewStartingIndex != 0)
                    {
                    Freeze?.Invoke();
                }
            }
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            Presenter.PointerWheelChanged += PrivotecListBoxPointerWheelChanged;
        }

        /// <summary>
        /// Home and End return before the base handler, so they neither move the selection nor
        /// change following.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Home || e.Key == Key.End)
                return;
            var scroll = Presenter as IScrollable;
            // This pass runs before the base moves the selection.
            switch (e.Key)
            {
                case Key.PageUp:
                    if (scroll.Offset.Length < scroll.Viewport.Height)
                        UpdateItems?.Invoke((int)scroll.Viewport.Height);
                    break;
                case Key.Up:
                    if (scroll.Offset.Length < 1)
                        UpdateItems?.Invoke(1);
                    break;
            }

            base.OnKeyDown(e);

            // This pass reads the selection after the base has moved it. Down or PageDown onto the
            // last item, for example index 49 of 50, resumes following.
            switch (e.Key)
            {
                case Key.PageUp:
                    IfScrollToLastItem = false;
                    break;
                case Key.Up:
                    if (IfScrollToLastItem && scroll.Offset.Length == SelectedIndex) IfScrollToLastItem = false;
                    break;
                case Key.PageDown:
                case Key.Down:
                    if (!IfScrollToLastItem && ItemCount == SelectedIndex + 1)
                    {
                        IfScrollToLastItem = true;
                        UnFreeze?.Invoke();
                    }

                    break;
            }
        }

        private void PresenterKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            IfScrollToLastItem = false;
        }

        /// <summary>
        /// Scrolling before every base render keeps the last item in view while following.
        /// </summary>
        public override void Render(global::Avalonia.Media.DrawingContext context)
        {
            if (ItemCount > 0 && IfScrollToLastItem)
            {
                ScrollIntoView(ItemCount - 1);
            }


            base.Render(context);
        }

        /// <summary>
        /// Resumes following and is also called whenever the items source is replaced.
        /// </summary>
        public void EnableScrollToLast()
        {
            IfScrollToLastItem = true;
            if (ItemCount > 0) ScrollIntoView(ItemCount - 1);
        }
    }
}
