/*
 * Carries a data field and the new width of its grid column.
 */
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class SecurityGridColumnWidthChangedArg
    {
        public DataField DataField { get; set; }

        public double NewWidth { get; set; }
    }

 }
