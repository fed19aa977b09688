/*
 * Device stand-in for the phone/platform project: the phone's one UI thread. It runs posted work
 * and due timers in order, with its own SynchronizationContext, so that async code resumes on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Device
{
    public class UiThread
    {
        public static readonly UiThread Instance = new UiThread();

        private readonly object _lock = new object();
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly List<(DateTime Due, Action Action)> _timers = new List<(DateTime, Action)>();
        private readonly Thread _thread;
        private bool _busy;

        /// <summary>
        /// Number of work items run so far; the device compares it to see whether the screen settled.
        /// </summary>
        public long Executed { get; private set; }

        private UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_lock);
            }
        }

        public void PostDelayed(TimeSpan delay, Action action)
        {
            lock (_lock)
            {
                _timers.Add((DateTime.UtcNow + delay, action));
                Monitor.PulseAll(_lock);
            }
        }

        public void Run(Func<Task> code)
        {
            Run<object>(async () => { await code(); return null; });
        }

        public T Run<T>(Func<Task<T>> code)
        {
            var start = new Task<Task<T>>(code);
            Post(() => start.RunSynchronously());
            return start.Unwrap().GetAwaiter().GetResult();
        }

        public void WaitIdle()
        {
            lock (_lock)
            {
                while (_busy || _queue.Count > 0 || _timers.Any(t => t.Due <= DateTime.UtcNow.AddMilliseconds(50)))
                    Monitor.Wait(_lock, 10);
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (true)
                    {
                        foreach (var timer in _timers.Where(t => t.Due <= DateTime.UtcNow).OrderBy(t => t.Due).ToList())
                        {
                            _timers.Remove(timer);
                            _queue.Enqueue(timer.Action);
                        }
                        if (_queue.Count > 0)
                            break;
                        _busy = false;
                        Monitor.PulseAll(_lock);
                        Monitor.Wait(_lock, _timers.Count == 0 ? Timeout.Infinite
                            : Math.Max(1, (int)(_timers.Min(t => t.Due) - DateTime.UtcNow).TotalMilliseconds + 1));
                    }
                    next = _queue.Dequeue();
                    _busy = true;
                }
                // An exception from a work item is written to standard error and the loop goes on
                // with the next item, unlike a phone's UI thread, where an unhandled exception
                // ends the app.
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[fout] " + ex);
                }
                Executed++;
            }
        }

        private class UiSynchronizationContext : SynchronizationContext
        {
            private readonly UiThread _ui;

            public UiSynchronizationContext(UiThread ui)
            {
                _ui = ui;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _ui.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_ui.IsCurrent)
                    d(state);
                else
                    _ui.Run(() => { d(state); return Task.CompletedTask; });
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
