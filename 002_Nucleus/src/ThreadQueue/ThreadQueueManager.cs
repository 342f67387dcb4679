using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Nucleus.ThreadQueue
{
    /// <summary>
    /// Runs queued ParameterizedThreadStart jobs on new threads. It holds every job until the
    /// start-up delay has passed, then runs no more than MaxWorkersParallels at once. All state
    /// changes happen in Update, so AddWorker and Update are expected to run on the same thread.
    /// </summary>
    public class ThreadQueueManager : BaseControl, IThreadQueueManager
    {
        /// <summary>
        /// Max threads that can exist in parallel
        /// </summary>
        public int MaxWorkersParallels { get; set; }
        /// <summary>
        /// Worker queue
        /// </summary>
        List<ThreadElement> workerQueue = new List<ThreadElement>();
        /// <summary>
        /// The threads that want to start(but were not yet)
        /// </summary>
        List<ThreadElement> threadStarts = new List<ThreadElement>();
        /// <summary>
        /// Current running threads
        /// </summary>
        List<Thread> workers = new List<Thread>();

        /// <summary>
        /// New instance
        /// </summary>
        public ThreadQueueManager()
        {
            // With a default of 1, jobs run one after another unless the caller raises the limit.
            this.MaxWorkersParallels = 1;
        }
        /// <summary>
        /// Returns if is working
        /// </summary>
        public bool IsWorking { get { return (workerQueue.Count > 0 || threadStarts.Count > 0 || workers.Count > 0); } }
        /// <summary>
        /// Adds a new worker to the queue
        /// </summary>
        /// <param name="thread"></param>
        /// <param name="parameter"></param>
        public void AddWorker(ParameterizedThreadStart thread, object parameter)
        {
            workerQueue.Add(new ThreadElement(thread, parameter));
        }

        /// <summary>
        /// This counts Update calls, not time.
        /// </summary>
        private int delayTime = 0;
        private int delayTimeTotal = 50;

        public bool DelayConclued { get; set; }
        /// <summary>
        /// Updates
        /// </summary>
        public override void Update()
        {
            #region Delay
            if (DelayConclued == false)
            {
                // The flag becomes true on the 51st Update (delayTime > 50). Setting DelayConclued
                // to true from outside skips the wait.
                if ((delayTime += 1) > delayTimeTotal)
                {
                    DelayConclued = true;
                }
            }
            #endregion

            #region Move worker from queue to starts
            if (workerQueue.Count > 0 && this.DelayConclued)
            {
                // The loop walks backwards and moves every queued job, so jobs land in
                // threadStarts in reverse order of queuing. Remove finds the element by reference.
                for (int i = workerQueue.Count - 1; i >= 0; i--)
                {
                    ThreadElement element = workerQueue.ElementAt(i);
                    threadStarts.Add(element);
                    workerQueue.Remove(element);
                }
            }
            #endregion

            #region Starts
            // Each start removes the first waiting job, so the next one is always at index 0.
            if (workers.Count < MaxWorkersParallels && threadStarts.Count > 0)
            {
                for (int i = 0; i < MaxWorkersParallels; i++)
                {
                    if (threadStarts.Count > 0 && workers.Count < MaxWorkersParallels)
                    {
                        ThreadElement thElement = threadStarts.ElementAt(0);
                        Thread thr = new Thread(thElement.ParameterizedThreadStart);
                        thr.Start(thElement.Parameter);
                        workers.Add(thr);
                        threadStarts.Remove(thElement);
                    }
                }
            }
            #endregion

            #region Update
            if(workers.Count > 0)
            {
                // The loop walks backwards so that removing a dead thread does not skip the next
                // one.
                for (int i = workers.Count - 1; i >= 0; i--)
                {
                    Thread thread = workers[i];
                    if (thread.IsAlive == false)
                    {
                        workers.Remove(thread);
                        thread = null;
                    }
                }
            }
            #endregion
        }

        public void Reset()
        {
            
        }

        /// <summary>
        /// A thread structure
        /// </summary>
        public class ThreadElement
        {
            /// <summary>
            /// New instance
            /// </summary>
            /// <param name="parameterizedThreadStart"></param>
            /// <param name="parameter"></param>
            public ThreadElement(ParameterizedThreadStart parameterizedThreadStart, object parameter)
            {
                ParameterizedThreadStart = parameterizedThreadStart;
                Parameter = parameter;
            }
            /// <summary>
            /// Thread to be started
            /// </summary>
            public ParameterizedThreadStart ParameterizedThreadStart { get; set; }
            /// <summary>
            /// The parameter passed to the thread
            /// </summary>
            public Object Parameter { get; set; }
        }
    }
}
