/*
 * Carries the securities added to and removed from the watchlist in a change.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.SelfStock.Common.Domain.Args
{
	public class SelfStockChangedEventArgs
	{
		public IEnumerable<Security> Added { get; set; }

		public IEnumerable<Security> Removed { get; set; }
	}
}
