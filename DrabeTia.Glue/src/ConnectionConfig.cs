/*
 * Plain server settings: a named group of candidate IP addresses, the address in use and its port,
 * plus a per-address state and speed.
 */
namespace DrabeTia.Glue
{
    using System.Collections.Generic;

    using Privotec.Core;

    using Newtonsoft.Json;

    #region 1.2具体数据结构

    #region 1.2.1服务器配置

    public class ServerAddressesMode
    {
        public string GroupName { get; set; } = string.Empty;

        public List<System.Net.IPAddress> ServerAddresses { get; set; } = new List<System.Net.IPAddress>();

        public System.Net.IPAddress CurrentServerAddress { get; set; }

        public ushort ServerPort { get; set; }
    }

    /// <summary>
    /// As a struct, its default State is NOT_RESPONDING because that member is zero, and its
    /// default Speed is 0.
    /// </summary>
    public struct ServerAddressSpeedMode
    {
        public enum ServerAddressState
        {
            NOT_RESPONDING = 0,
            FAST,
            NORMAL,
            SLOW,
            TEST_SPEED,
            // the names the server picker and its view model use for the same states
            Unknown = NOT_RESPONDING,
            Fast = FAST, Cool = FAST,
            Medinum = NORMAL, General = NORMAL,
            Slow = SLOW, Heavy = SLOW,
            Request = TEST_SPEED
        }

        public ServerAddressState State { get; set; }

        public ulong Speed { get; set; }
    }

    /// <summary>The group and address picked in the server picker, handed to the view model's click command.</summary>
    public class ServerAddressClickArgs
    {
        public string GroupName { get; set; }

        public System.Net.IPAddress ServerAddress { get; set; }
    }

    #endregion 1.2.1服务器配置

    #endregion 1.2具体数据结构
}
