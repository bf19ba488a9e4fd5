/*
 * One recorded watchlist action: its kind, upload state, target position and affected securities.
 */
using System.Collections.Generic;
using Privotec.Core;
using Privotec.SelfStock.Common.Enum;

namespace Privotec.SelfStock.Common.Domain
{
	public class SelfStockEventInfo
	{
		public SelfBehaveType Behave { get; set; }

		public SelfState State { get; set; }

		/// <summary>
		/// -1 means no position, and the merge appends in that case.
		/// </summary>
		public int Pos { get; set; } = -1;

		public List<Security> Securities { get; set; } = new List<Security>();
	}
}
