using System;
using System.Threading;
using Xamarin.Forms;

namespace MiniPOS.BackgroundProcess
{
    /// <summary>
    /// Calls the callback every interval on the main thread until Stop. Start while running
    /// starts the count again, so only one timer runs at a time.
    /// </summary>
    public class MiniPOSTimer
    {
        private readonly TimeSpan _interval;
        private readonly Action _callback;
        private CancellationTokenSource _cancellation;

        public MiniPOSTimer(TimeSpan interval, Action callback)
        {
            _interval = interval;
            _callback = callback;
        }

        public void Start()
        {
            Stop();
            var cancellation = new CancellationTokenSource();
            _cancellation = cancellation;
            Device.StartTimer(_interval, () =>
            {
                if (cancellation.IsCancellationRequested)
                    return false;
                _callback.Invoke();
                return !cancellation.IsCancellationRequested;
            });
        }

        public void Stop()
        {
            Interlocked.Exchange(ref _cancellation, null)?.Cancel();
        }
    }
}
