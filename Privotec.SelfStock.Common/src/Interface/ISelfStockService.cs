/*
 * Contract for the client watchlist service. It edits the list locally, syncs with the cloud and
 * reports the size cap and whether there are unsynced changes. It also raises an event listing
 * what was added or removed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.SelfStock.Common.Domain.Args;

namespace Privotec.SelfStock.Common.Interface
{
	public interface ISelfStockService
	{
		/// <summary>
		/// 立即从服务器更新并上传本地
		/// </summary>
		Task SyncNow();

		/// <summary>
		/// 从云端刷新数据
		/// </summary>
		Task<List<Security>> QueryAsync();
		List<Security> CurrentSecuities { get; } 
		List<Security> SelfSecuities { get; } 
		/// <summary>
		/// Both add methods put new securities at the front unless told otherwise.
		/// </summary>
		void Add(Security security, bool add_to_begin = true);
		void AddRange(IEnumerable<Security> securities, bool addToBegin = true);

		void Remove(Security security);

		void RemoveRange(IEnumerable<Security> list);

		bool Contains(Security security);

		/// <summary>
		/// The move methods place a group before or after an anchor security, or at either end of
		/// the list.
		/// </summary>
		void MoveSecuritiesBefore(Security new_position_security, IEnumerable<Security> to_be_moved_securities);

		void MoveSecuritiesAfter(Security new_position_security, IEnumerable<Security> to_be_moved_securities);

		void MoveSecuritiesToEnd(IEnumerable<Security> to_be_moved_securities);

		void MoveSecuritiesToBegin(IEnumerable<Security> to_be_moved_securities);

		/// <summary>
		/// 获取最大数量
		/// </summary>
		int GetMaxCount { get; }

		/// <summary>
		/// 提醒更新云端
		/// </summary>
		Task NotifyUpdate(int data_version);

		/// <summary>
		/// 是否存在自选改动
		/// </summary>
		bool IsSelfStockChanged { get; }

		/// <summary>
		/// 自选股发生改变
		/// </summary>
		event SelfStockChangedEventHandler SelfStockChanged;
	}


	/// <summary>
	/// Handler for SelfStockChanged; the args hold the added and removed securities.
	/// </summary>
	public delegate void SelfStockChangedEventHandler(object sender, SelfStockChangedEventArgs args);
}
