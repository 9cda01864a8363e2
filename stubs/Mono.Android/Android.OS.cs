// Stands in for Android.OS of Mono.Android: Bundle, Build, AsyncTask and the main thread's Looper with its message queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public interface IParcelable { }

    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This is fixed at Tiramisu here, so every version check in the app takes its Android
            /// 13 branch, whatever device it stands for.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.Tiramisu;
        }
    }

    public abstract class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
    {
        Task<TResult> work;

        /// <summary>RunInBackground on a worker thread; OnPostExecute then on the main thread.</summary>
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            // Tasks run in parallel on the thread pool here, while Android runs them one after
            // another by default. A second Execute of one task throws IllegalStateException on
            // Android, but not in this stub.
            work = Task.Run(() => RunInBackground(@params));
            work.ContinueWith(t => Looper.MainLooper.Post(() => OnPostExecute(t.Result)), TaskContinuationOptions.OnlyOnRanToCompletion);
            return this;
        }

        public TResult GetResult() => work.Result;

        protected abstract TResult RunInBackground(params TParams[] @params);

        protected virtual void OnPostExecute(TResult result) { }
    }

    /// <summary>The main thread's message loop: posted and delayed messages run one at a time on the thread that loops.</summary>
    public sealed class Looper
    {
        readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long seq, lastBusy;
        bool running, quitting;
        internal Thread Thread;

        public static Looper MainLooper { get; private set; }

        public static void PrepareMainLooper()
        {
            MainLooper = new Looper { Thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        public static void Loop()
        {
            var looper = MainLooper;
            while (true)
            {
                Action next = null;
                lock (looper.queue)
                {
                    while (next == null)
                    {
                        if (looper.quitting) return;
                        long now = looper.clock.ElapsedMilliseconds, wait = Timeout.Infinite;
                        if (looper.queue.Count > 0)
                        {
                            var first = looper.queue[0];
                            if (first.due <= now)
                            {
                                looper.queue.RemoveAt(0);
                                next = first.action;
                                looper.running = true;
                            }
                            else wait = first.due - now;
                        }
                        if (next == null) Monitor.Wait(looper.queue, (int)Math.Min(wait, int.MaxValue));
                    }
                }
                try { next(); }
                finally
                {
                    lock (looper.queue) { looper.running = false; looper.lastBusy = looper.clock.ElapsedMilliseconds; }
                }
            }
        }

        public void Quit()
        {
            lock (queue) { quitting = true; Monitor.PulseAll(queue); }
        }

        internal bool IsCurrentThread => Thread == Thread.CurrentThread;

        internal void Post(Action action, long delayMillis = 0)
        {
            lock (queue)
            {
                var item = (clock.ElapsedMilliseconds + delayMillis, seq++, action);
                int i = queue.FindIndex(q => q.due > item.Item1);
                queue.Insert(i < 0 ? queue.Count : i, item);
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>How long no message has run nor been due (0 while one runs or waits to run).</summary>
        internal TimeSpan QuietFor
        {
            get
            {
                lock (queue)
                {
                    long now = clock.ElapsedMilliseconds;
                    if (running || (queue.Count > 0 && queue[0].due <= now)) return TimeSpan.Zero;
                    return TimeSpan.FromMilliseconds(now - lastBusy);
                }
            }
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;

        public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

        public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
