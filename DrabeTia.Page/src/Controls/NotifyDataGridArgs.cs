/*
 * Bundles a list of notify grid rows with an IsPush flag; Rows starts as an empty list rather than
 * null.
 */
using System.Collections.Generic;

namespace DrabeTia.Page.Controls
{
    public class NotifyDataGridArgs
    {
        public bool IsPush { get; set; }
        public List<NotifyDataGridRow> Rows { get; set; } = new ();
    }
}
