using Newtonsoft.Json.Linq;

namespace Privotec.Core.Protocols
{
    public delegate void DataPushedHandler(DataPushJob pushJob, DataResponse response);

    /// <summary>A subscription held by a session: the server pushes to it until it is stopped. A
    /// session that reconnects or switches server subscribes its jobs again.</summary>
    public class DataPushJob
    {
        /// <summary>A job with no subscription yet (a placeholder the bottom index strip replaces).</summary>
        public DataPushJob() { }

        internal DataPushJob(DataSession session, string kind, JObject args)
        {
            Session = session;
            Kind = kind;
            Args = args;
        }

        internal DataSession Session { get; }
        internal string Kind { get; }
        internal JObject Args { get; }
        internal long SubscriptionId { get; set; }

        public bool IsStopped { get; private set; }

        public event DataPushedHandler Pushed;

        internal void OnPushed(DataResponse response) => Pushed?.Invoke(this, response);

        public void Stop()
        {
            if (IsStopped)
                return;
            IsStopped = true;
            Session?.Unsubscribe(this);
        }
    }
}
