/*
 * Represents one grid row as a security plus a fixed-size list of column cells.
 */
using Avalonia.Controls;
using Privotec.Core;
using System.Collections.Generic;

namespace DrabeTia.Page.Controls
{
    public class SecurityDataGridRow
    {
        /// <summary>
        /// Defaults to Security.BadSecurity rather than null.
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;
        public List<SecurityDataGridColumn> SecurityDataGridColumns { get; set; } = new ();
        /// <summary>
        /// Pre-fills count empty columns so cells can be set by index; a zero or negative count
        /// leaves the list empty.
        /// </summary>
        public SecurityDataGridRow(int count) 
        {
            for (int i = 0; i < count; i++)
            {
                SecurityDataGridColumns.Add(new SecurityDataGridColumn());
            }
        }
    }
}
