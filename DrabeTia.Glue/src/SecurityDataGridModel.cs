using System.Collections.Generic;
using System.Collections.ObjectModel;
using Avalonia.Media;
using Privotec.Core;

namespace DrabeTia.Glue
{
    #region Data Model

    /// <summary>A grid row keyed by T: the security of a quote row, the time of a futures tick row.</summary>
    public class SecurityGridRow<T>
    {
        /// <summary>
        /// 证券
        /// </summary>
        public T Identity { get; set; }

        /// <summary>Row background the view model picks for the security (null: the grid's own).</summary>
        public IBrush CustomBackground { get; set; }
        
        /// <summary>
        /// DataGrid每一行的所有列
        /// </summary>
        public ObservableCollection<SecurityGridCell> SecurityDataGridColumns { get; set; } = new ObservableCollection<SecurityGridCell>();

        /// <summary>
        /// 是否自选股票
        /// </summary>
        public bool IsSelfStock { get; set; }


        public SecurityGridRow(int count)
        {
            for (var c = 0; c < count; c++)
            {
                SecurityDataGridColumns.Add(new SecurityGridCell());
            }
        }

        public SecurityGridRow(int count, System.Action action)
        {
            SecurityDataGridColumns.Add(new ButtonGridCell(action));
            for (var c = 1; c < count; c++)
            {
                SecurityDataGridColumns.Add(new SecurityGridCell());
            }
        }
    }

    /// <summary>
    /// 表格的每一列均有独立数据
    /// </summary>
    public class SecurityGridCell
    {
        private IBrush _foreground;
        private object _fieldValue;
     

        public bool IsPushed { get; set; }

        /// <summary>
        /// 该列对应的字段信息，为空时表示此列用于显示一组按钮
        /// </summary>
        public Field FieldInfo { get; set; }

        /// <summary>How a pushed latest price moved against the cell it replaces (none for snapshots).</summary>
        public AnimationType AnimationType { get; set; }

        public IBrush Foreground
        {
            get => _foreground;
            set
            {
                if (!Equals(value, _foreground))
                {
                    _foreground = value;
                }
            }
        }
        public object FieldValue
        {
            get => _fieldValue;
            set
            {
                if (!Equals(value, _fieldValue))
                {
                    _fieldValue = value;
                }
            }
        }
        

    }

    public enum AnimationType { NONE, LEFTUP, LEFTDOWN }

    /// <summary>
    /// 证券名称列的子类
    /// </summary>
    public class SecurityNameGridCell : SecurityGridCell
    {
        public Security Security { get; set; }

        public string MarkColor{ get; set; }

        public string Mark{ get; set; }

    }

    /// <summary>
    /// 按钮类列的子类，每一个按钮列存储一组按钮的相关信息（名称，事件处理程序等）
    /// </summary>
    public class ButtonGridCell : SecurityGridCell
    {


        public System.Action Action { get; private set; }

        public ButtonGridCell(System.Action action)
        {
            this.Action = action;
        }
    }
    #endregion

    #region Event Arg

    public class SecurityDataGridSizeChangedArg
    {
        /// <summary>
        /// 行数
        /// </summary>
        public int LinesCount { get; set; }

        /// <summary>
        /// 列对象
        /// </summary>
        public List<IPrivotecDataGridHeader> ActiveFields { get; set; }

    }

    public class SecurityDataGridSortedArg
    {
        /// <summary>
        /// 新的排序字段
        /// </summary>
        public Field NewQuoteField {get;set;}
        /// <summary>
        /// 新的排序类型
        /// </summary>
        public SortOrder NewSortOrder {get;set;}
        /// <summary>
        /// 原来的排序字段
        /// </summary>
        public Field OldQuoteField {get;set;}
        /// <summary>
        /// 原来的排序类型
        /// </summary>
        public SortOrder OldSortOrder {get;set;}
   

    }
    #endregion
}
