namespace DrabeTia.B2BApp.B2BCore
{
	/// <summary>
	/// 对外界的接口
	/// </summary>
	public enum TradeChangeShowMode
	{
		Nochange = 0,	// 不进行窗口的切换
		Exchange = 1,	// 将显示的切换到指定的模块
		Maximize = 2,	// 设置指定模块的窗口大小为最大化
		Minimize = 3,	// 设置指定模块的窗口大小为最小化
		Normal = 4		// 设置命令窗口大小为正常状态
	}
	interface ITradeB2BCommand
	{

		// 交易程序文件名（在交易模块目录下）
		string TradeExe { get; }
	}
}
