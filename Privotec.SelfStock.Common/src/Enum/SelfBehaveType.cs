/*
 * Kinds of watchlist action that the merge replays, each with a description attribute.
 */
using System.ComponentModel;

namespace Privotec.SelfStock.Common.Enum
{
	public enum SelfBehaveType
	{
		[Description("新增")]
		Add,
		[Description("删除")]
		Delete,
		[Description("移动")]
		Move,
		[Description("顺序调整")]
		Sort,

	}
}
