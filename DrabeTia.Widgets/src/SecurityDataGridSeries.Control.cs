/*
 * Builds the security grid's columns from a list of DataField entries. Each field gets a
 * HeaderButton that shows its name and sort icon and forwards click, property-change and
 * double-tap events. Each field also gets a cell template that creates a DataCellControl bound to
 * the row item's entry at the same column index. Column widths come from AppConfig.DataCellWidth
 * plus fixed paddings unless the field already has a width. Columns below FrozenColumnCount are
 * centered and later ones are left aligned.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using System;

namespace DrabeTia.Widgets
{
    /// <summary>
    /// <see cref="SecurityDataGridSeries"/>
    /// <para> Represents security datagrid</para>
    /// </summary>
    public partial class SecurityDataGridSeries : DataGrid
    {
        /// <summary>
        /// 创建DataGrid列集合
        /// </summary>
        /// <param name="fields"></param>
        public void CreateColumns(System.Collections.Generic.List<DataField> fields)
        {
            // Existing columns are removed first, so a null list leaves the grid with no columns.
            Columns.Clear();
            if (fields == null) return;

            // Column的宽度和实际控件DataCell宽度不一致
            var padding = 20;
            var secondHeaderPadding = 5;
            for (int index = 0; index < fields.Count; index++)
            {
                var field = fields[index];

                DataGridTemplateColumn column = new DataGridTemplateColumn
                {
                    // 可以排序但是DataGrid控件本身，不能排序
                    CanUserSort = false,
                    Header = this.CreateColumnHead(field.Field.DisplayName,index),
                    // 可以重新调整列的宽度，表格实际列宽，仍然以第一次设置为准
                    CanUserResize = true,

                    // 使用自定义数据单元格
                    CellTemplate = this.CreateCell_Template(field, index),
                };

                // 设置HeaderButton的属性值

                var headerBtn = (column.Header as HeaderButton);
                // 设置时时间额外宽度
                column.MinWidth = AppConfig.DataCellWidth + padding;
                headerBtn.Tag = field;
                headerBtn.Content = field.Field.DisplayName;
                // Only the current sort field shows a direction: ascending gives DownPath and
                // descending gives UpPath. Every other header shows the neutral up-down icon.
                if (field.Field.Equals(SortQuoteField))
                {
                    headerBtn.SetPathDirection(SortOrder == SortOrder.Asc ? StringUtils.DownPath : StringUtils.UpPath);
                }
                else
                {
                    headerBtn.SetPathDirection(StringUtils.UpDownPath);
                }

                // A zero width is replaced and written back to the field, so later calls keep it.
                // For example, with DataCellWidth 100 the column gets MinWidth 120 and Width 125.
                // Because MaxWidth equals this width, the user can only resize between MinWidth
                // and it.
                field.Width = field.Width == 0 ? AppConfig.DataCellWidth + padding + secondHeaderPadding : field.Width;
                //  设置可以拖拽允许宽度
                column.MaxWidth = field.Width;

                // 设置默认显示宽度为字段的Width
                column.Width = new DataGridLength(field.Width);

                Columns.Add(column);
            }
        }

        /// <summary>
        /// 控件Header栏创建
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private HeaderButton CreateColumnHead(string displayName, int index)
        {
            var headerBtn = new HeaderButton() { Direction = "down" };
            // Frozen columns, those with an index below FrozenColumnCount, get centered headers
            // and the rest are left aligned. The content alignment copies this choice.
            headerBtn.HorizontalAlignment = index >= FrozenColumnCount ? HorizontalAlignment.Left : HorizontalAlignment.Center;
            headerBtn.SetBindingEvent(displayName);
            headerBtn.HorizontalContentAlignment = headerBtn.HorizontalAlignment;
            // 回调事件处理
            headerBtn.Click += HeaderBtn_Click;
            headerBtn.PropertyChanged += HeaderBtn_PropertyChanged;
            // Tunnel routing lets the header handle a double tap before its child elements do.
            headerBtn.AddHandler(InputElement.DoubleTappedEvent, HeaderBtn_DoubleTapped, RoutingStrategies.Tunnel);
            return headerBtn;
        }

        /// <summary>
        /// 配置DataGrid的内部结构
        /// </summary>
        /// <param name="template"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private IDataTemplate CreateCell_Template(DataField template, int index)
        {
            // 冻结列居中显示，其他列靠左显示
            var textAlignment = index >= FrozenColumnCount ? TextAlignment.Left : TextAlignment.Center;
            // The Content factory runs for each cell the grid creates, so every cell gets its own
            // DataCellControl. Each column's template captures its own index and textAlignment.
            return new Avalonia.Markup.Xaml.Templates.DataTemplate
            {
                Content = new Func<IServiceProvider, object>(sp =>
                {
                    // DataGridColumn Header 绑定的数据
                    var dataCell = new DataCellControl();
                    // Binding the height to the parent's bounds makes the cell fill the row's
                    // height.
                    dataCell.Bind(Layoutable.HeightProperty, new Avalonia.Data.Binding("$parent.Bounds.Height", Avalonia.Data.BindingMode.OneWay));
                    dataCell.DataCell.FontSize = 14;
                    dataCell.DataCell.Padding = new Thickness(8, 0, 8, 0);
                    dataCell.DataCell.TextAlignment = textAlignment;
                    // The cell reads SecurityDataGridColumns[index] from its row item, so the
                    // order of the fields must match the order of that collection. For example,
                    // the third field's column shows entry 2.
                    dataCell.DataCell.Bind(DataCellSeries.CellDataProperty, new Avalonia.Data.Binding($"SecurityDataGridColumns[{index}]", Avalonia.Data.BindingMode.OneWay));
                    dataCell.MarkPointerEnterHandler += DataCellControl_MarkPointerEnterHandler;
                    dataCell.MarkPointerLeaveHandler += DataCellControl_MarkPointerLeaveHandler;
                    // No name scope is supplied for the generated cell.
                    return new ControlTemplateResult(dataCell, null);
                })
            };
        }
    }
}
