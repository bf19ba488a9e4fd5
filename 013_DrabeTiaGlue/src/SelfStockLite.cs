using System;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Glue
{
    public class SetSelectionSecurityEventArgs : EventArgs
    {
        /// <summary>
        /// 被选中的证券
        /// </summary>
        public Security Security { get; set; }
    }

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

        /// <summary>
        /// 被操作的证券
        /// </summary>
        public List<Security> ToBeMovedSecurities { get; set; }

        /// <summary>
        /// 目标证券
        /// </summary>
        public Security TargetSecurity { get; set; }
    }
}
