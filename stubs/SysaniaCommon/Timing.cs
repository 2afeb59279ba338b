// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace SysaniaCommon.Timing
{
    /// <summary>
    /// A queue whose items are handled strictly one at a time, in order. Each triggerOneHandler()
    /// hands one queued item (if any) to TaskHandler on a worker thread; triggers made meanwhile,
    /// including from inside the handler, run after it returns. The handler's second argument
    /// (delayMs, count) schedules count more triggers after delayMs.
    /// </summary>
    public class TimingSerializeTask<T>
    {
        private readonly object sync = new object();
        private int pending;
        private bool running;

        public event Action<T, Action<int, int>> TaskHandler;

        /// <summary>The owner's task for the item in progress (set and cleared by the owner).</summary>
        public Task<bool> task { get; set; }

        public ConcurrentQueue<T> TaskQueue { get; } = new ConcurrentQueue<T>();

        /// <summary>True from a trigger until the worker has handled every trigger.</summary>
        public bool isProcessing
        {
            get { lock (sync) return running; }
        }

        public void triggerOneHandler()
        {
            lock (sync)
            {
                pending++;
                if (running) return;
                running = true;
            }
            new System.Threading.Thread(Work) { IsBackground = true, Name = "TimingSerializeTask" }.Start();
        }

        private void Work()
        {
            while (true)
            {
                lock (sync)
                {
                    if (pending == 0) { running = false; return; }
                    pending--;
                }
                if (!TaskQueue.TryDequeue(out T item)) continue;
                try { TaskHandler?.Invoke(item, ContinueLater); }
                catch (Exception ex) { Logger.Exception("TimingSerializeTask handler failed", ex); }
            }
        }

        private void ContinueLater(int delayMs, int count)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                System.Threading.Thread.Sleep(Math.Max(0, delayMs));
                for (int i = 0; i < Math.Max(1, count); i++) triggerOneHandler();
            });
        }
    }
}
