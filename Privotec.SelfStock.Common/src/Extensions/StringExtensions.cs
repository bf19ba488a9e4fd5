/*
 * Splits a string on the given separators and turns each key=value item into a dictionary entry.
 */
using System;
using System.Collections.Generic;

namespace Privotec.SelfStock.Common.Extensions
{
	public static class StringExtensions
	{

		public static Dictionary<string, string> ParseKeyValueString(
			this string kv_string,
			bool ignore_no_value = true,
			params char[] seperators)
		{

			var result = new Dictionary<string, string>();

			var item_list = kv_string.Split(seperators, StringSplitOptions.RemoveEmptyEntries);

			foreach (var item in item_list)
			{

				int index = item.IndexOf('=');
				// Requires a non-empty key, so "=x" is not a pair; a repeated key keeps its last
				// value.
				if (index > 0)
				{
					var key = item.Substring(0, index);
					var value = item.Substring(index + 1);
					result[key] = value;
				}

				else if (!ignore_no_value)
				{
					// When ignore_no_value is false, an item that is not a pair becomes a key with
					// an empty value.
					result[item] = string.Empty;
				}

			}

			return result;

		}
	}
}
