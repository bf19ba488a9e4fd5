/*
 * Builds the server picker from the data center's v2 and v3 server groups. It lets the user switch
 * a group's live session to a chosen address and grades each address's measured latency.
 * UpdateServers asks the service for both group lists and publishes them only when at least one
 * entry came back. ClickServerCommand records the chosen address on its group, then asks the
 * service to switch. The group name built during listing is the same tag string later used to find
 * and switch that group's session.
 */
using Privotec.Core.Protocols;
using DrabeTia.Util.Inherit;
using DrabeTia.Util;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.Page.ViewModels
{

    public class ServerAddressesViewModel : ViewModelBase
    {

        private IEnumerable<ServerAddressesMode> _serverAddressesMode;
        public IEnumerable<ServerAddressesMode> ServerAddressesMode
        {
            get { return _serverAddressesMode; }
            set
            {
                this.RaiseAndSetIfChanged(ref _serverAddressesMode, value);
            }
        }

        public ReactiveCommand<ServerAddressClickArgs, System.Reactive.Unit> ClickServerCommand { get; private set; }
        public ReactiveCommand<IPEndPoint, Task<ServerAddressSpeedMode>> GetAddressSpeedCommand { get; private set; }

        /// <summary>
        /// Uses the built-in service, which reads DataCenter.Current directly.
        /// </summary>
        public ServerAddressesViewModel() : this(new ServerAddressesService())
        { }

        private readonly IServerAddressesService _serverAddressesService = null;
        public ServerAddressesViewModel(IServerAddressesService serverAddressesService)
        {
            _serverAddressesService = serverAddressesService;

            ClickServerCommand = ReactiveCommand.Create<ServerAddressClickArgs>(ClickServerHandle);
			GetAddressSpeedCommand = ReactiveCommand.Create<IPEndPoint, Task<ServerAddressSpeedMode>>(GetAddressSpeedHandle);
        }
        /// <summary>
        /// Both fetches are awaited before anything is added, so if the v3 fetch throws, the v2
        /// results are dropped as well.
        /// </summary>
        public async Task UpdateServers()
        {
            if (_serverAddressesService == null)
            {
                return;
            }

            var servers = new List<ServerAddressesMode>();

            try
            {
                var v2ServerAddresses = await _serverAddressesService.GetV2ServerAddresses();
                var v3ServerAddresses = await _serverAddressesService.GetV3ServerAddresses();
                if (v2ServerAddresses != null)
                {
                    servers.AddRange(v2ServerAddresses);
                }
                if (v3ServerAddresses != null)
                {
                    servers.AddRange(v3ServerAddresses);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("请求站点异常: " + ex.ToString());
            }

            // An empty or failed refresh leaves the previously published list in place rather than
            // clearing it.
            if (servers != null && servers.Count > 0)
            {
                ServerAddressesMode = servers;
            }
        }
        public async void ClickServerHandle(ServerAddressClickArgs args)
        {
            if (ServerAddressesMode == null || _serverAddressesService == null)
                return;

            // Matches by GroupName, so the first group with that name receives the choice.
            var group = ServerAddressesMode.FirstOrDefault(item => item.GroupName == args.GroupName);
            group.CurrentServerAddress = args.ServerAddress;

            // The group's stored port is used with the chosen address to form the target endpoint.
            await _serverAddressesService.SwitchServer(args.GroupName, args.ServerAddress, group.ServerPort);
        }
		public async Task<ServerAddressSpeedMode> GetAddressSpeedHandle(IPEndPoint ipEndPoint)
		{
            return await _serverAddressesService.GetAddressSpeed(ipEndPoint);
		}
    }

    class ServerAddressesService : IServerAddressesService
    {
        public ServerAddressesService()
        {
        }

        /// <summary>
        /// Returns false and logs when the group has no session or no connected endpoint, when the
        /// connected address equals the chosen address, or when the switch result is missing or
        /// unsuccessful.
        /// </summary>
        public async Task<bool> SwitchServer(string groupName,IPAddress ipAddress, ushort port)
        {
            if (string.IsNullOrEmpty(groupName) || ipAddress == null)
            {
                throw new ArgumentNullException(nameof(ipAddress));
            }

            var session = Privotec.Core.DataCenter.Current.FindSessionByTags(groupName);

            if (session?.ConnectedEndPoint == null || session.ConnectedEndPoint.Address.Equals(ipAddress))
            {
                Logger.Error($"站点：{ipAddress.ToString()}:{port.ToString()} 切换失败");
                return false;
            }

            var switchResult = await Privotec.Core.DataCenter.Current.ManuSwitchSession(groupName, new IPEndPoint(ipAddress, port));
            if (switchResult == null || !switchResult.IsSuccess)
            {
                Logger.Error($"站点：{ipAddress.ToString()}:{port.ToString()} 切换失败");
                return false;
            }

            Logger.Info("站点切换成功：" + ipAddress.ToString() + ":" + port.ToString());
            return true;
        }

        public async Task<IEnumerable<ServerAddressesMode>> GetV2ServerAddresses()
        {
            return await GetServerAddresses(Privotec.Core.DataCenter.Current.ServerGroupsV2, "v2 默认服务");
        }

        public async Task<IEnumerable<ServerAddressesMode>> GetV3ServerAddresses()
        {
            return await GetServerAddresses(Privotec.Core.DataCenter.Current.ServerGroupsV3, "v3 默认服务");
        }

        /// <summary>
        /// Each group becomes one entry. Example: service tags ["a", "b"] give the name "a,b", and
        /// no tags give the default label. That name is then used to look up the current session's
        /// address.
        /// </summary>
        public async Task<IEnumerable<ServerAddressesMode>> GetServerAddresses(IList<DataServerGroup> dataServerGroups,string defaultServerName)
        {
            var serverAddressesModes = new List<ServerAddressesMode>();

            foreach(var serverGroup in dataServerGroups)
            {
                var ipAddresses = new List<IPAddress>();
                var serverAddressesMode = new ServerAddressesMode();

                serverAddressesMode.GroupName = defaultServerName;
                var tagString = string.Join(',',serverGroup.ServiceTags);
                if (!string.IsNullOrEmpty(tagString))
                {
                    serverAddressesMode.GroupName = tagString;
                }
                serverAddressesMode.CurrentServerAddress = GetCurrentIPAddressByGroupName(serverAddressesMode.GroupName);
                serverAddressesMode.ServerPort = serverGroup.Port;

                // Awaited one group at a time, so groups are listed in input order.
                var serverAddresses = await serverGroup.GetAddressList();
                foreach(var address in serverAddresses)
                {
                    ipAddresses.Add(address);
                }
                serverAddressesMode.ServerAddresses = ipAddresses;
                serverAddressesModes.Add(serverAddressesMode);
            }

            return serverAddressesModes;
        }

        public IPAddress? GetCurrentIPAddressByGroupName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException(nameof(groupName));
            }

            var session = GetCurrentSessionByGroupName(groupName);
            return session?.ConnectedEndPoint?.Address;
        }

        public IDataSession? GetCurrentSessionByGroupName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException(nameof(groupName));
            }

            var session = Privotec.Core.DataCenter.Current.FindSessionByTags(groupName);
            return session;
        }

        /// <summary>
        /// Latency bands: under 100 ms is Cool, 100 to 499 ms is General, 500 ms and above is
        /// Heavy. Example: 250 ms gives General. An unsuccessful reply keeps speed 0 and state
        /// Unknown.
        /// </summary>
        public async Task<ServerAddressSpeedMode> GetAddressSpeed(IPEndPoint ipEndPoint)
        {
            ServerAddressSpeedMode result = default;
            ulong speed = 0;

            ServerAddressSpeedMode.ServerAddressState state = ServerAddressSpeedMode.ServerAddressState.Unknown;
            SpeedResult pingReply = null;
            try
            {
                pingReply = await SpeedSession.SpeedAsync(ipEndPoint);
            }
            catch(Exception ex)
            {
                Logger.Error("站点测试异常 " + ex.ToString());
                // An exception while measuring returns the default value without setting speed or
                // state.
                return result;
            }

            if (pingReply.IsSuccess)
            {
                speed = pingReply.TotalMilliseconds;
                if(speed < 100)
                {
                    state = ServerAddressSpeedMode.ServerAddressState.Cool;
                }
                else if( speed < 500)
                {
                    state = ServerAddressSpeedMode.ServerAddressState.General;
                }
                else
                {
                    state = ServerAddressSpeedMode.ServerAddressState.Heavy;
                }
            }

            result.Speed = speed;
            result.State = state;

            return result;
        }
    }
}
