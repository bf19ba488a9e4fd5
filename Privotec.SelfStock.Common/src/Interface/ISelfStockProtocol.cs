/*
 * Contract for the server calls: fetching an account's watchlist stamp and uploading the whole
 * list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.SelfStock.Common.Domain;


namespace Privotec.SelfStock.Common.Interface
{
	/// <summary>
	/// The upload sends the full new list, not a delta, and the stamp query's current_version
	/// defaults to 0.
	/// </summary>
	public interface ISelfStockProtocol
	{
		/// <summary>
		/// 获取版本
		/// </summary>
		Task<SelfStockStamp> QuerySelfStockStampAsync(string account, string password, long current_version = 0);

		/// <summary>
		/// 上传
		/// </summary>
		Task<bool> UploadSelfStocksAsync(string user_name, string password, IEnumerable<Security> new_full_selfstocks);
	}

}
