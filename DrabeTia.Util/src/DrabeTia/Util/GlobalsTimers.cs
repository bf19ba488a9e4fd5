/*
 * A single shared one-second System.Timers.Timer drives periodic callbacks for registered objects.
 * Registry stores each object under its GetHashCode together with the registration time and
 * interval. On each tick, every active entry whose whole elapsed seconds are positive and a
 * multiple of its interval has its TimerElapedCallBack queued with Task.Run. PauseTimer moves an
 * entry from keyValuePairs to keyValuePairsCache and ContinueTimer moves it back, keeping the
 * original registration time; UnRegistry removes it from both. Both dictionaries are touched only
 * under syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;

namespace DrabeTia.Util
{
    /// <summary>
    /// 全局的默认控制计数器，定时的工作全部有他接管
    /// </summary>
    public class GlobalTimers : ITimerSettable
    {
        static GlobalTimers _Instance;
        /// <summary>
        /// The constructor is public, so any instance created outside Instance runs its own
        /// separate timer.
        /// </summary>
        public static GlobalTimers Instance
        {
            get
            {
                if(_Instance == null)
                {
                    _Instance = new GlobalTimers();
                }
                return _Instance;
            }
        }

        DateTime CurrentTime { get => DateTime.Now; }

        /// <summary>
        /// Ticks every 1000 ms. Elapsed is raised on thread-pool threads, which is why every
        /// dictionary access takes syncRoot.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(1000);

        /// <summary>
        /// Active entries, keyed by the registered object's hash code.
        /// </summary>
        Dictionary<int, OperationStruct> keyValuePairs = new Dictionary<int, OperationStruct>();
        /// <summary>
        /// Paused entries; they keep their data so that they can be resumed.
        /// </summary>
        Dictionary<int, OperationStruct> keyValuePairsCache = new Dictionary<int, OperationStruct>();
        readonly object syncRoot = new object();

        public GlobalTimers()
        {
            this.timer.Start();
            this.timer.Elapsed += new ElapsedEventHandler((s, e) =>
            {
                lock (syncRoot)
                foreach(KeyValuePair<int, OperationStruct> item in keyValuePairs)
                {
                    if (keyValuePairsCache.ContainsKey(item.Key))
                        continue;

                    // Truncated to whole seconds. With interval 5 the callback fires at 5, 10, 15
                    // s; with interval 2.5 it fires at 5 and 10 s; an interval of 0 gives NaN and
                    // never fires.
                    int elapsedTime = (int) (CurrentTime - item.Value.RegistryTime).TotalSeconds;
                    if (elapsedTime > 0 && elapsedTime % item.Value.timeSpan == 0)
                    {
                        // Queued rather than called inline, so the lock is held only for
                        // scheduling; a slow callback can overlap later ticks.
                        Task.Run(item.Value.CallableObject);
                    }
                }
            });
        }

        public void UnRegistry(ITimerCallBackSettable obj)
        {
            // The hash code is the identity, so two objects with equal hash codes share one slot.
            int instanceID = obj.GetHashCode();
            lock (syncRoot)
            {
                if (keyValuePairs.ContainsKey(instanceID))
                {
                    keyValuePairs.Remove(instanceID);
                }
                if (keyValuePairsCache.ContainsKey(instanceID))
                {
                    keyValuePairsCache.Remove(instanceID);
                }
            }
        }

        public int Registry(ITimerCallBackSettable obj, double Interval)
        {
            int instanceID = obj.GetHashCode();
            // Registering again leaves the existing entry and its interval unchanged; the id is
            // returned either way.
            lock (syncRoot)
            if (!keyValuePairs.ContainsKey(instanceID) && !keyValuePairsCache.ContainsKey(instanceID))
            {
                OperationStruct operation = new OperationStruct()
                {
                    RegistryTime = CurrentTime,
                    CallableObject = new Action(obj.TimerElapedCallBack),
                    InstanceID = instanceID,
                    timeSpan = Interval
                };
                keyValuePairs.Add(operation.InstanceID, operation);
            }
            return instanceID;
        }

        public void PauseTimer(ITimerCallBackSettable obj)
        {
            int instanceID = obj.GetHashCode();
            lock (syncRoot)
            if (keyValuePairs.ContainsKey(instanceID))
            {
                OperationStruct operation = keyValuePairs[instanceID];
                keyValuePairs.Remove(instanceID);
                // RegistryTime is kept, so after ContinueTimer the firings stay in step with the
                // original registration.
                keyValuePairsCache.Add(instanceID, operation);
            }
        }

        public void ContinueTimer(ITimerCallBackSettable obj)
        {
            int instanceID = obj.GetHashCode();
            lock (syncRoot)
            if (keyValuePairsCache.ContainsKey(instanceID))
            {
                OperationStruct operation = keyValuePairsCache[instanceID];
                keyValuePairsCache.Remove(instanceID);
                keyValuePairs.Add(instanceID, operation);
            }
        }
    }

    /// <summary>
    /// 计数器注册的结构体
    /// </summary>
    class OperationStruct
    {
        public DateTime RegistryTime { get; set; }
        public Action CallableObject { get; set; }
        public int InstanceID { get; set; }
        /// <summary>
        /// Interval in seconds, checked against whole elapsed seconds on each tick.
        /// </summary>
        public double timeSpan { get; set; }
    }
}
