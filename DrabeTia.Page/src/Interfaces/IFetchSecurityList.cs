/*
 * Contract for fetching a security list; its default completes immediately with a null reply.
 */
using Privotec.Core;
using DrabeTia.Page.BlocksFetchSecurityList;
using System.Threading.Tasks;

namespace DrabeTia.Page.Interfaces;
public interface IFetchSecurityList {
  public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args) => null;
}
