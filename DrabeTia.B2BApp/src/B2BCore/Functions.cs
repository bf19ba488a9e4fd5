/*
 * Names optional UI features that can be enabled. The eight members take implicit values 0 to 7 in
 * declaration order, so inserting or reordering members renumbers those after it.
 */
namespace DrabeTia.B2BApp.B2BCore
{
    enum Functions
    {
        // 启动委托交易的快捷委托输入面板。
        Enable_Trading_Button,
        // 启动海外市场快捷委托输入面板。
        Enable_UsaPage,
        // 启动反馈使用
        Enable_FeedBack_Button,
        // 启动观察盘上的客户号提示。
        Enable_WatchBoard_B2BHint,
        // 启动行情10档买卖盘。
        Enable_HongKongBidAskBoard,
        // 启动帮助中心。
        Enable_HelpCetner,
        // 启动选股页面。
        Enable_StockPickingPage,
        // 启动网页交易(Blazer)。
        Enable_BlazerTrade,
    }
}
