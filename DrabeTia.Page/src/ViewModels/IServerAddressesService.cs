using DrabeTia.Glue;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 站点选择器的服务：列出 v2/v3 站点组、切换站点、测速
    /// </summary>
    public interface IServerAddressesService
    {
        Task<IEnumerable<ServerAddressesMode>> GetV2ServerAddresses();

        Task<IEnumerable<ServerAddressesMode>> GetV3ServerAddresses();

        Task<bool> SwitchServer(string groupName, IPAddress ipAddress, ushort port);

        Task<ServerAddressSpeedMode> GetAddressSpeed(IPEndPoint ipEndPoint);
    }
}
