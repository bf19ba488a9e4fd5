/*
 * Model for a security list grid: a row holds its security, a self-stock flag and an observable
 * list of cells, one per column. Cells carry a field, a value and a foreground brush; derived
 * cells add name marks or an action button. Cells raise no change notifications of their own, and
 * only the column collection is observable.
 */
using Privotec.Core;
using DrabeTia.Util;
using Avalonia.Media;
using System;
using System.Collections.ObjectModel;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 单行信息
    /// </summary>
    public class SecurityGridRow
    {
        /// <summary>
        /// 是否是自选股
        /// </summary>
        public bool IsSelfStock { get; set; }

        /// <summary>
        /// 证券
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// 表格列
        /// </summary>
        public ObservableCollection<SecurityGridCell> SecurityDataGridColumns { get; set; }
            = new ObservableCollection<SecurityGridCell>();


        /// <summary>
        /// Fills the row with count plain cells; a count of zero or less leaves it empty.
        /// </summary>
        public SecurityGridRow(int count)
        {
            for (var i = 0; i < count; i++)
            {
                SecurityDataGridColumns.Add(new SecurityGridCell());
            }
        }

        /// <summary>
        /// Column 0 is a ButtonGridCell that holds the action, followed by plain cells up to count
        /// in total: count 5 gives one button and four plain cells, and count 0 still gives the
        /// button.
        /// </summary>
        public SecurityGridRow(int count, Action action)
        {
            SecurityDataGridColumns.Add(new ButtonGridCell(action));
            for (var i = 1; i < count; i++)
            {
                SecurityDataGridColumns.Add(new SecurityGridCell());
            }
        }
    }

    /// <summary>
    /// 表格基础类
    /// </summary>
    public class SecurityGridCell
    {
        /// <summary>
        /// 是否压盘
        /// </summary>
        public bool IsPushed { get; set; } = false;

        /// <summary>
        /// 字段信息
        /// </summary>
        public Field FieldInfo { get; set; }

        /// <summary>
        /// 前景颜色
        /// </summary>
        public Brush Foreground
        {
            get => _foreground;
            set
            {
                // The static Equals handles null on either side; an equal value is not reassigned,
                // and no event is raised in either case.
                if (Equals(value, _foreground) == false)
                {
                    _foreground = value;
                }
            }
        }
        private Brush _foreground;


        /// <summary>
        /// 字段值
        /// </summary>
        public object FieldValue
        {
            get => _fieldValue;
            set
            {
                if (Equals(value, _fieldValue) == false)
                {
                    _fieldValue = value;
                }
            }
        }

        private object _fieldValue;
    }

    /// <summary>
    /// 证券名字列
    /// </summary>
    public class SecurityNameGridCell : SecurityGridCell
    {
        /// <summary>
        /// 证券
        /// </summary>
        public Security Security { get; set; }


        /// <summary>
        /// 标记颜色
        /// </summary>
        public string MarkColor { get; set; }

        /// <summary>
        /// 标记
        /// </summary>
        public string Mark { get; set; }
    }

    /// <summary>
    /// 按钮列，主要用于移除自选股
    /// </summary>
    public class ButtonGridCell : SecurityGridCell
    {
        /// <summary>
        /// 执行的动作
        /// </summary>
        public Action Action { get; private set; }

        /// <summary>
        /// The action is fixed at construction; the cell only stores it and never runs it.
        /// </summary>
        public ButtonGridCell(Action action)
        {
            Action = action;
        }
    }
}
