using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace Privotec.Core.Protocols
{
    public interface IDataSession
    {
        string[] ServiceTags { get; }
        DataServerGroup Group { get; }
        IPEndPoint ConnectedEndPoint { get; }
        bool IsOnline { get; }
    }

    public class SwitchSessionResult
    {
        public bool IsSuccess { get; init; }
        public string Message { get; init; }
        public IPEndPoint EndPoint { get; init; }
    }

    /// <summary>A TCP session to one server of a group (see QuoteProtocol). When the link drops it
    /// goes offline and tries the group's addresses again until it is back or logged off, then
    /// subscribes its push jobs again.</summary>
    public abstract class DataSession : IDataSession
    {
        private readonly ConcurrentDictionary<long, TaskCompletionSource<JObject>> pending = new();
        private readonly ConcurrentDictionary<DataPushJob, byte> jobs = new();
        private readonly SemaphoreSlim writeGate = new(1, 1);
        private readonly SemaphoreSlim connectGate = new(1, 1);
        private TcpClient client;
        private Stream stream;
        private bool loggedOff;
        private int generation;

        protected DataSession(DataServerGroup group)
        {
            Group = group;
        }

        public DataServerGroup Group { get; }
        public string[] ServiceTags => Group.ServiceTags ?? new[] { "" };
        public IPEndPoint ConnectedEndPoint { get; private set; }
        public bool IsOnline => stream is not null;
        /// <summary>Server clock less local clock, measured at each connection.</summary>
        public TimeSpan ServerTimeOffset { get; private set; }
        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(15);
        public static TimeSpan ReconnectDelay { get; set; } = TimeSpan.FromSeconds(1);

        public event Action<DataSession> Onlined;
        public event Action<DataSession> Offlined;
        public event Action<DataResponse> Pushed;

        protected abstract DataResponse MakeResponse(int instanceId, int status, string message, JToken data, bool isPush);

        /// <summary>Connects to the first address of the group that answers.</summary>
        public async Task<bool> StartAsync()
        {
            loggedOff = false;
            foreach (var address in await Group.GetAddressList())
                if (await ConnectAsync(new IPEndPoint(address, Group.Port)))
                    return true;
            return false;
        }

        /// <summary>Drops the current link, if any, and connects to the end point; the jobs follow.</summary>
        public async Task<SwitchSessionResult> SwitchAsync(IPEndPoint endPoint)
        {
            loggedOff = false;
            var ok = await ConnectAsync(endPoint);
            return new SwitchSessionResult { IsSuccess = ok, EndPoint = endPoint, Message = ok ? "ok" : $"{endPoint} unreachable" };
        }

        private async Task<bool> ConnectAsync(IPEndPoint endPoint)
        {
            await connectGate.WaitAsync();
            try
            {
                var tcp = new TcpClient();
                try
                {
                    using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                    await tcp.ConnectAsync(endPoint, cts.Token);
                }
                catch (Exception e) when (e is SocketException or OperationCanceledException)
                {
                    tcp.Dispose();
                    Logger.Warning($"quote server {endPoint} unreachable: {e.Message}");
                    return false;
                }
                Close();
                var gen = Interlocked.Increment(ref generation);
                client = tcp;
                stream = tcp.GetStream();
                ConnectedEndPoint = endPoint;
                _ = Task.Run(() => ReadLoop(stream, gen));
                var hello = await SendAsync(new DataRequest("hello", new JObject { ["tags"] = new JArray(ServiceTags) }));
                if (!hello.IsBad && hello.Data?["time"] is { } time)
                    ServerTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)time).LocalDateTime - DateTime.Now;
                foreach (var job in jobs.Keys)
                    await SubscribeOnServer(job);
                Onlined?.Invoke(this);
                return true;
            }
            finally
            {
                connectGate.Release();
            }
        }

        private void Close()
        {
            Interlocked.Increment(ref generation);
            stream = null;
            client?.Dispose();
            client = null;
            foreach (var id in pending.Keys)
                if (pending.TryRemove(id, out var waiter))
                    waiter.TrySetResult(null);
        }

        private async Task ReadLoop(Stream from, int gen)
        {
            while (await QuoteProtocol.ReadFrameAsync(from) is { } frame)
            {
                if (frame["push"] is { } push)
                {
                    var id = (long)push;
                    var job = jobs.Keys.FirstOrDefault(j => j.SubscriptionId == id);
                    var response = MakeResponse(0, 0, null, frame["data"], true);
                    if (job is not null)
                        response.PushKey = new PushKey(job.Kind, job.Args);
                    job?.OnPushed(response);
                    Pushed?.Invoke(response);
                }
                else if (pending.TryRemove((long)frame["id"], out var waiter))
                    waiter.TrySetResult(frame);
            }
            if (gen != Volatile.Read(ref generation))
                return; // replaced by a switch
            Close();
            Offlined?.Invoke(this);
            _ = Task.Run(Reconnect);
        }

        private async Task Reconnect()
        {
            while (!loggedOff && !IsOnline)
            {
                await Task.Delay(ReconnectDelay);
                if (loggedOff || IsOnline)
                    return;
                var last = ConnectedEndPoint;
                var candidates = (await Group.GetAddressList()).Select(a => new IPEndPoint(a, Group.Port)).ToList();
                if (last is not null && !candidates.Contains(last))
                    candidates.Insert(0, last);
                foreach (var endPoint in candidates)
                    if (!loggedOff && await ConnectAsync(endPoint))
                        return;
            }
        }

        public async Task<DataResponse> SendAsync(DataRequest request)
        {
            var to = stream;
            if (to is null)
                return MakeResponse(request.InstanceID, -1, "session offline", null, false);
            var waiter = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[request.InstanceID] = waiter;
            try
            {
                await QuoteProtocol.WriteFrameAsync(to, new JObject { ["id"] = request.InstanceID, ["op"] = request.Operation, ["args"] = request.Args }, writeGate);
                var reply = await waiter.Task.WaitAsync(RequestTimeout);
                if (reply is null)
                    return MakeResponse(request.InstanceID, -1, "session closed", null, false);
                return MakeResponse(request.InstanceID, (int?)reply["status"] ?? -1, (string)reply["msg"], reply["data"], false);
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or TimeoutException or SocketException)
            {
                return MakeResponse(request.InstanceID, -1, e.Message, null, false);
            }
            finally
            {
                pending.TryRemove(request.InstanceID, out _);
            }
        }

        internal DataPushJob Subscribe(string kind, JObject args)
        {
            var job = new DataPushJob(this, kind, args);
            jobs[job] = 0;
            _ = SubscribeOnServer(job);
            return job;
        }

        private async Task SubscribeOnServer(DataPushJob job)
        {
            var args = (JObject)job.Args.DeepClone();
            args["kind"] = job.Kind;
            var reply = await SendAsync(new DataRequest("subscribe", args));
            if (!reply.IsBad)
                job.SubscriptionId = (long)reply.Data["sub"];
        }

        internal void Unsubscribe(DataPushJob job)
        {
            if (jobs.TryRemove(job, out _) && IsOnline)
                _ = SendAsync(new DataRequest("unsubscribe", new JObject { ["sub"] = job.SubscriptionId }));
        }

        /// <summary>Stops every push job and closes the link for good.</summary>
        public void LogOff()
        {
            loggedOff = true;
            foreach (var job in jobs.Keys.ToList())
                job.Stop();
            Close();
        }
    }

    public class DataSessionV2 : DataSession
    {
        public DataSessionV2(DataServerGroup group) : base(group) { }

        protected override DataResponse MakeResponse(int instanceId, int status, string message, JToken data, bool isPush)
            => new DataResponseV2 { InstanceID = instanceId, Status = status, Message = message, Data = data, IsPush = isPush };
    }

    public class DataSessionV3 : DataSession
    {
        public DataSessionV3(DataServerGroup group) : base(group) { }

        protected override DataResponse MakeResponse(int instanceId, int status, string message, JToken data, bool isPush)
            => new DataResponseV3 { InstanceID = instanceId, Status = status, Message = message, Data = data, IsPush = isPush };
    }
}
