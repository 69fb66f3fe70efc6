/*
 * Runs a producer-consumer queue on one dedicated thread. Callers Enqueue items, and while the
 * queue is started and no shutdown is under way, the thread drains the send queue into the
 * subclass's Invoke once every ThreadWaitDelay milliseconds. Items are taken only while IsEnabled
 * is true, and it starts false, so nothing is consumed until a caller enables the queue. A failed
 * Invoke, or an item met while disabled, goes to a retry queue that each pass works through until
 * the item succeeds or reaches MaxRetries. Stop only clears a flag that the thread reads between
 * passes.
 */
using System.Collections.Concurrent;

namespace Selmelio.Core
{
    public abstract class Queue<T>
    {
        public Queue(bool isBackground, ThreadPriority threadPriority, string label)
        {
            this.Name = label;
            this.IsBackground = isBackground;
            this.ThreadPriority = threadPriority;

            // Registering here makes a shutdown disable the queue, so the worker stops dequeuing
            // even in the middle of a pass; the worker loop itself ends on the shutdown flag.
            ShutdownManager.OnShutdown.Add(OnShutdown);
        }

        public Queue(bool isBackground, string label) : this(isBackground, ThreadPriority.Normal, label) { }

        bool _IsEnabled;
        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                // The hooks run on every assignment, even when the value doesn't change.
                _IsEnabled = value;
                if (value)
                    OnEnabled();
                else
                    OnDisabled();
            }
        }

        /// <summary>
        /// This is the number of milliseconds the worker sleeps after each pass. A Stop is only
        /// noticed after this sleep, so the delay also bounds how long a following Start blocks in
        /// Join.
        /// </summary>
        public int ThreadWaitDelay { get; set; } = 2500;

        bool IsStarted;
        ConcurrentQueue<T> SendQueue { get; } = new();

        public bool IsRetryEnabled { get; set; } = true;
        public int MaxRetries { get; set; } = 3;

        int TotalRetries;
        int TotalFailedRetries;
        ConcurrentQueue<RetryObject> RetryQueue { get; } = new();

        public void StartOnce()
        {
            if (!this.IsStarted)
                this.Start();
        }


        object StartLocker = new object();
        public void Start()
        {
            Log("[Start]");
            if (this.IsStarted)
            {
                Log("[Start] Already Started");
                return;
            }

            lock (StartLocker)
            {
                // This second check inside the lock stops two callers that both passed the first
                // check from each creating a thread.
                if(this.IsStarted)
                {
                    Log("[Start] Already Started [L}");
                    return;
                }

                if(this.Thread != null)
                {
                    Log("[Start] Using exsiting thread [L}");

                    try
                    {
                        // A thread left over from an earlier run exits once it wakes and sees
                        // IsStarted false, so a restart waits here for at most about one
                        // ThreadWaitDelay before the new thread is made.
                        this.Thread.Join();
                        while (Thread.IsAlive)
                        {
                            Log($"[{Name}] Waiting for existing queue thread to finish...");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("[Start] Error starting: " + ex.Message);
                    }
                }
                // The flag is set before the thread is created so that ThreadTask's loop condition
                // already holds when the thread first runs.
                IsStarted = true;
                this.Thread = ThreadGetter();

            }
        }

        public void Stop()
        {
            Log("[Stop]");
            if (!this.IsStarted)
                return;

            Log($"[{Name}] Stopping Queue...");
            this.IsStarted = false;
        }

        public void Enqueue(T item)
        {
            this.SendQueue.Enqueue(item);
        }

        void Process(T item)
        {
            // This branch is reached if the queue is disabled between the drain loop's check and
            // this call. The item is parked for retry rather than dropped, unless retries are
            // turned off.
            if (!this.IsEnabled)
            {
                if (this.IsRetryEnabled)
                    Retry(item);
                return;
            }
            if (!this.Invoke(item) && IsRetryEnabled)
                Retry(item);
        }

        void OnRetryFailed(RetryObject retry)
        {
            retry.Tries++;

            // Tries starts at 1, so with MaxRetries 3 a failing item is invoked once from the send
            // queue and then twice from the retry queue. When the second retry fails, Tries
            // becomes 3, which is not below 3, so the item is discarded.
            if (retry.Tries < MaxRetries)
            {
                this.RetryQueue.Enqueue(retry);
                return;
            }

            int total = Interlocked.Increment(ref TotalFailedRetries);
            Log($"[OnRetryFailed] Retry Discard #{total}. Item has been discarded. TotalDiscards={total}, TotalRetries={TotalRetries}");
        }

        void Retry(RetryObject retry)
        {
            if (!IsEnabled)
            {
                OnRetryFailed(retry);
                return;
            }

            if (!this.Invoke(retry.Item))
                OnRetryFailed(retry);
        }

        void Retry(T item)
        {
            this.RetryQueue.Enqueue(new RetryObject(item));
            Interlocked.Increment(ref TotalRetries);
        }

        private void ProcessRetryQueue()
        {
            if (RetryQueue.Count == 0)
                return;

            Log($"[ProcessRetryQueue] Attempting to process {RetryQueue.Count} retries...");

            // A failed retry is put back at the end of the queue, so within one pass the same item
            // can come round again until it succeeds or is discarded.
            while (IsEnabled && RetryQueue.TryDequeue(out RetryObject retry))
            {
                Retry(retry);
            }
        }

        Thread ThreadGetter()
        {
            Log("Creating Thread...");

            Thread thr = new(ThreadTask);
            thr.IsBackground = true;
            thr.Priority = ThreadPriority;
            thr.Start();

            return thr;
        }

        void ThreadTask()
        {
            Log("[ThreadTask] Starting ...");

            while (IsStarted && !IsShuttingDown)
            {
                if (!SendQueue.IsEmpty)
                {
                    if (IsEnabled)
                    {
                        // IsEnabled is checked again for each item, so disabling the queue stops
                        // the drain partway and leaves the remaining items queued.
                        while (IsEnabled && SendQueue.TryDequeue(out T stat))
                        {
                            Process(stat);
                        }
                    }
                }
                // Retries run on every pass, even when the send queue was empty.
                ProcessRetryQueue();

                Thread.Sleep(ThreadWaitDelay);
            }

            Log("[ThreadTask] Stopped");
        }

        public virtual void OnEnabled()
        {
            Log("OnEnabled");
        }

        public virtual void OnDisabled()
        {
            Log("OnDisabled");
        }

        /// <summary>
        /// Invoked for each item read from queue
        /// </summary>
        public abstract bool Invoke(T invocation);

        public virtual void Log(string text)
        {
            Console.WriteLine($"[{Name}] {text}");
        }

        public class RetryObject
        {
            public T Item { get; }
            public RetryObject(T item)
            {
                this.Item = item;
                this.Tries = 1;
            }

            public int Tries { get; set; }
        }

        bool IsShuttingDown => ShutdownManager.IsShuttingDown;
        bool IsBackground { get; }
        string Name { get; }
        ThreadPriority ThreadPriority { get; }

        void OnShutdown()
        {
            Log("Shutting down...");
            this.IsEnabled = false;
        }

        Thread Thread;
    }
}
