using CSharpGMS.Business.Resposne;

namespace CSharpGMS.Business.Events
{
    /// <summary>
    /// 连接消息通知
    /// </summary>
    /// <param name="e"></param>
    public delegate void ConnectEventNofity(ConnectMessageEventArgs e);
    /// <summary>
    /// 收到服务器返回数据
    /// </summary>
    /// <param name="e"></param>
    public delegate void NotifyDataPush(ResponsePack e);
    /// <summary>
    /// 接受数据抽象
    /// </summary>
    /// <param name="e"></param>
    public delegate void PackReceivedEventHandler(ResponsePack e);

}
