/*
 * Provides the fixed quote fields shown in the key-data panel for gold contracts, including
 * settlement price, previous settlement and position change. Values pass through unchanged:
 * DecorateDatas returns its input, and DecorateData swaps in an update only when its field is both
 * listed here and already present as a row. No security or timer state is kept, so StartUpdate and
 * StopUpdate are empty.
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
	internal class ImportantDataStrategyShangHaiGold : IImportantDataStrategy
	{
		/// <summary>
		/// Used both as the request list and as the filter for incoming updates.
		/// </summary>
		readonly List<QuoteField> _fields = new()
			{
				QuoteFields.latest,
				QuoteFields.open,
				QuoteFields.futures_rise_amount,
				QuoteFields.prev_close,
				QuoteFields.futures_rise_percentage,
				QuoteFields.high,
				QuoteFields.amplitude,
				QuoteFields.low,
				QuoteFields.latest_transaction_volume,
				QuoteFields.index_futures_average,
				QuoteFields.transaction_volume,
				QuoteFields.transaction_amount,
				QuoteFields.upperlim,
				QuoteFields.lowerlim,
				QuoteFields.settlement_price,
				QuoteFields.pre_settlement,
				QuoteFields.position_increase_daily,
				QuoteFields.position,
				QuoteFields.out_volume,
				QuoteFields.in_volume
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
			// Updates for fields not listed in _fields are discarded before the row lookup.
			if (!_fields.Contains(data.FieldInfo)) return;

			var item = datas.FirstOrDefault(t => t.FieldInfo == data.FieldInfo);
			var index = datas.IndexOf(item);
			if (index == -1) return;
			datas[index] = data;
		}

		public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
		{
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
