/*
 * Describes a reorder of a user stock list: the securities to move, an anchor security, and
 * whether they go to the beginning, the end, or before or after it.
 */
namespace DrabeTia.Glue
{
    using System;
    using System.Collections.Generic;

    using Privotec.Core;

    public class SelfStockSortedEventArgs : EventArgs
    {
        public enum SORTED_OPERATOR
        {
            None = 0,
            Begin,
            End,
            Before,
            After
        }

        public SORTED_OPERATOR SortedOperator { get; set; }

        public List<Security> ToBeMovedSecurities { get; set; }

        public Security TargetSecurity { get; set; }
    }
}
