/*
 * Holds a server snapshot of the watchlist, as returned by the protocol's stamp query, with its
 * version text, update time, count and error fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;

namespace Privotec.SelfStock.Common.Domain
{
	public class SelfStockStamp
	{
		public List<Security> Securities { get; set; } = new List<Security>();

		/// <summary>
		/// Joins the securities with commas using each one's own string form.
		/// </summary>
		public override string ToString()
			=> string.Join(",", Securities.Select(fav => fav));

		public long VersionNumber
		{
			get
			{
				// Null or non-numeric Version text gives -1.
				if (long.TryParse(Version, out var result_num))
				{
					return result_num;
				}
				return -1;
			}
		}

		public string SourceString { get; set; }



		public DateTime UpdateTime { get; set; }

		public string Version { get; set; }

		public string ReturnCount { get; set; }

		public string ErrorCode { get; set; }

		public string ErrorMessage { get; set; }
	}
}
