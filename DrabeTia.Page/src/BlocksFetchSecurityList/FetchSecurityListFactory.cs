/*
 * Chooses the IFetchSecurityList implementation for a block and remembers which instance already
 * serves each block, so repeated calls for the same block return the same object. Lookups scan the
 * cache under lockDic, and a miss builds a new strategy by block kind and registers it.
 * Local-securities blocks get a fresh, unregistered instance on each call. Unrecognised blocks
 * share the single default by block id.
 */
using DrabeTia.Page.Interfaces;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListFactory
    {
        private static FetchSecurityListFactory _instance = new FetchSecurityListFactory();
        private readonly IFetchSecurityList _defaultFetchSecurityList;
        /// <summary>
        /// Keyed by strategy instance, each holding the blocks it has been handed out for.
        /// </summary>
        private readonly ConcurrentDictionary<IFetchSecurityList, List<Block>> ifetchDic = new ConcurrentDictionary<IFetchSecurityList, List<Block>>();
        private readonly object lockDic = new object();
        public FetchSecurityListFactory()
        {
            _defaultFetchSecurityList = new FetchSecurityListByBlockId();
        }

        public static FetchSecurityListFactory Instance => _instance;
        public IFetchSecurityList DefaultFetchSecurityList => _defaultFetchSecurityList;
        public IFetchSecurityList GetIFetchSecurityList(Block block)
        {
            lock (lockDic)
            {
                foreach (var i in ifetchDic)
                {
                    if(i.Value.Contains(block)) return i.Key;
                }
            }
            IFetchSecurityList ifetch = null;
            // Fixed blocks are tested before IsSelfBlock, so they keep their dedicated strategies.
            if (block.Equals(Blocks.my_favourite))
            {
                ifetch = new FetchFavouriteSecurityList();
            }
            else if (block.Equals(Blocks.industry_type))
            {
                ifetch = new FetchSecurityListByLinkCode();
            }
            else if (block.Equals(Blocks.MarketView_ZBGG) || block.Equals(Blocks.MarketView_ZTGG))
            {
                ifetch = new FetchSecurityListByV3();
            }
            else if (block.Equals(Blocks.local_securities)) {
                // Not cached, so every caller gets its own instance and LocalSecurities state is
                // never shared.
                return new FetchSecurityListByLocal();
            }
            else if (block.IsSelfBlock())
            {
                ifetch = new FetchSelfBlockSecurityList();
            }
            else
            {
                return _defaultFetchSecurityList;
            }
            lock (lockDic)
            {
                if (!ifetchDic.ContainsKey(ifetch)) ifetchDic[ifetch] = new List<Block>();
                if (!ifetchDic[ifetch].Contains(block)) ifetchDic[ifetch].Add(block);
            }
            return ifetch;
        }
    }
}
