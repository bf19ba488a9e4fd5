/*
 * Gives a fixed list of quote fields for the key-data panel and passes through incoming updates
 * without reformatting them. GetQueryFields always returns the same list, DecorateDatas returns
 * its input unchanged, and DecorateData replaces the row whose field matches an update. The
 * strategy keeps no per-security state, so StartUpdate and StopUpdate do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util.Inherit;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
	internal class ImportantDataStrategyHSI : IImportantDataStrategy
	{
		/// <summary>
		/// The query list, and also the filter DecorateData uses for incoming updates. Its order
		/// decides the order of the fields requested.
		/// </summary>
		private readonly List<QuoteField> _fields = new()
														 {
															 QuoteFields.latest,
															 QuoteFields.open,
															 QuoteFields.rise_amount,
															 QuoteFields.high,
															 QuoteFields.rise_percentage,
															 QuoteFields.low,
															 QuoteFields.transaction_volume,
															 QuoteFields.volume_ratio,
															 QuoteFields.transaction_amount,
															 QuoteFields.latest_transaction_volume,
															 QuoteFields.amplitude,
															 QuoteFields.prev_close,
															 QuoteFields.bid_count,
															 QuoteFields.rise_count,
															 QuoteFields.ask_count,
															 QuoteFields.PPJS,
															 QuoteFields.price_to_earning_ratio_new,
															 QuoteFields.fall_count,
															 QuoteFields.BUYMONEY5,
															 QuoteFields.SELLMONEY5,
															 QuoteFields.total_capitalization,
															 QuoteFields.shared_capitalization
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
			// Updates for fields outside _fields are ignored, and so are fields listed there that
			// have no row yet (index -1 below).
			if (!_fields.Contains(data.FieldInfo)) return;

			var item = datas.FirstOrDefault(t => t.FieldInfo == data.FieldInfo);
			var index = datas.IndexOf(item);
			if (index == -1) return;
			datas[index] = data;
		}

		public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
		{
			// The first result needs no change, so the same collection instance comes back.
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
	}
}
