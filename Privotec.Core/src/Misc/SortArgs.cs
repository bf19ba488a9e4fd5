namespace Privotec.Core
{
    /// <summary>What a list request leaves out.</summary>
    [Flags]
    public enum ExcludeOption
    {
        None = 0, Undefined = None, Unknown = None,
        Suspended = 1, StBlackout = 2, Index = 4, ETF = 8, Codes = 16, ExcludeCodes = Codes, Block = 32, ExcludeBlockIds = Block,
    }

    /// <summary>The boards a list request leaves out.</summary>
    [Flags]
    public enum ExcludeBlockIds
    {
        None = 0, Undefined = None, FullNone = None,
        ST = 1, STBlockIsFiltered = ST, STT = 2, STAR = 4, KCB = STAR, ScienceAndTechnologyBlockIsFiltered = STAR,
        StartBlockIsFiltered = 8, NewThreeBoard = 16, ROLLBACKSTOCK = 32,
    }

    /// <summary>Which slice of a sorted list to ask for: from begin, count rows, ordered by sort_by,
    /// leaving out what the exclusions name.</summary>
    public class SortArgs
    {
        public int begin { get; set; }
        public int count { get; set; }
        public SortOrder order { get; set; }
        public Field sort_by { get; set; }
        public ExcludeOption excludeOption { get; set; }
        public List<string> excludeCodes { get; set; }
        public ExcludeBlockIds excludeBlockIds { get; set; }

        public SortArgs(int begin, int count, SortOrder order, Field sortBy, ExcludeOption excludeOption = ExcludeOption.None,
            List<string> excludeCodes = null, ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None)
        {
            this.begin = begin;
            this.count = count;
            this.order = order;
            sort_by = sortBy;
            this.excludeOption = excludeOption;
            this.excludeCodes = excludeCodes ?? new List<string>();
            this.excludeBlockIds = excludeBlockIds;
        }

        public bool IsBad => sort_by is null || sort_by.IsBad() || begin < 0 || count < 0;
    }
}
