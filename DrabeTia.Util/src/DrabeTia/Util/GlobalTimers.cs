/*
 * Runs registered callbacks on a shared one-second tick, keyed by each object's hash code. Active
 * entries live in keyValuePairs and paused ones in keyValuePairsCache. Pause and resume only move
 * an entry between the two, so a key sits in at most one of them. On each tick, an active entry
 * fires when the whole seconds since its registration are a positive multiple of its interval.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;

namespace DrabeTia.Util
{
    public class GlobalTimers : ITimerSettable
    {
        private static GlobalTimers _Instance;

        /// <summary>
        /// Creates the shared instance on first access.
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

        private DateTime CurrentTime
        {
            get
            {
                return DateTime.Now;
            }
        }
        System.Timers.Timer timer = new Timer(1000);
        private Dictionary<int, OperationStruct> keyValuePairs = new Dictionary<int, OperationStruct>();
        /// <summary>
        /// Paused entries keep their RegistryTime, so after resuming, firing stays aligned to the
        /// original registration rather than to the resume moment.
        /// </summary>
        private Dictionary<int, OperationStruct> keyValuePairsCache = new Dictionary<int, OperationStruct>();
        private readonly object syncRoot = new object();

        public GlobalTimers()
        {
            timer.Start();
            timer.Elapsed += (sender, e) =>
            {
                lock (syncRoot)
                foreach (var item in keyValuePairs)
                {
                    if (!keyValuePairsCache.ContainsKey(item.Key))
                    {
                        // Truncates to whole seconds. With interval 3, a tick 3.7 s after
                        // registration gives 3, and 3 % 3 == 0, so the callback fires.
                        var timeSpan = (int)((CurrentTime - item.Value.RegistryTime).TotalSeconds);

                        if (timeSpan> 0 && timeSpan % item.Value.timeSpan == 0)
                        {
                            // Task.Run stops a slow callback from holding up the rest of the tick
                            // loop.
                            Task.Run(item.Value.CallableObject);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Removes the key from whichever dictionary holds it; an unknown object is ignored.
        /// </summary>
        public void UnRegistry(ITimerCallBackSettable obj)
        {
            var key = obj.GetHashCode();
            lock (syncRoot)
            {
                if(keyValuePairs.ContainsKey(key))
                {
                    keyValuePairs.Remove(key);
                }

                if(keyValuePairsCache.ContainsKey(key))
                {
                    keyValuePairsCache.Remove(key);
                }
            }
        }

        public int Registry(ITimerCallBackSettable obj,double Interval)
        {
            var key = obj.GetHashCode();
            // Registering a key that is already known, active or paused, changes nothing and keeps
            // the first interval, but the key is still returned.
            lock (syncRoot)
            if (!keyValuePairs.ContainsKey(key) && !keyValuePairsCache.ContainsKey(key))
            {
                var structobject = new OperationStruct() { RegistryTime = CurrentTime, CallableObject = obj.TimerElapedCallBack, InstanceID = key, timeSpan=Interval };
                keyValuePairs.Add(structobject.InstanceID, structobject);
            }

            return key;
        }

        /// <summary>
        /// Only an active entry is moved; pausing a paused or unregistered object does nothing.
        /// </summary>
        public void PauseTimer(ITimerCallBackSettable obj)
        {
            var key = obj.GetHashCode();
            lock (syncRoot)
            if (keyValuePairs.ContainsKey(key))
            {
                var val = keyValuePairs[key];
                keyValuePairs.Remove(key);
                keyValuePairsCache.Add(key, val);
            }
        }

        /// <summary>
        /// Only a paused entry is moved back, with its interval and registration time unchanged.
        /// </summary>
        public void ContinueTimer(ITimerCallBackSettable obj)
        {
            var key = obj.GetHashCode();
            lock (syncRoot)
            if (keyValuePairsCache.ContainsKey(key))
            {
                var val = keyValuePairsCache[key];
                keyValuePairsCache.Remove(key);
                keyValuePairs.Add(key, val);
            }
        }

    }
}
