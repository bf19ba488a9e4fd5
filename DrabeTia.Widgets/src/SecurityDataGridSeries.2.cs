/*
 * Extends the Avalonia DataGrid for lists of securities. The sort field, the sort order and the
 * displayed fields are kept as styled properties, and header button clicks toggle the sort state
 * and raise SortedChangedHandle. Row double-clicks and selection changes are reported as the row's
 * Security. Horizontal scrolling, column-width changes and header pointer moves go through
 * RefreshWithoutLagging.ExecuteLatest, whose callbacks dispatch to the UI thread at Send priority;
 * for scrolling they recompute ActiveField, the fields that fall inside the scrollbar viewport.
 * Template parts are looked up in OnApplyTemplate, and separate static helpers split the visible
 * height into whole rows with a DPI-aware pixel remainder.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Converters;
using DrabeTia.Widgets;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// <see cref="SecurityDataGridSeries"/>
    /// <para> Represents security datagrid</para>
    /// </summary>
    public partial class SecurityDataGridSeries : DataGrid, IStyleable
    {
        #region 常量
        /// <summary>
        /// 水平滚动条控件名
        /// </summary>
        private const string Horizontal_Scrollbar_Name = "PART_HorizontalScrollbar";

        /// <summary>
        /// 水平滚动条的往上按钮控件名
        /// </summary>
        private const string Horizontal_ScrollBar_UpButton = "PART_LineUpButton";

        /// <summary>
        /// 水平滚动条的往下按钮控件名
        /// </summary>
        private const string Horizontal_ScrollBar_DownButton = "PART_LineDownButton";

        /// <summary>
        /// Template part name resolved in OnApplyTemplate; the presenter found under it holds the
        /// DataGridRow children that RowPixelOffset resizes.
        /// </summary>
        private const string RowsPresenter_Name = "PART_RowsPresenter";
        #endregion

        #region 字段
        /// <summary>
        /// Null until OnApplyTemplate runs, so RowPixelOffset can only be used after the template
        /// has been applied.
        /// </summary>
        private DataGridRowsPresenter _dataGridRowsPresenter;
        /// <summary>
        /// ActiveField and GetRowActiveHeight take their fallback branches while this is null, and
        /// both button properties return null.
        /// </summary>
        private ScrollBar _dataGridHorizontalScrollBar;
        private Button _horizontalScrollBarUpButton;
        private Button _horizontalScrollBarDownButton;
        /// <summary>
        /// Stored by InitUI as the same list instance as DisplayQuoteFields. ActiveField reads it
        /// in column order and treats its first FrozenColumnCount entries as the frozen columns.
        /// </summary>
        private List<DataField> _displayFields;

        /// <summary>
        /// 是否需要水平滚动条
        /// </summary>
        private bool _isNeedHorizontalScrollBar = false;
        #endregion

        #region 属性

        /// <summary>
        /// Returning typeof(DataGrid) makes Avalonia apply the base DataGrid style and template to
        /// this subclass, which is why the PART_ names used here can be resolved.
        /// </summary>
        Type IStyleable.StyleKey { get { return typeof(DataGrid); } }

        /// <summary>
        /// 自定义尺寸变化属性
        /// </summary>
        private static readonly StyledProperty<Avalonia.Rect> SizeChangedProperty = AvaloniaProperty.Register<DataGridSeries, Avalonia.Rect>("SizeChanged", default(Avalonia.Rect), true);

        /// <summary>
        /// The third argument true registers these properties as inherited, so a value set on an
        /// ancestor flows down to this grid.
        /// </summary>
        public static readonly StyledProperty<SortOrder> SortOrderProperty = AvaloniaProperty.Register<SecurityDataGridSeries, SortOrder>("SortOrder", default(SortOrder), true);

        public static readonly StyledProperty<Field> SortQuoteFieldProperty = AvaloniaProperty.Register<SecurityDataGridSeries, Field>("SortQuoteField", default(Field), true);
        public static readonly StyledProperty<List<DataField>> DisplayQuoteFieldsProperty = AvaloniaProperty.Register<SecurityDataGridSeries, List<DataField>>("DisplayQuoteFields", default(List<DataField>), true);

        #region 水平滚动条往上按钮属性
        /// <summary>
        /// Lazily finds the line-up button inside the horizontal scrollbar's visuals and caches it.
        /// While it is not found, every access searches again.
        /// </summary>
        private Button horizontalScrollBarUpButton
        {
            get
            {
                if (_horizontalScrollBarUpButton == null)
                {
                    _horizontalScrollBarUpButton = _dataGridHorizontalScrollBar?.GetVisualChild<Button>(Horizontal_ScrollBar_UpButton);
                }
                return _horizontalScrollBarUpButton;
            }
        }
        #endregion

        #region 水平滚动条往下按钮属性
        /// <summary>
        /// Same lazy lookup and caching as the up button, but for the scrollbar's line-down button.
        /// </summary>
        private Button horizontalScrollBarDownButton
        {
            get
            {
                if (_horizontalScrollBarDownButton == null)
                {
                    _horizontalScrollBarDownButton = _dataGridHorizontalScrollBar?.GetVisualChild<Button>(Horizontal_ScrollBar_DownButton);
                }
                return _horizontalScrollBarDownButton;
            }
        }
        #endregion

        /// <summary>
        /// Number of whole rows that fit the visible height. For example, Bounds.Height 400,
        /// ColumnHeaderHeight 30, no scrollbar and RowHeight 34 give floor(370) - 2 = 368, then
        /// floor(368 / 35) = 10.
        /// </summary>
        public double LineCount
        {
            get
            {
                double activeHeight = GetRowActiveHeight(Bounds.Height);

                return CalcLineCount(activeHeight);
            }
        }

        public SortOrder SortOrder
        {
            get { return GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }
        public Field SortQuoteField
        {
            get { return GetValue(SortQuoteFieldProperty); }
            set { SetValue(SortQuoteFieldProperty, value); }
        }
        public List<DataField> DisplayQuoteFields
        {
            get { return GetValue(DisplayQuoteFieldsProperty); }
            set { SetValue(DisplayQuoteFieldsProperty, value); }
        }

        /// <summary>
        /// 记录当前DataGrid视窗下的QuoteFields集合，
        /// </summary>
        public List<DataField> ActiveField
        {
            // Builds a new list on every read by walking field widths against the scrollbar's
            // Value (left offset) and ViewportSize (visible width). It returns an empty list when
            // the scrollbar or the field list is missing.
            get
            {
                var activeFieldList = new List<DataField>();

                if (_dataGridHorizontalScrollBar != null && _displayFields != null)
                {
                    // A Maximum of 0 means there is no horizontal scroll range, so every displayed
                    // field is visible.
                    if (_dataGridHorizontalScrollBar.Maximum == 0)
                    {
                        foreach (var fieldItem in _displayFields)
                        {
                            activeFieldList.Add(fieldItem);
                        }
                    }
                    else
                    {
                        // offset反映了右移的偏移量
                        double offset = _dataGridHorizontalScrollBar.Value;
                        // 单位渲染区域大小
                        double dataGridViewportSize = _dataGridHorizontalScrollBar.ViewportSize;
                        // 计算当前横坐标偏移量下，Datagrid的渲染范围
                        double currentWidthAccumulate = 0;
                        // 将固定列，添加到结果集合
                        if (FrozenColumnCount > 0)
                        {
                            // Frozen columns stay on screen whatever the offset, so they are
                            // always included. The list must hold at least FrozenColumnCount
                            // entries.
                            for (int index = 0; index < FrozenColumnCount; index++)
                            {
                                activeFieldList.Add(_displayFields[index]);
                            }
                        }

                        // 从非冻结列开始计算
                        for (int index = FrozenColumnCount; index < _displayFields.Count; index++)
                        {
                            // A field is added once its right edge passes the offset. Example:
                            // widths 100, 100, 100 with offset 150 and viewport 120. The first
                            // field ends at 100 and is skipped. The second ends at 200 and is
                            // added. The third ends at 300 and is added, and since 300 > 270 the
                            // loop stops there.
                            var field = _displayFields[index];
                            var fieldCloneWidth = field.Width;
                            // 如果该列存在显示，将其加入到结果集合
                            if (currentWidthAccumulate + field.Width > offset)
                            {
                                if (currentWidthAccumulate < offset)
                                {
                                    fieldCloneWidth = currentWidthAccumulate + field.Width - offset;
                                }
                                activeFieldList.Add(field);
                            }
                            currentWidthAccumulate += field.Width;
                            // 如果大于，说明跳出循环
                            if (currentWidthAccumulate > dataGridViewportSize + offset)
                            {
                                // Stops once the accumulated width passes the viewport's right
                                // edge (offset + ViewportSize). The field that crosses that edge
                                // has already been added as partly visible.
                                break;
                            }
                        }
                    }
                }

                return activeFieldList;
            }
        }

        /// <summary>
        /// Switches between Visible and Hidden rather than Auto. GetRowActiveHeight subtracts the
        /// scrollbar height only while this is true.
        /// </summary>
        public bool IsNeedHorizontalScrollBar
        {
            get { return _isNeedHorizontalScrollBar; }
            set
            {
                if (value)
                {
                    this.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    _isNeedHorizontalScrollBar = value;
                }
                else
                {
                    this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    _isNeedHorizontalScrollBar = value;
                }

            }
        }

        #endregion

        #region 事件
        /// <summary>
        /// 尺寸变化处理事件
        /// </summary>
        public event Action<object, SecurityDataGridSizeChangedArg> SizeChangedHandle;

        /// <summary>
        /// 活动字段集合变化事件
        /// </summary>
        public event Action<object, List<DataField>> ActiveFieldsChangedHandle;

        /// <summary>
        /// 排序变化触发事件
        /// </summary>
        public event Action<object, SecurityDataGridSortedArg> SortedChangedHandle;
        /// <summary>
        /// 鼠标双击行响应
        /// </summary>
        public event Action<object, Privotec.Core.Security> DoubleClickRowHandle;

        /// <summary>
        /// 选择项变化事件
        /// </summary>
        public event Action<object, Privotec.Core.Security> SelectionChangedHandle;

        public event Action SecurityGridColumnWidthChangedHandle;
        public event Action<object, Privotec.Core.Security> MarkTagPointerEnterHandler;
        public event Action MarkTagPointerLeaveHandler;
        #endregion

        #region 方法
        /// <summary>
        /// 设置选中项
        /// </summary>
        public void SetSelectedItem(int index)
        {
            // Passing an index beyond the item range is left to DataGrid's SelectedIndex handling.
            SelectedIndex = index;
        }

        /// <summary>
        /// 设置焦点
        /// </summary>
        public void SetFocus()
        {
            // Calls Focus only when the grid is not already focused.
            if (!IsFocused)
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Simulates a click on the scrollbar's line button by raising ClickEvent directly. Nothing
        /// happens when the button cannot be found.
        /// </summary>
        public void RaiseHorizontalScrollUp()
        {
            horizontalScrollBarUpButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        public void RaiseHorizontalScrollDown()
        {
            horizontalScrollBarDownButton?.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        public void RaiseHorizontalScrollHome()
        {
            // Scrolls to the first non-frozen column, and only when one exists. The null item
            // means only the column is targeted.
            if (this.FrozenColumnCount < this.Columns.Count)
            {
                this.ScrollIntoView(null, Columns[FrozenColumnCount]);
            }
        }

        public void RaiseHorizontalScrollEnd()
        {
            // An empty Columns collection gives -1 here, so the method returns before indexing.
            int lastColumnIndex = Columns.Count - 1;
            if (lastColumnIndex < 0) return;
            this.ScrollIntoView(null, Columns[lastColumnIndex]);
        }
        #endregion

        #region 重写
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // The base call must come first so the template's named parts exist before they are
            // looked up. Header handlers are attached only to headers present at this moment.
            base.OnApplyTemplate(e);

            _dataGridRowsPresenter = e.NameScope.Find<DataGridRowsPresenter>(RowsPresenter_Name);
            AddColumnHeaderMoveHandle(e);
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 初始化UI
        /// </summary>
        /// <param name="displayFields"></param>
        private void InitUI(List<DataField> displayFields)
        {
            // Stores the list before building columns from it, so ActiveField and the width-sync
            // handler see the same instance.
            _displayFields = displayFields;
            CreateColumns(displayFields);
        }
        #endregion

        #region UI处理
        /// <summary>
        /// 列宽变化处理
        /// </summary>
        private void HeaderBtn_PropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Only Width changes are handled. The header's DataField Tag is matched back to its
            // entry in DisplayQuoteFields.
            if (e.Property == Layoutable.WidthProperty)
            {
                if (DisplayQuoteFields == null) return;
                if (!(sender is HeaderButton headerBtn)) return;
                if (!(headerBtn.Tag is DataField tagField)) return;

                // 当列宽变化时，同步数据结构记录的信息
                var matchField = DisplayQuoteFields.FirstOrDefault(item =>
                 {
                     if (item.Field is IwencaiField imqqField)
                     {
                         return imqqField.DisplayName.Equals(tagField.Field.DisplayName);
                     }
                     else
                     {
                         return item.Field.FieldID == tagField.Field.FieldID;
                     }
                 });


                // oldWidth 在第一次绑定时会有一次很大的值
                double oldWidth = Convert.ToDouble(e.OldValue);
                // Changes are ignored when either width is 0 (initial assignment), when the new
                // width is invalid, or when it differs from the recorded width by under 1.
                // Example: recorded 80 and new 80.4 is ignored, while new 95 is stored.
                double newWidth = Convert.ToDouble(e.NewValue);
                // 当前一值为0 变为后面这次设置的给定的初始值时排除在外
                // 当出现极其细微的偏差时排除在外
                if (newWidth.IsWrong() || oldWidth == 0 || newWidth == 0 || (Math.Abs(newWidth - matchField.Width) < 1)) return;

                // Because _displayFields is the same list, ActiveField's width accumulation picks
                // up this width immediately. Listeners are notified later through the deferred
                // callback.
                matchField.Width = newWidth;
                // 列宽变化影响到活动列变化时
                DoColumnWidthChangedHandle();
            }
        }

        /// <summary>
        /// 双击触发Datagrid行事件
        /// </summary>
        private void DataGrid_DoubleTapped(object sender, RoutedEventArgs e)
        {
            // Reports the grid's currently selected row, not a hit-tested one. Items that are not
            // SecurityGridRow raise nothing.
            if (sender is DataGrid grid && grid.SelectedItem is SecurityGridRow row)
            {
                DoubleClickRowHandle?.Invoke(sender, row.Security);
            }
        }

        private void HeaderBtn_DoubleTapped(object sender, RoutedEventArgs e)
        {
            // Marking header double taps as handled keeps them from bubbling to the grid's row
            // double-tap handling.
            e.Handled = true;
        }

        private void DataGridHorizontalScrollBar_DoubleTapped(object sender, RoutedEventArgs e)
        {
            // Likewise stops double taps on the horizontal scrollbar from reaching the grid.
            e.Handled = true;
        }

        /// <summary>
        /// 按钮点击
        /// </summary>
        private void HeaderBtn_Click(object sender, RoutedEventArgs e)
        {
            // Ignores senders that are not HeaderButton, buttons without a DataField Tag, and
            // fields that IsBad rejects.
            if (!(sender is HeaderButton headerBtn)) return;
            if (!(headerBtn.Tag is DataField field)) return;
            if (field.IsBad()) return;

            // The event carries the state before and after the click. Clicking a new field sorts
            // Asc. Clicking the current field again switches Desc to Asc and any other order to
            // Desc, so repeated clicks on A give Asc, Desc, Asc.
            var eventArg = new SecurityDataGridSortedArg();
            // 更新排序前的字段
            eventArg.OldQuoteField = SortQuoteField;
            // 更新排序前的顺序
            eventArg.OldSortOrder = SortOrder;

            // 不为null时比较，是否为字符或者是数值
            // 当Hash值碰撞时，还需判断其具体属性是否一致
            if (field.Field.Equals(SortQuoteField))
            {
                // 降序排序时，做升序处理
                SortOrder = SortOrder.Equals(SortOrder.Desc) ? SortOrder.Asc : SortOrder.Desc;
                SortQuoteField = field.Field;
            }
            else
            {
                // 优先进行升序排序
                SortOrder = SortOrder.Asc;
                SortQuoteField = field.Field;
            }

            // 更新排序后的字段
            eventArg.NewQuoteField = SortQuoteField;
            // 更新排序后的顺序
            eventArg.NewSortOrder = SortOrder;

            // 触发排序事件
            SortedChangedHandle?.Invoke(headerBtn, eventArg);

        }

        /// <summary>
        /// 行选中处理
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Like the double-tap handler, reports the Security of the selected SecurityGridRow
            // and nothing for other item types.
            if (sender is DataGrid grid && grid.SelectedItem is SecurityGridRow row)
            {
                SelectionChangedHandle?.Invoke(sender, row.Security);
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// Rebuilds the columns from the property's current value whenever DisplayQuoteFields
        /// changes.
        /// </summary>
        private void DisplayQuoteFields_Changed(AvaloniaPropertyChangedEventArgs args)
        {
            InitUI(DisplayQuoteFields);
        }

        /// <summary>
        /// 对鼠标事件统一分发
        /// </summary>
        private void SecurityDataGridSeries_PointerPressed(object sender, PointerPressedEventArgs e)
        {

            // Maps the pointer position to the element under it and selects that element's
            // SecurityGridRow data context. Rows holding BadSecurity cannot be selected this way.
            var p = e.GetPosition(this);
            // 响应外部传递过来的PointerPressed事件中的坐标，由于Contros为非可视元素，要计算PointerPressed的实际作用在单元格上
            // 由于是依赖属性，不能使用通过HitTestResult.VisualHit获取真实命中的对象
            if (!(InputHitTest(p) is StyledElement result)) return;
            if (!(result.DataContext is SecurityGridRow securityData)) return;
            if (securityData.Security == Privotec.Core.Security.BadSecurity) return;
            SelectedItem = securityData;
        }

        #endregion

        #region 计算行的总个数
        /// <summary>
        /// Bundles the header, the sender and the pointer args into one object so they pass
        /// together through ExecuteLatest to MouseMoveLaggingCallBack.
        /// </summary>
        class CHDownClockMode
        {
            public object Sender { get; set; }
            public DataGridColumnHeader DataGridColumnHeader { get; set; }
            public PointerEventArgs PointerEventArgs { get; set; }
        }

        /// <summary>
        /// Width changes reach listeners only through ColumnWidthChangedHandleCallBack, scheduled
        /// via ExecuteLatest with an interval argument of 2000.
        /// </summary>
        private void DoColumnWidthChangedHandle()
        {
            RefreshWithoutLagging.ExecuteLatest(ColumnWidthChangedHandleCallBack, 2000);
        }

        /// <summary>
        /// Relays cell mark-tag pointer events to this grid's public handlers unchanged.
        /// </summary>
        private void DataCellControl_MarkPointerEnterHandler(object sender, Privotec.Core.Security security)
        {
            MarkTagPointerEnterHandler?.Invoke(sender, security);
        }

        private void DataCellControl_MarkPointerLeaveHandler()
        {
            MarkTagPointerLeaveHandler?.Invoke();
        }

        /// <summary>
        /// 计算 Rows的偏移值
        /// 其中，rowActiveHeight指的是真实存在值得高度，eg：34.7968975562
        /// rowHeight指的是 this.RowHeight + 1，eg：this.RowHeight=34
        /// 
        /// 如果rowHeight 重新计算过，会影响 rowActiveHeight 属性值
        /// ag：调试的时候，rowActiveHeight=34.7968911409d会影响最终的计算结果
        /// </summary>
        private int CalcRowOffset(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            // 调整rowHeight参考分辨率：
            // 1、调整到满足：Total*dpiscale-Round(dpiscale*rowHeight1)*(dataGridContentLines)>=0 的最小值
            // 2、根据最大值rowHeight1，递归计算满足最大偏移值得rowHeight，Total*dpiscale-Round(dpiscale*rowHeight)*(dataGridContentLines)<=dataGridContentLines
            AdjustBaseRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
            // First lowers rowHeight until that many rows fit, then raises it until the remainder
            // fits. The ref parameter returns the final base height, and the result says how many
            // rows get one extra pixel.
            return CalcOffsetByRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
        }

        /// <summary>
        /// 按当前行高计算整数表间的偏移值，偏移值超出行数时增大行高重新计算
        /// </summary>
        internal static int CalcOffsetByRowHeight(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            // DPI缩放比
            double dpiscale = Formulas.GetDpiScale();

            // 计算整数表间的偏移值
            // 其中：(Total * dpiscale-MIN(rowHeight取整) * dataGridContentLines) ==> 参考的控件高度 ==》满足Total*dpiscale-Round(dpiscale*rowHeight)*(dataGridContentLines)>=0 的最小值间隙
            //      (Math.Round)(dpiscale-MIN(rowHeight取整)) ==> 参考高度差值
            // 通过简化分辨率dpiscale相乘相除，最终就是不考虑分辨率的整数区间偏移值
            int offset = (int)((rowActiveHeight * dpiscale - Math.Round(dpiscale * rowHeight) * dataGridContentLines) / (Math.Round(dpiscale * (rowHeight + 1)) - Math.Round(dpiscale * rowHeight)));
            // Example at DPI scale 1, active height 368, 10 lines and rowHeight 34: (368 - 340) /
            // 1 = 28 > 10. At 35 it is 18 > 10. At 36 it is 8, so 8 rows of 37 and 2 rows of 36
            // fill exactly 368.
            if (offset > dataGridContentLines)
            {
                // 边缘溢出
                rowHeight = rowHeight + 1;
                offset = CalcOffsetByRowHeight(ref rowHeight, rowActiveHeight, dataGridContentLines);
            }
            return offset;
        }

        /// <summary>
        /// 调整行高（比当前高度小1，使用于偏移值超出总偏移值范围）
        /// </summary>
        internal static void AdjustBaseRowHeight(ref double rowHeight, double rowActiveHeight, double dataGridContentLines)
        {
            // DPI缩放比
            double dpiscale = Formulas.GetDpiScale();
            // 参考控件高度
            double controlHeight = rowActiveHeight * dpiscale - Math.Round(dpiscale * rowHeight) * dataGridContentLines;
            // Lowers rowHeight one unit at a time until lines * rounded scaled height no longer
            // exceeds the scaled active height. Example: 400, 10 lines and rowHeight 42 go 42 → 41
            // → 40, where 400 - 400 = 0 stops the loop.
            while (controlHeight < 0)
            {
                rowHeight = rowHeight - 1;
                controlHeight = rowActiveHeight * dpiscale - Math.Round(dpiscale * rowHeight) * dataGridContentLines;
            }
        }
        /// <summary>
        /// 调整每个Row的高度（偏移处的要+1）
        /// </summary>
        /// <param name="offset">offset偏移处Row高度要高于其他高度</param>
        private void RowPixelOffset(int offset, double rowHeight)
        {
            int itemIndex = 0;
            // The first offset rows get rowHeight + 1 and the rest get rowHeight, spreading the
            // leftover pixels from CalcOffsetByRowHeight.
            foreach (DataGridRow row in _dataGridRowsPresenter.Children)
            {
                // 将偏移位置的行高，增加1
                if (itemIndex < offset)
                {
                    row.Height = rowHeight + 1;
                    itemIndex++;
                }
                // 其他行进行正常赋值
                else
                {
                    row.Height = rowHeight;
                }
            }
        }

        /// <summary>
        /// 计算你整个DG，可短下移然后最后一行完全显示出来的距离
        /// 就是计算DG可视区域占据几行
        /// </summary>
        private double CalcLineCount(double rowActiveHeight)
        {
            // Each line is counted as RowHeight + 1, and only whole lines are counted.
            var lines = Math.Floor(rowActiveHeight / (RowHeight + 1));
            return lines;
        }

        /// <summary>
        /// 计算出DG可视区域的高度
        /// 其中对于“水平滚动条”、“HeaderHeight”进行过滤
        /// </summary>
        /// <returns></returns>
        private double GetRowActiveHeight(double dataGridHeight)
        {
            // 计算出来的行高需要减去2
            double limitHeight;
            // 当前DataGrid内部有水平滚动条
            if (_dataGridHorizontalScrollBar != null && IsNeedHorizontalScrollBar == true)
            {
                // 获取水平滚动条高度
                var dataGridActiveHeight = FieldValueExtension.IsBad(_dataGridHorizontalScrollBar.Height) ? 0 : _dataGridHorizontalScrollBar.Height;
                // Example: height 400, scrollbar 12 and header 30 give floor(358) - 2 = 356. A
                // scrollbar height that FieldValueExtension.IsBad rejects counts as 0.
                limitHeight = Math.Floor(dataGridHeight - dataGridActiveHeight - ColumnHeaderHeight);
            }
            else
            {
                limitHeight = Math.Floor(dataGridHeight - ColumnHeaderHeight);
            }
            return limitHeight - 2;
        }

        /// <summary>
        /// 为每一列的HeaderButton设置开放空间
        /// </summary>
        /// <param name="dataGridWidth"></param>
        private void SetMaxWidthToColumnHeader(double dataGridWidth)
        {
            // Caps each frozen column at an equal share of the width minus 25. With width 600 and
            // 2 frozen columns, each gets MaxWidth 275. Non-frozen columns are untouched.
            int index = 0;
            foreach (var column in this.Columns)
            {
                if (index < FrozenColumnCount)
                {
                    // 计算冻结区域的headerButton最大宽度
                    column.MaxWidth = dataGridWidth / FrozenColumnCount - 25;
                }
                index++;
            }
        }

        private void ColumnWidthChangedHandleCallBack()
        {
            try
            {
                // Raises SecurityGridColumnWidthChangedHandle on the UI thread at Send priority.
                // Failures in scheduling are logged instead of thrown.
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    SecurityGridColumnWidthChangedHandle?.Invoke();

                }, DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace(), true);
            }
        }

        #endregion

        #region 滚动处理

        /// <summary>
        /// 添加列头鼠标移动悬浮事件，一旦列头允许变化（hide-->show）,能够响应鼠标移动事件
        /// </summary>
        private void AddColumnHeaderMoveHandle(TemplateAppliedEventArgs e)
        {
            // 设置列头的鼠标单击、移动
            var headersPresenter = e.NameScope.Find<DataGridColumnHeadersPresenter>("PART_ColumnHeadersPresenter");
            // Tunnel routing with handledEventsToo set lets this handler see header pointer moves
            // before the header does, even when they are already marked handled.
            foreach (var visual in headersPresenter.Children)
            {
                // 这里使用Mouse_Move是为了处理拖拽事件经过时，使拖拽消失
                if (!(visual is DataGridColumnHeader columnHeader)) continue;
                columnHeader.AddHandler(InputElement.PointerMovedEvent, MouseMoveHandler, RoutingStrategies.Tunnel, true);
            }
        }

        private void MouseMoveHandler(object sender, PointerEventArgs args)
        {
            // Proceeds only when the modifiers are exactly the left button. It marks the move
            // handled so the header does not process it directly, then replays it after
            // ExecuteLatest.
            if (args.InputModifiers != InputModifiers.LeftMouseButton) return;

            args.Handled = true;
            if (sender is DataGridColumnHeader columnHeader)
            {
                // 降低移动的频率
                CHDownClockMode model = new CHDownClockMode
                {
                    Sender = sender,
                    DataGridColumnHeader = columnHeader,
                    PointerEventArgs = args,
                };
                RefreshWithoutLagging.ExecuteLatest(MouseMoveLaggingCallBack, model, 60);
            }
        }

        private async void MouseMoveLaggingCallBack(CHDownClockMode datas)
        {
            MethodInfo dataGridColumnHeader_PointerMove;
            try
            {
                // Finds the header's non-public DataGridColumnHeader_PointerMove by name. On the
                // UI thread it resets Handled to false and invokes that method with the saved
                // args, and does nothing if the method was not found.
                dataGridColumnHeader_PointerMove = datas.DataGridColumnHeader.GetType().GetMethod("DataGridColumnHeader_PointerMove", BindingFlags.Instance | BindingFlags.NonPublic);

                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (dataGridColumnHeader_PointerMove == null || datas.PointerEventArgs == null) return;
                    datas.PointerEventArgs.Handled = false;
                    dataGridColumnHeader_PointerMove.Invoke(datas.DataGridColumnHeader, new object[] { datas.DataGridColumnHeader, datas.PointerEventArgs });
                }, DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace(), true);
            }
        }

        /// <summary>
        /// 水平滚动条拖动事件
        /// </summary>
        private void DataGridHorizontalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Packs the scroll type so HorizontalScrollBarScrollCallBack can replay it after
            // ExecuteLatest.
            HBDownClockMode model = new HBDownClockMode
            {
                Sender = sender,
                ScrollEventType = e.ScrollEventType,
            };
            RefreshWithoutLagging.ExecuteLatest(HorizontalScrollBarScrollCallBack, model, 30);
        }

        private void DataGrid_HorizontalScroll(object sender, ScrollEventArgs e)
        {
            // 不可见时，滚动
            if (IsVisible == false) return;

            // 水平滚动事件
            switch (e.ScrollEventType)
            {
                case ScrollEventType.SmallIncrement:
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeIncrement:
                case ScrollEventType.LargeDecrement:
                case ScrollEventType.ThumbTrack:
                case ScrollEventType.EndScroll:
                    DoHorizontalScrollHandle();
                    break;
            }
        }


        /// <summary>
        /// 获取DG的活动列集合
        /// </summary>
        private void DoHorizontalScrollHandle()
        {
            // Passes the scrollbar as the sender that ActiveFieldsChangedHandle receives.
            RefreshWithoutLagging.ExecuteLatest<object>(HorizontalScrollHandleCallBack, _dataGridHorizontalScrollBar, 300);
        }

        class HBDownClockMode
        {
            public object Sender { get; set; }
            public ScrollEventType ScrollEventType { get; set; }
        }

        private void HorizontalScrollBarScrollCallBack(HBDownClockMode args)
         {
            MethodInfo mi ;
            try
            {
                // Finds ProcessHorizontalScroll by name on the runtime type and invokes it with
                // the saved scroll type, then recomputes the active fields. If the lookup returns
                // null, the dispatched action does neither.
                mi = this.GetType().GetMethod("ProcessHorizontalScroll",
                    BindingFlags.NonPublic | BindingFlags.Instance);

                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (mi == null) return;
                    // 调整滚动条滚动方式
                    mi.Invoke(this, new object[] { args.ScrollEventType });
                    // 获取DG的活动列集合
                    DoHorizontalScrollHandle();
                }, DispatcherPriority.Send);
            }
            catch(Exception ex)
            {
                Logger.Error(ex.GetMessageAndStackTrace(), true);
            }
        }

        private void HorizontalScrollHandleCallBack(object sender)
        {
            try
            {
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // ActiveField is evaluated when the dispatched action runs, so it reflects the
                    // scrollbar's position at that time rather than when the scroll happened.
                    ActiveFieldsChangedHandle?.Invoke(sender, ActiveField);
                }, DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                Logger.Error(e.GetMessageAndStackTrace(), true);
            }
        }

        #endregion

    }
}
