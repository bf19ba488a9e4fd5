/*
 * Table panel that draws rows through a data series supplied by a subclass, over two full-row
 * background series for the hovered and the selected row. Changes to Bounds, Items or ItemHeight
 * recompute how many rows fit and their stretched height in CalcuteItemInfo; bounds and item
 * changes then replot the data series and may fire the ReloadItems command with a row Count and a
 * signed Step. Pointer moves, clicks, the wheel and the Up, Down, PageUp and PageDown hot keys
 * move the row indices, and at the edges of the visible page they fire ReloadItems instead of
 * moving past it. Subclasses must set _dataSeries before the panel gets a size, items or pointer
 * input.
 */
using DrabeTia.UI.Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Utilities;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// 增强的表格展示控件
    /// 采用 DrawingContext 模式绘制
    /// </summary>
    public abstract class DrawingTablePanel<T> : Panel,IHotKey
    {
        /// <summary>
        /// 鼠标悬停的行背景视感
        /// </summary>
        private readonly TableItemBackgroundSeries _hoverSeries;
        /// <summary>
        /// 选择的行背景视感
        /// </summary>
        private readonly TableItemBackgroundSeries _selectSeries;
        /// <summary>
        /// 数据视感，绘制数据，由其子类维护
        /// </summary>
        protected BaseItemSeries<T> _dataSeries;

        /// <summary>
        /// 单行高度
        /// </summary>
        public double ActualItemHeight { get; private set; }

        /// <summary>
        /// 绑定的 DataSource
        /// </summary>
        public static readonly StyledProperty<IList<T>> ItemsProperty =
            AvaloniaProperty.Register<DrawingTablePanel<T>, IList<T>>(nameof(Items));

        public IList<T> Items
        {
            get => GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// 行高度
        /// </summary>
        public static readonly StyledProperty<double?> ItemHeightProperty =
            AvaloniaProperty.Register<DrawingTablePanel<T>, double?>(nameof(ItemHeight));

        /// <summary>
        /// Null, zero or a negative value makes CalcuteItemInfo fall back to the data series'
        /// measured auto height.
        /// </summary>
        public double? ItemHeight
        {
            get => GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        #region Command

        /// <summary>
        /// [向上翻页，向下翻页]的命令绑定
        /// </summary>
        public static readonly StyledProperty<ICommand> ReloadItemsProperty = AvaloniaProperty.Register<DrawingTablePanel<T>, ICommand>(nameof(ReloadItems));

        public ICommand ReloadItems
        {
            get => GetValue(ReloadItemsProperty);
            set => SetValue(ReloadItemsProperty, value);
        }

        #endregion Command

        #region Element

        /// <summary>
        /// 行计数
        /// </summary>
        private int _itemCount;

        /// <summary>
        /// Row under the pointer; starts at 0 and changes only when the pointer reaches a different
        /// row that holds data.
        /// </summary>
        private int _pointerIndex;
        /// <summary>
        /// Selected row within the visible page; -1 marks no selection, which DealWithHotKey does
        /// not plot.
        /// </summary>
        private int _selectIndex;
        #endregion Element

        /// <summary>
        /// 证券信息
        /// </summary>
        public static readonly StyledProperty<Security> SecurityProperty = AvaloniaProperty.Register<DrawingTablePanel<T>, Security>(nameof(Security));

        /// <summary>
        /// 证券信息
        /// </summary>
        public Security Security
        {
            get => GetValue(SecurityProperty);
            set => SetValue(SecurityProperty, value);
        }

        protected DrawingTablePanel()
        {
            _hoverSeries = new TableItemBackgroundSeries(this, Theme.Brushes[BrushKeys.T1]);
            _selectSeries = new TableItemBackgroundSeries(this, Theme.Brushes[BrushKeys.T2]);

            // Added first, so the hover and selection fills sit beneath any series a subclass adds
            // later through SetSeriesToTree.
            SetSeriesToTree(_hoverSeries);
            SetSeriesToTree(_selectSeries);

            SubscribePropertyChange();

            // A transparent background, unlike none, makes the whole panel hit-testable, so
            // pointer events arrive over empty rows too.
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// 订阅 属性更改
        /// </summary>
        private void SubscribePropertyChange()
        {
            //订阅视图大小发生变动
            BoundsProperty.Changed.Subscribe(arg =>
            {
                // The Changed observable belongs to the property and reports every instance, so
                // events from other panels are dropped here.
                if (arg.Sender != this)
                    return;
                // A zero height is skipped; it would give zero rows and nothing to plot.
                if (arg.NewValue.Value.Height > 0)
                {
                    CalcuteItemInfo(ItemHeight, arg.NewValue.Value.Height);
                    _dataSeries.Plot(Items, ActualItemHeight);

                    // Step is the loaded item count minus the rows that fit: 30 items in 20 rows
                    // gives 10, and growing to 25 rows with 20 items gives -5; a null or empty
                    // list gives 0.
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    {
                        Security=Security,
                        Items = Items,
                        Count = _itemCount,
                        Step = Items==null || Items.Count == 0? 0: Items.Count-_itemCount
                    });

                    // A selection below the new last row is dropped, e.g. row 14 after the page
                    // shrinks to 10 rows.
                    if (_selectIndex > _itemCount - 1)
                    {
                        _selectIndex = -1;
                        _selectSeries.Clear();
                    }
                }
            });

            //订阅数据源发生改变
            ItemsProperty.Changed.Subscribe(arg =>
            {
                // Same per-instance filter as the bounds subscription.
                if (arg.Sender != this)
                    return;
                // Before the first layout nothing is plotted; the bounds subscription plots the
                // current Items once a height arrives.
                if (Bounds.Height > 0)
                {
                    CalcuteItemInfo(ItemHeight, Bounds.Height);
                    _dataSeries.Plot(arg.NewValue.Value, ActualItemHeight);

                    // Difference between the new list length and the rows that fit, with a null
                    // list counted as exactly filling the page: 12 items in 20 rows gives -8 and
                    // fires a reload, while 20 items gives 0 and none.
                    var offset = (arg.NewValue.Value?.Count ?? _itemCount) - _itemCount;
                    if (offset != 0)
                    {
                        ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                        {
                            Security = Security,
                            Items = Items,
                            Count = _itemCount,
                            Step = offset
                        });
                    }
                }
            });

            //订阅行高发生改变
            ItemHeightProperty.Changed.Subscribe(arg =>
            {
                if (arg.Sender != this)
                    return;
                // Only the row metrics change here; the data series keeps its previous row height
                // until the next Plot from a bounds or items change.
                CalcuteItemInfo(arg.NewValue.Value, Bounds.Height);
            });

            // The four navigation keys all route to DealWithHotKey with the pressed key.
            this.RegisterControlHotKey(
                (sender, arg) =>
                {
                    DealWithHotKey(arg.Key);
                },
                new HotKeyRegisterPara(Key.Up),
                new HotKeyRegisterPara( Key.Down),
                new HotKeyRegisterPara(Key.PageDown),
                new HotKeyRegisterPara(Key.PageUp)
                );
        }

        /// <inheritdoc />
        protected override void OnPointerMoved(PointerEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                var index = GetPositionIndex(e);

                //当选择的行表 与当前光标的行的索引不同，才做一个移动悬停的操作
                if (index != _pointerIndex)
                {
                    //判断一下，数据行是否存在
                    if (_dataSeries.Items?.Count > index)
                    {
                        // The hover fill moves only when the pointer enters a new row that holds
                        // data, so motion within one row or below the last item does not redraw.
                        _hoverSeries.Plot(index, ActualItemHeight);
                        _pointerIndex = index;
                    }
                }
            }
            base.OnPointerMoved(e);
        }

        /// <inheritdoc />
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                var index = GetPositionIndex(e);

                //判断数据集对应的索引中，数据是否存在
                if (index < _dataSeries.Items?.Count)
                {
                    // Taking focus ties the selection to focus: OnLostFocus later clears both
                    // highlights.
                    Focus();
                    _selectIndex = index;
                    _selectSeries.Plot(_selectIndex, ActualItemHeight);
                }
            }
            base.OnPointerPressed(e);
        }

        /// <inheritdoc />
        protected override void OnPointerLeave(PointerEventArgs e)
        {
            _hoverSeries.Clear();
            base.OnPointerLeave(e);
        }

        /// <inheritdoc />
        protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
        {
            if (_dataSeries.Items != null && _dataSeries.Items.Count > 0)
            {
                // Delta.Y is truncated, so wheel deltas below 1 in size move nothing; a positive
                // delta lowers the index.
                var step = (int)e.Delta.Y;
                var value = _selectIndex - step;
                // Past the top: with row 0 selected and a delta of 1, value is -1, so the
                // selection stays at 0 and ReloadItems gets Step -1.
                if (value < 0)
                {
                    _selectIndex = 0;
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    {
                        Security = Security,
                        Items = Items,
                        Count = _itemCount,
                        Step = -step
                    });
                }
                else if (value > _itemCount - 1 && _itemCount == _dataSeries.Items?.Count)
                {
                    // Past the bottom of a full page: with 20 rows and 20 items, row 19 and a
                    // delta of -1 give value 20, so the selection stays at 19 and Step is 1; a
                    // partly filled page never reloads downward.
                    _selectIndex = _itemCount - 1;
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    {
                        Security = Security,
                        Items = Items,
                        Count = _itemCount,
                        Step = -step
                    });
                }
                else
                {
                    // Inside the page the selection is clamped to the last existing item, e.g.
                    // value 15 with 10 items gives 9.
                    _selectIndex = value > _dataSeries.Items?.Count - 1 ? _dataSeries.Items.Count - 1 : value;
                }

                _selectSeries.Plot(_selectIndex, ActualItemHeight);
            }

            base.OnPointerWheelChanged(e);
        }

        /// <summary>
        /// 把 series 加入可视树
        /// </summary>
        /// <param name="visual"></param>
        protected void SetSeriesToTree(Visual visual)
        {
            // Visual children are drawn as part of the panel; logical children also take the
            // panel's inherited styles and resources.
            VisualChildren.Add(visual);
            LogicalChildren.Add(visual);
        }

        /// <summary>
        /// 获取当前表格的位置索引
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private int GetPositionIndex(PointerEventArgs args)
        {
            var position = args.GetPosition(this);
            // Row from the pointer's vertical offset, truncated: y 47 with 20-pixel rows gives row
            // 2. The result may exceed the item count, so callers check it against the data.
            return (int)(position.Y / ActualItemHeight);
        }

        /// <inheritdoc />
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Both highlights vanish when focus leaves, but the stored indices are kept.
            _hoverSeries.Clear();
            _selectSeries.Clear();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// 计算行信息
        /// </summary>
        /// <param name="setHeight"></param>
        /// <param name="allHeight"></param>
        private void CalcuteItemInfo(double? setHeight, double allHeight)
        {
            // A null, zero or negative ItemHeight falls back to the series' measured height; null
            // compares false with <= 0, so the HasValue test covers it.
            var height = setHeight <= 0 || !setHeight.HasValue
                ? _dataSeries.GetAutoItemHeight()
                : setHeight.Value;
            // Rows that fit, rounded down: 205 pixels with 20-pixel rows gives 10.
            _itemCount = (int)(allHeight / height);
            if (_itemCount > 0)
            {
                // Rows are stretched to fill the panel exactly: 205 / 10 gives 20.5.
                ActualItemHeight = allHeight / _itemCount;
            }
            else
            {
                //表格最多显示一条数据，有可能控件大小丢块
                ActualItemHeight = height;
            }
        }

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="key"></param>
        private void DealWithHotKey(Key key)
        {
            // No key acts without data, PageUp and PageDown included.
            if (_dataSeries.Items == null || _dataSeries.Items.Count <= 0)
                return;

            switch (key)
            {
                case Key.Up:
                    // Up from the top row, or from -1 after a cleared selection, selects row 0 and
                    // asks for one earlier item with Step -1.
                    if (_selectIndex > 0)
                    {
                        _selectIndex -= 1;
                    }
                    else
                    {
                        _selectIndex = 0;
                        ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                        {
                            Security = Security,
                            Items = Items,
                            Count = _itemCount,
                            Step = -1
                        });
                    }
                    break;
                case Key.Down:
                    
                    // Reloading downward needs a full page, as with the wheel; with fewer items
                    // than rows Down stops at the last item.
                    if (_itemCount== _dataSeries.Items?.Count )
                    {
                        if (_selectIndex < _itemCount - 1)
                        {
                            _selectIndex += 1;
                        }
                        else
                        {
                            // At the last visible row the selection stays put and Step 1 asks for
                            // one more item.
                            _selectIndex = _itemCount - 1;
                            ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                            {
                                Security = Security,
                                Items = Items,
                                Count = _itemCount,
                                Step = 1
                            });
                        }
                    }
                    else
                    {
                        if (_selectIndex < _dataSeries.Items?.Count - 1)
                        {
                            _selectIndex += 1;
                        }
                    }
                    break;
                case Key.PageDown:
                    // Page keys shift by the whole row count, e.g. 20 or -20, without moving the
                    // selection.
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    {
                        Security = Security,
                        Items = Items,
                        Count = _itemCount,
                        Step = _itemCount
                    });
                    break;
                case Key.PageUp:
                    ReloadItems?.Execute(new ItemsReloadEventArgs<T>
                    {
                        Security = Security,
                        Items = Items,
                        Count = _itemCount,
                        Step = -_itemCount
                    });
                    break;
            }

            // Only indices inside the visible page are drawn; -1, or an index left beyond a shrunk
            // page, is not.
            if (_selectIndex >= 0 && _selectIndex < _itemCount)
            {
                _selectSeries.Plot(_selectIndex, ActualItemHeight);
            }
        }
    }
}
