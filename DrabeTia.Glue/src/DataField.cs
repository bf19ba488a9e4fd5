/*
 * Describes one data-grid column: the field it shows, an optional header override, width and
 * alignment, and a sort marker that notifies bindings when it changes. The header text falls back
 * from DisplayName to the field's own display name, and then to empty.
 */
using System.ComponentModel;
using Privotec.Core;
using System;

namespace DrabeTia.Glue;

/// <summary>How a grid column's width is counted: Pixel (Abs) in pixels, Star (FillType) as a share of the free width.</summary>
public enum WidthUnitType
{
    Pixel,
    Star,
    Abs = Pixel,
    FillType = Star
}

/// <summary>A grid column header: its text, alignment and width.</summary>
public interface IPrivotecDataGridHeader
{
    string Name { get; }

    string TextAlignment { get; }

    double Width { get; set; }

    WidthUnitType WidthType { get; }
}

/// <summary>A column header given by its text alone, for grids whose rows are not quote fields.</summary>
public class PrivotecDataGridHeader : IPrivotecDataGridHeader
{
    public string Name { get; set; }

    public string TextAlignment { get; set; }

    public double Width { get; set; } = Double.NaN;

    public WidthUnitType WidthType { get; set; }
}

public class DataField : INotifyPropertyChanged,ICloneable,IPrivotecDataGridHeader
{

    public Field Field { get; set; } = QuoteFields.zero;

    public string DisplayName { get; set; } = "";

    #region ICloneable成员

    /// <summary>
    /// Copies alignment, width, field, header override and sort marker. WidthType stays at its
    /// default Pixel and no PropertyChanged handlers carry over. The sort marker is set through its
    /// backing field, so no event fires.
    /// </summary>
    public object Clone()
    {
        return new DataField
                   {
                           TextAlignment = this.TextAlignment,
                           Width = this.Width,
                           Field = this.Field,
                           _sortOrderStr = this._sortOrderStr,
                           DisplayName = this.DisplayName
                   };
    }

    #endregion

    #region IField 成员

    /// <summary>
    /// Starts as NaN rather than 0 until a width is assigned.
    /// </summary>
    public double Width { get; set; } = Double.NaN;

    private string _sortOrderStr = "";

    /// <summary>
    /// 排序优先级的排序标记（排序优先级--)，最高优先级为3 
    /// 示例：1  2
    /// </summary>
    public string SortOrderStr
    {
        get => _sortOrderStr;
        set
        {
            _sortOrderStr = value;
            // Only SortOrderStr raises PropertyChanged, so the other properties change without
            // notifying bindings.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SortOrderStr"));
            }
        }
    }

    /// <summary>
    /// 绑定给列头显示的名字
    /// </summary>
    public string BindDisplayName
    {
        get
        {
            if (!string.IsNullOrEmpty(DisplayName))
            {
                return DisplayName;
            }
            if (Field is QuoteField field)
            {
                return field.DisplayName;
            }
            else if (Field is IwencaiField iwencaiField)
            {
                return iwencaiField.DisplayName;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string Name => BindDisplayName;

    /// <summary>
    /// 文本显示对其方式
    /// </summary>
    public string TextAlignment { get; set; }

    public WidthUnitType WidthType { get; set; }

    /// <summary>
    /// 属性被改变时触发
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
}
