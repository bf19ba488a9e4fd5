using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Privotec.Sdk
{
    /// <summary>
    /// Keeps frequent UI refreshes from piling up. Each callback (the same delegate) has one slot:
    /// ExecuteLatest runs it once no new call came for the delay, with the last argument;
    /// ExecuteCurrent runs it at most once per interval, the calls inside an interval folding into
    /// one run at its end with the last argument.
    /// </summary>
    public static class RefreshWithoutLagging
    {
        private sealed class Slot
        {
            public object Arg;
            public int Version;
            public bool Pending;
            public DateTime Last = DateTime.MinValue;
        }

        private static readonly ConcurrentDictionary<Delegate, Slot> Slots = new ConcurrentDictionary<Delegate, Slot>();

        public static void ExecuteLatest<T>(Action<T> callback, T arg, int delay)
        {
            var slot = Slots.GetOrAdd(callback, _ => new Slot());
            int version;
            lock (slot)
            {
                slot.Arg = arg;
                version = ++slot.Version;
            }
            Task.Delay(delay).ContinueWith(_ =>
            {
                object latest;
                lock (slot)
                {
                    if (slot.Version != version)
                    {
                        return;
                    }
                    latest = slot.Arg;
                }
                callback((T)latest);
            });
        }

        /// <summary>With no interval the callback runs at once, a call during a pending run folding into it.</summary>
        public static void ExecuteCurrent(Action callback, int refreshInterval = 0, bool runAtOnce = true)
            => Throttle(callback, _ => callback(), null, refreshInterval, runAtOnce);

        /// <summary>With runAtOnce false the first call of a quiet period also waits for the interval.</summary>
        public static void ExecuteCurrent<T>(Action<T> callback, T arg, int refreshInterval, bool runAtOnce = true)
            => Throttle(callback, a => callback((T)a), arg, refreshInterval, runAtOnce);

        private static void Throttle(Delegate key, Action<object> run, object arg, int interval, bool runAtOnce)
        {
            var slot = Slots.GetOrAdd(key, _ => new Slot());
            TimeSpan wait;
            lock (slot)
            {
                slot.Arg = arg;
                if (slot.Pending)
                {
                    return;
                }
                var now = DateTime.UtcNow;
                var due = slot.Last.AddMilliseconds(interval);
                if (runAtOnce && now >= due)
                {
                    slot.Last = now;
                    wait = TimeSpan.Zero;
                }
                else
                {
                    slot.Pending = true;
                    wait = now >= due ? TimeSpan.FromMilliseconds(interval) : due - now;
                }
            }
            if (wait == TimeSpan.Zero)
            {
                run(arg);
                return;
            }
            Task.Delay(wait).ContinueWith(_ =>
            {
                object latest;
                lock (slot)
                {
                    slot.Pending = false;
                    slot.Last = DateTime.UtcNow;
                    latest = slot.Arg;
                }
                run(latest);
            });
        }
    }
}
