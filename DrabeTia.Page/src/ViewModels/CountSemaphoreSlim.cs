using System.Threading;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 一次只放行一个调用者的信号量，并记下还有多少调用者在等待，
    /// 持有者据此可放弃已过时的工作。
    /// </summary>
    public class CountSemaphoreSlim
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private int _waitCount;

        /// <summary>
        /// 正在等待进入的调用者数
        /// </summary>
        public int WaitCount => Volatile.Read(ref _waitCount);

        public async Task WaitAsync()
        {
            Interlocked.Increment(ref _waitCount);
            try
            {
                await _semaphore.WaitAsync();
            }
            finally
            {
                Interlocked.Decrement(ref _waitCount);
            }
        }

        public void Release()
        {
            _semaphore.Release();
        }
    }
}
