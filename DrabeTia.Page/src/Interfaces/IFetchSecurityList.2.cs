using System.Threading.Tasks;

using Privotec.Core;
using DrabeTia.Page.BlocksFetchSecurityList;

namespace DrabeTia.Page.Interfaces
{
	/// <summary>
	/// 提取证券列表的接口
	/// </summary>
	public interface IFetchSecurityList
    {
		/// <summary>
		/// 提取证券列表
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		async virtual Task<SortedCollectionReplyData?> FetchSecurityList(FetchSecurityListBySecurityOrBlock args) { return null; }
   }
}
