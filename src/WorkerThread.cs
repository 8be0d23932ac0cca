using System;
using System.Threading;

namespace TeltaTia
{
    public delegate void WorkerThreadEventHandler(WorkerThread workerThread);

    /// <summary>
    /// Runs a callback on a background thread, or on a timer. An exception in the callback is
    /// logged and does not end the program.
    /// </summary>
    public class WorkerThread
    {
        private readonly object _runLock = new object();
        private Timer _timer;
        private WaitCallback _callback;
        private object _state;
        private int _interval;
        private int _suspendCount;

        public WorkerThread(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public event WorkerThreadEventHandler OnStarted;
        public event WorkerThreadEventHandler OnCompleted;

        public static WorkerThread Start(WaitCallback callback, object state, string name, WorkerThreadEventHandler onCompleted, bool isBackground)
        {
            var workerThread = new WorkerThread(name);
            if (onCompleted != null)
                workerThread.OnCompleted += onCompleted;
            workerThread.StartThread(callback, state, isBackground);
            return workerThread;
        }

        public void StartThread(WaitCallback callback, object state, bool isBackground = true)
        {
            new Thread(() => Run(callback, state)) { Name = Name, IsBackground = isBackground }.Start();
        }

        private void Run(WaitCallback callback, object state)
        {
            try
            {
                if (OnStarted != null)
                    OnStarted(this);
                callback(state);
            }
            catch (Exception ex)
            {
                FileTraceListener.WriteLineException(string.Format("{0}: {1}", Name, ex));
            }
            finally
            {
                if (OnCompleted != null)
                    OnCompleted(this);
            }
        }

        #region Timer
        /// <summary>
        /// Runs the callback now and then every interval (milliseconds) after each run ends.
        /// </summary>
        public void StartTimer(WaitCallback callback, object state, int interval)
        {
            _callback = callback;
            _state = state;
            _interval = interval;
            _timer = new Timer(x => ExecuteTimer(), null, 0, Timeout.Infinite);
        }

        private void ExecuteTimer()
        {
            if (_suspendCount > 0)
                return;
            ExecuteOnce();
            if (_suspendCount == 0)
                _timer.Change(_interval, Timeout.Infinite);
        }

        /// <summary>
        /// Runs the callback on the calling thread, after any run in progress.
        /// </summary>
        public void ExecuteOnce()
        {
            lock (_runLock)
            {
                Run(_callback, _state);
            }
        }

        /// <summary>
        /// Stops the timer until as many ResumeTimer calls have been made.
        /// </summary>
        public void SuspendTimer()
        {
            Interlocked.Increment(ref _suspendCount);
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void ResumeTimer()
        {
            if (Interlocked.Decrement(ref _suspendCount) <= 0)
            {
                _suspendCount = 0;
                _timer.Change(_interval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs the callback at once on the timer's thread, unless the timer is suspended; the
        /// timer then goes on every interval.
        /// </summary>
        public void RestartTimer()
        {
            if (_suspendCount == 0)
                _timer.Change(0, Timeout.Infinite);
        }
        #endregion
    }
}
