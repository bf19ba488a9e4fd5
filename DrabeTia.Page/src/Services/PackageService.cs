/*
 * Turns DataCenter's requests, replies and pushes into packages for the debug window's traffic
 * monitor: the request type of a package names it ("RequestID=Remarks", as the filter list shows),
 * its size and the time it took are measured, and each package that the monitor accepts is handed
 * to the callback that MonitorHandleProcess registered.
 */
using System;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.Page
{
    public class NetworkPackage
    {
        public NetworkPackage(DataRequest request)
        {
            Request = request;
            InstanceID = request.InstanceID;
            Constants.RequestTypeV2Dictionary.TryGetValue(new RequestTypeV2(request.Operation), out var type);
            RequestId = type?.RequestID;
            MarkName = type?.Info.Remarks ?? request.Operation;
            Type = "请求";
            DataStyle = request.Args["securities"] is { } list && list.Count() != 1 || request.Args["block"] is not null ? "All" : "Item";
        }

        public NetworkPackage(DataResponse push)
        {
            Response = push;
            InstanceID = push.InstanceID;
            MarkName = push.PushKey?.Kind;
            Type = "推送";
            DataStyle = "Item";
        }

        public int InstanceID { get; }
        public string RequestId { get; }
        public string Type { get; }
        public string MarkName { get; }
        public string DataStyle { get; }
        public DataRequest Request { get; }
        public DataResponse Response { get; set; }

        public string Status => Response is null ? "等待" : Response.IsBad ? $"失败 {Response.Status}" : "成功";
        public string DataSize => Response is null ? "0" : $"{Response.AsString().Length}";
        /// <summary>The time from the request to its reply, or the time of a push.</summary>
        public string time => Request is null ? DateTime.Now.ToString("HH:mm:ss.fff")
            : Response is null ? Request.Time.ToString("HH:mm:ss.fff") : $"{(DateTime.Now - Request.Time).TotalMilliseconds:0} ms";
    }

    public interface IPackageService
    {
        NetworkPackage Parse<T>(T data);
        void Save(NetworkPackage package, Func<NetworkPackage, bool> accept);
        Task MonitorHandleProcess(Action<NetworkPackage> show);
        void Clear();
    }

    public class PackageService : IPackageService
    {
        public static PackageService Instance { get; } = new PackageService();

        private Action<NetworkPackage> show;

        public NetworkPackage Parse<T>(T data) => data switch
        {
            DataRequest request => new NetworkPackage(request),
            DataResponse response => new NetworkPackage(response),
            _ => null,
        };

        public void Save(NetworkPackage package, Func<NetworkPackage, bool> accept)
        {
            if (package is not null && (accept?.Invoke(package) ?? true))
                show?.Invoke(package);
        }

        public Task MonitorHandleProcess(Action<NetworkPackage> show)
        {
            this.show = show;
            return Task.CompletedTask;
        }

        public void Clear() => show = null;
    }
}
