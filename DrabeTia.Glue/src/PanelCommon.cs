/*
 * Event argument types for panels: one carries a security with an untyped value, the other a
 * security with a date chosen on a K-line.
 */
using Privotec.Core;
using System;

namespace DrabeTia.Glue
{
    #region Event Arg

    public class SecurityChangeEventArgs : EventArgs
    {
        public Security Security { get; set; }

        public object Value { get; set; }
    }
    public class KLineSelectEventArgs : EventArgs
    {
        public Security Security { get; set; }

        public DateTime SelectDate { get; set; }
    }
    #endregion



}
