/*
 * A text column that colours and aligns each cell it generates, based on the row's data.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Styling;

namespace DrabeTia.Page.Controls
{
    public class SecurityDataGridTextColumn : DataGridTextColumn
    {
        public string RowTextAlignment { get; set; } = "Left";
        protected override Control GenerateElement(DataGridCell cell, object dataItem)
        {
            var element = base.GenerateElement(cell, dataItem);

            // The column's Binding is cast to Binding, and its path is expected to contain
            // "FieldValue"; for example, "Cols[2].FieldValue" becomes "Cols[2].Foreground".
            string path = ((Binding)Binding).Path;
            path = path.Replace("FieldValue", "Foreground");
            // The text colour is bound to the sibling Foreground property of the same data item.
            element.Bind(TextBlock.ForegroundProperty, new Binding(path));
            // RowTextAlignment must name a TextAlignment member such as "Center"; a name that
            // doesn't match throws when a cell is generated.
            element.SetValue(TextBlock.TextAlignmentProperty, System.Enum.Parse<TextAlignment>(RowTextAlignment));
            return element;
        }
    }
}
