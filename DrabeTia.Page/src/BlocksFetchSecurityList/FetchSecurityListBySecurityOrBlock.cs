/*
 * Holds the request for one security-list fetch: the block to list, the linked security whose
 * related securities are wanted, and the sort and paging arguments. Each IFetchSecurityList
 * implementation reads only the parts it needs.
 */
using Privotec.Core;
using System.Reactive.Subjects;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListBySecurityOrBlock
    {
        public Block Block { get; set; }
        public Security LinkCode { get; set; }
        public SortArgs SortArgs { get; set; }
        public FetchSecurityListBySecurityOrBlock(Block block,Security security,SortArgs args) 
        {
            Block = block;
            LinkCode = security;
            SortArgs = args;
        }

        /// <summary>
        /// The constructors that omit the block or the security leave that property null, so a
        /// fetcher that reads the missing part gets null.
        /// </summary>
        public FetchSecurityListBySecurityOrBlock(Block block, SortArgs args)
        {
            Block = block;
            SortArgs = args;
        }
        public FetchSecurityListBySecurityOrBlock(Security security,SortArgs args)
        {
            LinkCode = security;
            SortArgs = args;
        }
    }
}
