using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 期货交易所页面：把板块下的品种名称交给页面生成品种标签
    /// </summary>
    public delegate void FuturesKindDataHandle(List<string> nameList, Block block);

    /// <summary>
    /// 主窗口标题页签切换时通知选中的序号
    /// </summary>
    public delegate void ChangeNavigateIndex(int index);
}
