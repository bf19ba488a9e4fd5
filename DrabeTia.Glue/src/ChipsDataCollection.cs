/*
 * Holds one cost-distribution data set plus totals and block values that callers set; IsValid
 * needs items and a positive AllJeton, and IsReady needs both block values positive.
 */
using Privotec.Core;


namespace DrabeTia.Glue
{
	public class ChipsDataCollection
	{
		public ChipsData Chips { get; private set; }= new ChipsData();

		public long Count
		{
			get
			{
				// A null Chips or Datas counts as zero items, so IsValid turns false instead of
				// throwing.
				if (Chips?.Datas == null)
				{
					return 0;
				}
				return Chips.Datas.Count;
			}
		}


		/// <summary>
		/// 所有的Jeton
		/// </summary>
		public double AllJeton { get; set; }

		/// <summary>
		/// 成本区域内最大的Jeton
		/// </summary>
		public double MaxJeton { get; set; }


		/// <summary>
		/// 最大的图标值
		/// </summary>
		public long MaxPrice { get; set; }

		/// <summary>
		/// 当前Jeton计算出的量化区块个数
		/// </summary>
		public long lDelta { get; set; }

		/// <summary>
		/// 当前Jeton计算出的量化区块大小
		/// </summary>
		public double fDelta { get; set; }

		/// <summary>
		/// 是否已经计算过
		/// </summary>
		public bool IsReady
		{
			get { return lDelta > 0 && fDelta > 0; }
		}

		public bool IsValid
		{
			get
			{
				return Count > 0 && AllJeton > 0;
			}
		}
	}
}
