/*
 * Asks DataCenter for a block's members by block id, sorted and paged on the server according to
 * args.SortArgs. When the response is marked bad it logs an error and returns null.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Interfaces;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListByBlockId : IFetchSecurityList
    {
        public async  Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            DataResponseV2 response = await DataCenter.Current.RequestSortedCollectionV2(args.Block.id, args.SortArgs, "",null);
            if (response.IsBad)
            {
                Logger.Error("板块成分股排名请求空包", true);
                return null;
            }
            var rsp = new SortedCollectionReplyData(response);
            return rsp;
        }
    }
}
