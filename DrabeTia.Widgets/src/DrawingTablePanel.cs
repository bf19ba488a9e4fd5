/*
 * Draws a table for a chosen security through a data series that a derived class supplies, with
 * two background layers for the hovered and the selected row stacked as child visuals. Changes to
 * Bounds, Items and ItemHeight recompute how many whole rows fit and how high each is drawn.
 * Resize and item changes replot the data and may pass the host an ItemsReloadEventArgs through
 * ReloadItems. Pointer, wheel and hot-key handlers move _selectIndex within the visible rows and
 * request a reload with a signed step when the selection would leave them.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Input;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.Serialization.Formatters;
using System.Security.AccessControl;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// Derived classes must assign _dataSeries before the panel gets a height or Items, because the
    /// change and input handlers dereference it without a null check.
    /// </summary>
    public abstract class DrawingTablePanel<T> : Avalonia.Controls.Panel,IHotKey
    {
        private readonly TableItemBackgroundSeries _hoverSeries;
        private readonly TableItemBackgroundSeries _selectSeries;
        protected BaseItemSeries<T> _dataSeries;
        /// <summary>
        /// Number of whole rows that fit the current height, recomputed by CalcuteItemInfo; it
        /// stays zero until the first layout.
        /// </summary>
        private int _itemCount=0;
        private int _pointerIndex;
        /// <summary>
        /// Selected row counted from the top of the visible rows; -1 means none, which a resize
        /// sets when the selection falls below the last row.
        /// </summary>
        private int _selectIndex;

        /// <summary>
        /// The available height spread evenly over _itemCount rows, so the rows fill the panel with
        /// no leftover gap.
        /// </summary>
        public double ActualItemHeight { get; private set; }
        public static readonly StyledProperty<IList<T>?> ItemsProperty =
            AvaloniaProperty.Register<Avalonia.Controls.Panel, IList<T>?>(
                nameof(Items));

        public IList<T>? Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly StyledProperty<double?> ItemHeightProperty =
            AvaloniaProperty.Register<Avalonia.Controls.Panel, double?>(
                nameof(ItemHeight));
        public double? ItemHeight
        {
            get => GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public static readonly StyledProperty<System.Windows.Input.ICommand?> ReloadItemsProperty =
            AvaloniaProperty.Register<Avalonia.Controls.Panel, System.Windows.Input.ICommand?>(
                nameof(ReloadItems));
        public System.Windows.Input.ICommand? ReloadItems
        {
            get => GetValue(ReloadItemsProperty);
            set => SetValue(ReloadItemsProperty, value);
        }

        public static readonly StyledProperty<Security?> SecurityProperty =
            AvaloniaProperty.Register<Avalonia.Controls.Panel, Security?>(
                nameof(Security));
        public Security? Security
        {
            get => GetValue(SecurityProperty);
            set => SetValue(SecurityProperty, value);
        }

        protected DrawingTablePanel()
        {
            _hoverSeries = new TableItemBackgroundSeries(this, PrivotecTheme.Brushes[BrushKeys.T1]);
            _selectSeries = new TableItemBackgroundSeries(this, PrivotecTheme.Brushes[BrushKeys.T2]);
            // These layers are added in the base constructor, before any visual a derived class
            // adds, so they are drawn beneath it.
            SetSeriesToTree(_hoverSeries);
            SetSeriesToTree(_selectSeries);
            SubscribePropertyChange();
            Background = Brushes.Transparent;
        }

        private void SubscribePropertyChange()
        {
            // The observables belong to this panel, so they do not keep it alive; each handler
            // still checks that the sender is this panel.
            this.GetPropertyChangedObservable(BoundsProperty).Select(a => (AvaloniaPropertyChangedEventArgs<Rect>)a).Subscribe(arg =>
            {
                if (arg.Sender == this && arg.NewValue.Value.Height > 0)
                {
                    // After a resize, the reported Step is the item count minus the rows that now
                    // fit: 12 items in 10 rows give Step 2, and no items give 0.
                    CalcuteItemInfo(ItemHeight,arg.NewValue.Value.Height);
                    _dataSeries.Plot(Items, ActualItemHeight);
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    { Security = Security, Items = Items, Count = _itemCount,
                        Step=Items!=null && Items.Count!=0?Items.Count-_itemCount:0 });
                    // A selection that now lies below the last fitting row is dropped rather than
                    // moved.
                    if (_selectIndex > _itemCount - 1)
                    {
                        _selectIndex = -1;
                        _selectSeries.Clear();
                    }
                }
            });

            this.GetPropertyChangedObservable(ItemsProperty).Select(a => (AvaloniaPropertyChangedEventArgs<IList<T>?>)a).Subscribe(arg =>
            {
                if (arg.Sender == this && Bounds.Height > 0)
                {
                    CalcuteItemInfo(ItemHeight, Bounds.Height);
                    _dataSeries.Plot(arg.NewValue.Value, ActualItemHeight);
                    // A null list counts as _itemCount and so gives step 0. For example, 8 new
                    // items with 10 rows give Step -2, and a reload is sent only when the list
                    // size differs from the row count.
                    int step = (arg.NewValue.Value?.Count??_itemCount) - _itemCount;
                    if (step!=0)
                    {
                        ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                        { Security = Security, Items = Items, Count = _itemCount, Step = step });
                    } 
                }
            });

            this.GetPropertyChangedObservable(ItemHeightProperty).Select(a => (AvaloniaPropertyChangedEventArgs<double?>)a).Subscribe(arg =>
            {
                if (arg.Sender == this)
                {
                    // A new row height only recomputes the layout values; nothing is replotted
                    // until the next bounds or Items change.
                    CalcuteItemInfo(arg.NewValue.Value, Bounds.Height);
                }
            });

            this.RegisterControlHotKey(
                (sender, arg) => DealWithHotKey(arg.Key),
                new HotKeyRegisterPara(Key.Up),
                new HotKeyRegisterPara(Key.Down), 
                new HotKeyRegisterPara(Key.PageDown),
                new HotKeyRegisterPara(Key.PageUp));
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                int index = GetPositionIndex(e);
                // The hover layer is redrawn only when the pointer enters a different row that
                // holds an item, so empty space below the last item keeps the old highlight.
                if (index != _pointerIndex && _dataSeries.Items?.Count>index)
                {
                    _hoverSeries.Plot(index, ActualItemHeight);
                    _pointerIndex = index;
                }
            }

            base.OnPointerMoved(e);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                int index = GetPositionIndex(e);
                if (index < _dataSeries.Items?.Count)
                {
                    Focus();
                    _selectIndex = index;
                    _selectSeries.Plot(_selectIndex, ActualItemHeight);
                }
            }
            base.OnPointerPressed(e);
        }

        protected override void OnPointerExited(PointerEventArgs e)
        {
            _hoverSeries.Clear();
            _pointerIndex = -1;
            base.OnPointerExited(e);
        }

        protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                // Delta.Y is truncated to whole rows and subtracted, so a positive delta moves up.
                // For example, selection 2 with delta 3 gives -1, which pins the selection to row
                // 0 and asks for Step -3.
                int step = (int)e.Delta.Y;
                int index = _selectIndex - step;
                if (index < 0)
                {
                    _selectIndex = 0;
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    { Security = Security, Items = Items, Count = _itemCount, Step = -step });
                }
                else if (index > _itemCount - 1 && _itemCount == _dataSeries.Items?.Count)
                {
                    // Scrolling below the last row of a full table keeps the last row selected and
                    // reverses the delta for Step, so a delta of -2 asks for 2.
                    _selectIndex = _itemCount - 1;
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    { Security = Security, Items = Items, Count = _itemCount, Step = -step });
                }
                else
                {
                    // When there are fewer items than rows, the selection stops at the last item
                    // instead of requesting more.
                    if (index > _dataSeries.Items?.Count - 1)
                    {
                        _selectIndex = _dataSeries.Items.Count - 1;
                    }
                    else
                    {
                        _selectIndex = index;
                    }
                }
                _selectSeries.Plot(_selectIndex, ActualItemHeight);

            }
            base.OnPointerWheelChanged(e);
        }

        protected void SetSeriesToTree(Visual visual)
        {
            VisualChildren.Add(visual);
            LogicalChildren.Add(visual);
        }

        private int GetPositionIndex(PointerEventArgs args)
        {
            // Truncating Y divided by the row height maps, for example, Y 45 with 20.5-pixel rows
            // to row 2.
            return (int)(args.GetPosition(this).Y / ActualItemHeight);
        }

        /// <summary>
        /// Losing focus removes both highlights but keeps _selectIndex, so the next key press
        /// continues from the old row.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            _hoverSeries.Clear();
            _selectSeries.Clear();
            base.OnLostFocus(e);
        }

        private void CalcuteItemInfo(double? setHeight,double allHeight)
        {
            double itemHeight;
            // A missing or non-positive ItemHeight falls back to the data series' own row height.
            if (setHeight == null || setHeight <= 0)
            {
                itemHeight= _dataSeries.GetAutoItemHeight();
            }
            else
            {
                itemHeight = setHeight.Value;
            }
            // For example, 205 pixels with 20-pixel rows fit 10 rows, each drawn 20.5 high; a
            // panel shorter than one row keeps the nominal height and gets zero rows.
            _itemCount = (int)(allHeight / itemHeight);
            if (_itemCount > 0)
            {
                ActualItemHeight = allHeight / _itemCount;
            }
            else
            {
                ActualItemHeight = itemHeight; 
            }
        }

        private void DealWithHotKey(Key key)
        {
            if(_dataSeries.Items==null || _dataSeries.Items.Count <= 0)return;
            switch (key)
            {
                // Up at the top, or with no selection (-1), selects row 0 and asks for the
                // previous item with Step -1.
                case Key.Up:
                    if (_selectIndex > 0)
                    {
                        _selectIndex--;
                    }
                    else
                    {
                        _selectIndex = 0;
                        ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                        { Security = Security, Items = Items, Count =_itemCount, Step =- 1 });
                    }
                    break;

                case Key.Down:
                    // Only a full table scrolls: Down on the last row requests Step 1, while with
                    // fewer items than rows the selection just stops at the last item.
                    if (_itemCount == _dataSeries.Items?.Count)
                    {
                        if (_selectIndex < _itemCount - 1)
                        {
                            _selectIndex++;
                        }
                        else
                        {
                            _selectIndex = _itemCount - 1;
                            ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                            { Security = Security, Items = Items, Count = _itemCount, Step = 1 });
                        }
                    }
                    else if(_selectIndex<_dataSeries.Items?.Count-1)
                    {
                        _selectIndex++;
                    }
                    break;

                // Page keys leave the selection in place and ask for a whole page, with Step equal
                // to the signed row count.
                case Key.PageDown:
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    { Security = Security, Items = Items, Count = _itemCount, Step =_itemCount });
                    break;

                case Key.PageUp:
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    { Security = Security, Items = Items, Count= _itemCount, Step = -_itemCount });
                    break;
                default: break;
            }

            // A selection outside the visible rows, such as -1, is not drawn.
            if (_selectIndex >= 0 && _selectIndex < _itemCount)
            {
                _selectSeries.Plot(_selectIndex, ActualItemHeight);
            }
        }
    }
}
