/*
 * The boards a stock list can filter out, as flags so that several are set at once. Each board
 * goes by several names because the list pages and filter controls name it differently.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 过滤板块
    /// </summary>
    [Flags]
    public enum FilterBlockEnum
    {
        None = 0,
        /// <summary>
        /// 创业板
        /// </summary>
        StartBlock = 1,
        StartBlockIsFiltered = StartBlock,
        FilterBlockStart = StartBlock,
        PreliminaryTrials = StartBlock,
        CYB = StartBlock,
        SB = StartBlock,
        /// <summary>
        /// 科创板
        /// </summary>
        ScienceAndTechnologyBlock = 2,
        ScienceAndTechnologyBlockIsFiltered = ScienceAndTechnologyBlock,
        ScieceAndTechnologyBlock = ScienceAndTechnologyBlock,
        FilterBlockSat = ScienceAndTechnologyBlock,
        STAR = ScienceAndTechnologyBlock,
        KCB = ScienceAndTechnologyBlock,
        KC = ScienceAndTechnologyBlock,
        /// <summary>
        /// ST股
        /// </summary>
        STBlock = 4,
        STBlockIsFiltered = STBlock,
        STTBlock = STBlock,
        FilterBlockST = STBlock,
        ST = STBlock,
        /// <summary>
        /// 新股
        /// </summary>
        NewBlock = 8,
        NewBlockIsFiltered = NewBlock,
        FilterBlockNew = NewBlock,
        NEW = NewBlock,
        XG = NewBlock,
        XGJYRHGQ = NewBlock,
    }
}
