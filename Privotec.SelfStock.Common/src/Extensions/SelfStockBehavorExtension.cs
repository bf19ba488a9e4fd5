/*
 * Replays a log of watchlist actions onto a list of securities and returns it. A Sort action
 * overrides everything: the list from the last Sort is returned and nothing else is applied.
 * Otherwise the actions run in order and change the given list in place. Adds skip securities
 * already present and stop at the size cap. Deletes remove matching securities, and moves delete
 * their securities and then put them back at Pos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Common.Enum;



namespace Privotec.SelfStock.Common.Extensions
{
	public static class SelfStockBehavorExtension
	{

		public static List<Security> MergeBehavors(this List<Security> list, IEnumerable<SelfStockEventInfo> behavors, int selfStockMaxCount = 3000)
		{
			if (behavors.Any())
			{
				var last_sort = behavors.LastOrDefault(item => item.Behave == SelfBehaveType.Sort);
				if (last_sort != null)
				{
					return last_sort.Securities;
				}
				foreach (var item in behavors)
				{
					if (item.Behave == SelfBehaveType.Add)
					{
						// Only codes not yet in the list, limited to the room left; with 2998
						// items and a cap of 3000, at most two are added.
						var items = item.Securities.Where(code => list.IndexOf(code) < 0).Take(selfStockMaxCount - list.Count);
						if (items.Any())
						{
							// Pos 0 prepends; any other value, including the default -1, appends.
							if (item.Pos == 0)
							{
								list.InsertRange(0, items);
							}
							else
							{
								list.AddRange(items);
							}
						}
					}
					else if (item.Behave == SelfBehaveType.Delete)
					{
						list.RemoveAll(se => item.Securities.IndexOf(se) >= 0);
					}
					else if (item.Behave == SelfBehaveType.Move)
					{
						list.RemoveAll(se => item.Securities.IndexOf(se) >= 0);
						// Pos is checked against the list after removal, so it indexes the
						// shortened list.
						if (item.Pos < 0 || item.Pos > list.Count)
						{
							list.AddRange(item.Securities.Take(selfStockMaxCount - list.Count));
						}
						else if (item.Pos <= list.Count)
						{
							list.InsertRange(item.Pos, item.Securities);
						}
					}

				}
			}
			return list;
		}
	}
}
