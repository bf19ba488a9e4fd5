/*
 * Shows key data for one security and replaces eight raw large-order buy and sell money fields
 * with three derived rows: inflow, outflow and net inflow. DecorateDatas stores the eight raw
 * values in _calculateValues, keeps the other rows, appends the derived rows and remembers the
 * resulting collection in _datas. StartUpdate registers with the global timer, whose callback
 * fetches the eight fields again, updates _calculateValues and overwrites the derived rows in
 * _datas. StopUpdate clears the security and unregisters. DecorateData skips the raw fields, so
 * pushed updates never bring them back into the panel.
 */
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Page.Strategy
{
	internal class ImportantDataStrategyTHSI : IImportantDataStrategy, ITimerCallBackSettable
	{
		/// <summary>
		/// The collection last returned by DecorateDatas. The timer callback writes the derived
		/// rows into it by position.
		/// </summary>
		private PrivotecObservableCollection<SecurityWatchData> _datas;

		/// <summary>
		/// The first eight entries are ordinary rows. The eight money fields after them are
		/// requested only to compute the derived rows and are never shown.
		/// </summary>
		private readonly List<QuoteField> _fields = new()
													   {
														   QuoteFields.high,
														   QuoteFields.latest_transaction_volume,
														   QuoteFields.low,
														   QuoteFields.transaction_volume,
														   QuoteFields.amplitude,
														   QuoteFields.volume_ratio,
														   QuoteFields.DadanJingE,
														   QuoteFields.transaction_amount,
														   // 流入 流出 代替 资金流入流出
														   QuoteFields.BIGBUYMONEY1,
														   QuoteFields.BIGBUYMONEY2,
														   QuoteFields.P_BIGBUYMONEY1,
														   QuoteFields.P_BIGBUYMONEY2,
														   QuoteFields.BIGSELLMONEY1,
														   QuoteFields.BIGSELLMONEY2,
														   QuoteFields.P_BIGSELLMONEY1,
														   QuoteFields.P_BIGSELLMONEY2,
													   };

		private readonly List<QuoteField> _calculateFields = new()
																 {
                                                                     // 流入 流出 代替 资金流入流出
                                                                     QuoteFields.BIGBUYMONEY1,
																	 QuoteFields.BIGBUYMONEY2,
																	 QuoteFields.P_BIGBUYMONEY1,
																	 QuoteFields.P_BIGBUYMONEY2,
																	 QuoteFields.BIGSELLMONEY1,
																	 QuoteFields.BIGSELLMONEY2,
																	 QuoteFields.P_BIGSELLMONEY1,
																	 QuoteFields.P_BIGSELLMONEY2,
																 };
		/// <summary>
		/// Latest raw value per money field. It is filled by DecorateDatas and updated by each
		/// timer tick.
		/// </summary>
		private readonly Dictionary<Field, long> _calculateValues= new Dictionary<Field, long>();

		

		/// <summary>
		/// 需要单独设置按格式输出的指标
		/// </summary>
		public Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField { get; } =
			new Dictionary<QuoteField, FieldValueFormat>
			{
				{QuoteFields.amplitude, FieldValueFormat.FormatWithPercent},
			};

		private Security _security;

		public void DecorateData(PrivotecObservableCollection<SecurityWatchData> datas, SecurityWatchData data)
		{
			// Raw money updates are discarded here. The derived rows change only on timer ticks.
			if (_calculateFields.Contains(data.FieldInfo))
			{
				//计算特殊流入流出，这个在定时器中完成
				return;
			}
			else
			{
				var item = datas.FirstOrDefault(t => t.FieldInfo == data.FieldInfo);
				var index = datas.IndexOf(item);
				if (index == -1) return;
				datas[index] = data;
			}
		}

		public PrivotecObservableCollection<SecurityWatchData> DecorateDatas(PrivotecObservableCollection<SecurityWatchData> datas)
		{
			// Cleared so that a field whose new value does not parse leaves no stale entry.
			// GetSecurityWatches then shows "--" for all three rows.
			_calculateValues.Clear();
			var results = new PrivotecObservableCollection<SecurityWatchData>();
			foreach (var data in datas)
			{
				if (_calculateFields.Contains(data.FieldInfo))
				{
					if (long.TryParse(data.FieldValue.ToString(), out var value))
					{
						_calculateValues.Add(data.FieldInfo, value);
					}
				}
				else
					results.Add(data);
			}

			// The three derived rows always come after the kept rows. With the eight ordinary
			// fields present, they sit at indexes 8 to 10.
			GetSecurityWatches().ForEach(t => results.Add(t));
			_datas = results;
			return results;
		}

		public List<QuoteField> GetQueryFields()
		{
			return _fields;
		}

		public void StartUpdate(Security security)
		{
			// Set before registering, because the timer callback returns early while _security is
			// null.
			_security = security;
			GlobalTimers.Instance.UnRegistry(this);
			GlobalTimers.Instance.Registry(this, 8);
		}

		public void StopUpdate()
		{
			_security = null;
			GlobalTimers.Instance.UnRegistry(this);
		}

		/// <summary>
		/// Sums the four buy values and the four sell values, then divides each by 10000 using
		/// integer division. For example, a buy sum of 123456789 gives 12345, and a sell sum of
		/// 23456789 gives 2345. The net row is then 12345 - 2345 = 10000 as a double.
		/// </summary>
		private List<SecurityWatchData> GetSecurityWatches()
		{
			List<SecurityWatchData> prices = new List<SecurityWatchData>();
			try
			{
				SecurityWatchData inFlow = new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLLR,
					FieldValue = (_calculateValues[QuoteFields.BIGBUYMONEY1] + _calculateValues[QuoteFields.BIGBUYMONEY2] + _calculateValues[QuoteFields.P_BIGBUYMONEY1] + _calculateValues[QuoteFields.P_BIGBUYMONEY2]) / 10000
				};
				prices.Add(inFlow);
				SecurityWatchData inFlowOut = new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLLC,
					FieldValue = (_calculateValues[QuoteFields.BIGSELLMONEY1] + _calculateValues[QuoteFields.BIGSELLMONEY2] + _calculateValues[QuoteFields.P_BIGSELLMONEY1] + _calculateValues[QuoteFields.P_BIGSELLMONEY2]) / 10000
				};
				prices.Add(inFlowOut);

				prices.Add(new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLJLR,
					FieldValue = Convert.ToDouble(inFlow.FieldValue) - Convert.ToDouble(inFlowOut.FieldValue)
				});
			}
			catch (Exception)
			{
				prices.Clear();
				prices.Add(new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLLR,
					FieldValue = "--"
				});
				prices.Add(new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLLC,
					FieldValue = "--"
				});
				prices.Add(new SecurityWatchData
				{
					FieldInfo = QuoteFields.ZLJLR,
					FieldValue = "--"
				});
			}
			return prices;
		}

		/// <summary>
		/// 这里负责将计算的流入流出指标更新到最后三项中
		/// </summary>
		public async void TimerElapedCallBack()
		{
			if (_security == null) return;
			var security = _security;
			try
			{
				var tmp = await FetchHelper.FetchWatchSecurityData(security, _calculateFields);
				if (!ReferenceEquals(security, _security)) return;
				foreach (var sft in tmp)
				{
					if (_calculateValues.ContainsKey(sft.FieldInfo))
					{
						_calculateValues[sft.FieldInfo] = Convert.ToInt64(sft.FieldValue);
					}
					else
					{
						_calculateValues.Add(sft.FieldInfo, Convert.ToInt64(sft.FieldValue));
                    }
				}

				// The derived rows overwrite positions 8, 9 and 10 of _datas. This matches the
				// layout DecorateDatas builds when exactly eight ordinary rows come before them.
				var flow = GetSecurityWatches();
				for (int i = 0; i < flow.Count; i++)
				{
					_datas[i + 8] = flow[i];
				}
            }
			catch (Exception e)
			{
				Privotec.Core.Protocols.Logger.Warning("计算流入流出转换数据失败：" + e.StackTrace, true);
			}
		}
	}
}
