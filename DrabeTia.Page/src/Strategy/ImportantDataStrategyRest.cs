/*
 * Supplies a short list of bid, ask and price fields for the key-data panel and sets how many
 * decimals each field shows. buy_in and buy_out get 5 decimals and every other field gets 4.
 * DecorateDatas applies this to every row of the first result, and DecorateData applies it to each
 * matching update before replacing its row. No per-security state is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
	internal class ImportantDataStrategyRest : IImportantDataStrategy
	{
		private readonly List<QuoteField> _fields = new()
													   {
														   QuoteFields.buy_in,
														   QuoteFields.buy_out,
														   QuoteFields.open,
														   QuoteFields.prev_close,
														   QuoteFields.high,
														   QuoteFields.low
													   };

		/// <summary>
		/// 需要单独设置按格式输出的指标
		/// </summary>
		public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
			new Dictionary<QuoteField, FieldValueFormat>
			{
				{QuoteFields.amplitude, FieldValueFormat.FormatWithPercent},
			};


		public void DecorateData(PrivotecObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
		{
			if (!_fields.Contains(data.FieldInfo)) return;

			var item = datas.FirstOrDefault(t => t.FieldInfo == data.FieldInfo);
			var index = datas.IndexOf(item);
			// The digits are set on the incoming object before the index check, so the passed
			// object is changed even when no row matches and nothing is replaced.
			data.DecimalDigit = GetDecimalDigit(data.FieldInfo);
			if (index == -1) return;
			datas[index] = data;
			
		}

		public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
		{
			// Rows are changed in place and the same collection is returned, so the row order
			// stays as it was queried.
			foreach (var data in datas)
			{
				data.DecimalDigit = GetDecimalDigit(data.FieldInfo);
			}
			return datas;
		}

		public List<QuoteField> GetQueryFields()
		{
			return _fields;
		}

		public void StartUpdate(Security security)
		{
		}

		public void StopUpdate()
		{
		}

		/// <summary>
		/// For example, buy_in gives 5 and high gives 4. Any field other than the two listed gets
		/// 4.
		/// </summary>
		private int GetDecimalDigit(Field field)
		{
			if (field == QuoteFields.buy_in || field == QuoteFields.buy_out)
			{
				return 5;
			}
			else
				return 4;
		}
	}
}
