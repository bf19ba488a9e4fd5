/*
 * DataCenter: the SDK's link to the quote servers of the passport. TryStartAsync opens one session
 * per server group (V2 and V3); a request goes to the session whose service tags it names (the
 * default group otherwise). Every request, reply and push is also raised as an event for the debug
 * monitor. The server clock is read when a session connects.
 */
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    public partial class DataCenter
    {
        public static DataCenter Current { get; } = new DataCenter();

        private readonly List<DataSession> sessionsV2 = new();
        private readonly List<DataSession> sessionsV3 = new();
        private XElement configXml;

        /// <summary>The V2 and V3 server groups of the passport.</summary>
        public IList<DataServerGroup> ServerGroupsV2 { get; set; } = new List<DataServerGroup>();
        public IList<DataServerGroup> ServerGroupsV3 { get; set; } = new List<DataServerGroup>();

        public event Action<DataRequest> Requested;
        public event Action<DataResponse> Responsed;
        public event Action<DataResponse> Pushed;
        public event Action Onlined;
        public event Action Offlined;
        /// <summary>Raised when a server announces that a market starts a new trading day.</summary>
        public event Action<Market> MarketInitial;

        public IEnumerable<IDataSession> CurrentAllSessions
        {
            get { lock (sessionsV2) return sessionsV2.Concat(sessionsV3).ToList(); }
        }

        public bool IsOnline => CurrentAllSessions.Any(s => s.IsOnline);

        /// <summary>Now by the clock of the servers.</summary>
        public DateTime ServerTimeV2
        {
            get
            {
                DataSession session;
                lock (sessionsV2) session = sessionsV2.FirstOrDefault(s => s.IsOnline) ?? sessionsV2.FirstOrDefault();
                return DateTime.Now + (session?.ServerTimeOffset ?? TimeSpan.Zero);
            }
        }

        /// <summary>The DataCenter section of DataCenter.xml beside the program, or an empty one.</summary>
        public XElement ConfigXml
        {
            get
            {
                if (configXml is null)
                {
                    var path = Path.Combine(AppContext.BaseDirectory, "DataCenter.xml");
                    configXml = File.Exists(path) ? XElement.Load(path) : new XElement("DataCenter");
                }
                return configXml;
            }
        }

        public XElement GetConfigXml() => ConfigXml;

        public bool IsWencaiTest => ConfigXml.Element("Debug")?.Element("WencaiTest")?.Attribute("enable")?.Value == "true";

        /// <summary>Opens a session to each server group; true when every V2 group is reached.</summary>
        public async Task<bool> TryStartAsync()
        {
            Stop();
            var v2 = (ServerGroupsV2 ?? new List<DataServerGroup>()).Select(g => (DataSession)new DataSessionV2(g)).ToList();
            var v3 = (ServerGroupsV3 ?? new List<DataServerGroup>()).Select(g => (DataSession)new DataSessionV3(g)).ToList();
            foreach (var session in v2.Concat(v3))
            {
                session.Pushed += r => Pushed?.Invoke(r);
                session.Onlined += _ => Onlined?.Invoke();
                session.Offlined += _ => Offlined?.Invoke();
            }
            lock (sessionsV2)
            {
                sessionsV2.AddRange(v2);
                sessionsV3.AddRange(v3);
            }
            var started = await Task.WhenAll(v2.Concat(v3).Select(s => s.StartAsync()));
            if (v2.Count == 0)
                Logger.Error("DataCenter: the passport names no quote server");
            return v2.Count > 0 && started.Take(v2.Count).All(ok => ok);
        }

        /// <summary>Logs every session off.</summary>
        public void Stop()
        {
            lock (sessionsV2)
            {
                foreach (var session in sessionsV2.Concat(sessionsV3))
                    session.LogOff();
                sessionsV2.Clear();
                sessionsV3.Clear();
            }
        }

        /// <summary>Watches the sessions: one that is offline is started again.</summary>
        public Task StartSessionMonitor()
        {
            if (monitor is null)
                monitor = Task.Run(async () =>
                {
                    while (true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10));
                        foreach (var session in CurrentAllSessions.OfType<DataSession>().Where(s => !s.IsOnline))
                            await session.StartAsync();
                    }
                });
            return Task.CompletedTask;
        }

        private Task monitor;

        /// <summary>The session whose service tags, joined with commas, are the text; the default
        /// group's for an empty text or one of the debug window's "v2/v3 默认服务" labels.</summary>
        public IDataSession FindSessionByTags(string tags) => FindSession(tags, true) ?? FindSession(tags, false);

        private DataSession FindSession(string tags, bool v2)
        {
            lock (sessionsV2)
            {
                var list = v2 ? sessionsV2 : sessionsV3;
                var match = list.FirstOrDefault(s => string.Join(',', s.ServiceTags) == (tags ?? string.Empty)
                                                     || s.ServiceTags.Contains(tags ?? string.Empty));
                if (match is null && (string.IsNullOrEmpty(tags) || tags.StartsWith(v2 ? "v2" : "v3", StringComparison.OrdinalIgnoreCase)))
                    match = list.FirstOrDefault(s => s.ServiceTags.All(string.IsNullOrEmpty)) ?? list.FirstOrDefault();
                return match;
            }
        }

        /// <summary>Moves the session of the tags to the given server.</summary>
        public async Task<SwitchSessionResult> ManuSwitchSession(string tags, IPEndPoint endPoint)
        {
            if (FindSessionByTags(tags) is not DataSession session)
                return new SwitchSessionResult { IsSuccess = false, Message = $"no session for {tags}", EndPoint = endPoint };
            return await session.SwitchAsync(endPoint);
        }

        internal async Task<T> SendAsync<T>(bool v3, string op, JObject args, string tier = "", IDataSession session = null) where T : DataResponse
        {
            var target = session as DataSession ?? FindSession(tier, !v3) ?? FindSession(string.Empty, !v3);
            var request = new DataRequest(op, args);
            Requested?.Invoke(request);
            DataResponse response = target is null
                ? (v3 ? DataResponseV3.Bad(request.InstanceID, "no session") : DataResponseV2.Bad(request.InstanceID, "no session"))
                : await target.SendAsync(request);
            Responsed?.Invoke(response);
            if (op == "realtime" && !response.IsBad)
                foreach (var market in response.Data?["initial"]?.Values<string>() ?? Enumerable.Empty<string>())
                    MarketInitial?.Invoke(Market.Parse(market));
            return response as T ?? (T)(DataResponse)(v3 ? DataResponseV3.Bad(request.InstanceID, "wrong session") : DataResponseV2.Bad(request.InstanceID, "wrong session"));
        }

        internal DataPushJob Subscribe(string kind, JObject args, string tier = "", bool v3 = false)
        {
            var session = FindSession(tier, !v3) ?? FindSession(string.Empty, !v3);
            if (session is null)
                return new DataPushJob(null, kind, args);
            return session.Subscribe(kind, args);
        }

        /// <summary>A hand-typed request of the debug window: "op {json args}".</summary>
        public Task<DataResponseV2> RequestV2(string text) => SendAsync<DataResponseV2>(false, OpOf(text), ArgsOf(text));

        public Task<DataResponseV3> RequestV3(string text) => SendAsync<DataResponseV3>(true, OpOf(text), ArgsOf(text));

        private static string OpOf(string text) => text.Trim().Split(new[] { ' ', '\n', '{' }, 2)[0];

        private static JObject ArgsOf(string text)
        {
            var brace = text.IndexOf('{');
            return brace < 0 ? new JObject() : JObject.Parse(text.Substring(brace));
        }

        /// <summary>Hands a telemetry record to the servers.</summary>
        public async Task PushCbas(string data, bool isAsync)
        {
            var send = SendAsync<DataResponseV2>(false, "cbas", new JObject { ["data"] = data });
            if (!isAsync)
                await send;
        }
    }
}
