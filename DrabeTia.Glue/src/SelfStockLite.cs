/*
 * Event arguments for watch-list actions: one names the selected security, the other describes
 * moving securities to the top, the bottom, or before or after a target security.
 */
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
            /// <summary>
            /// Only five distinct values exist and every alias equals one of them, so UP == TO_TOP
            /// is true and a switch may list just one name per value.
            /// </summary>
            None = 0,
            Begin,
            End,
            Before,
            After,
            // the names the grid menus and the watch-list view models use
            Normal = None, NULL = None,
            TO_TOP = Begin, UP = Begin, MoveTop = Begin, MOVE_TO_TOP = Begin,
            TO_BOTTOM = End, DOWN = End, MoveBottom = End, MOVE_TO_BOTTOM = End,
            MoveForward = Before, MOVE_TO_BEFORE = Before,
            Move = After, MOVE_TO_AFTER = After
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
