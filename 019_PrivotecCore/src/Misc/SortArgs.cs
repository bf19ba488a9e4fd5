namespace Privotec.Core
{
    /// <summary>Which slice of a sorted list to ask for: from begin, count rows, ordered by sort_by.</summary>
    public class SortArgs
    {
        public int begin { get; set; }
        public int count { get; set; }
        public SortOrder order { get; set; }
        public Field sort_by { get; set; }

        public SortArgs(int begin, int count, SortOrder order, Field sortBy)
        {
            this.begin = begin;
            this.count = count;
            this.order = order;
            sort_by = sortBy;
        }
    }
}
