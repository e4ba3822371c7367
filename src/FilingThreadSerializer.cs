using daldaTia.IWInterfaces;
using System;
using System.Collections.Generic;

namespace teldeRa
{
    /// <summary>
    /// Runs queued filing threads one at a time on a single background task, in the order they were
    /// added.
    /// </summary>
    public static class FilingThreadSerializer
    {
        private static readonly LockedThreadQueue threadQueue;
        private static bool stopRequested;

        // task to process the queue.
        private static System.Threading.Tasks.Task filingProcessor;
        private static readonly object lockObject;

        // This makes sure the thread queue is cleaned up when the app shuts down.
        static FilingThreadSerializer()
        {
            threadQueue = new LockedThreadQueue ();
            stopRequested = false;
            lockObject = new object();
            ShutdownHandler.BeforeUnload += OnShutdown;
        }

        /// <summary>
        /// Add a thread to the filing queue. Doing this starts up a filingProcessor task if none are currently running.
        /// </summary>
        /// <param name="filingThread"></param>
        public static void Add(IWThread filingThread)
        {
            // The item is queued before the processor check. A task that is already looping will
            // pick it up.
            threadQueue.Add(filingThread);

            lock (lockObject)
            {
                // filingProcessor is never reset to null. Once the loop ends after Stop, later
                // adds never start a new task.
                if (filingProcessor == null)
                {
                    // Nothing processing the queue. Kick it off.
                    filingProcessor = new System.Threading.Tasks.Task(ProcessFilingRequestsLoop);
                    filingProcessor.Start();
                }
            }
        }

        private static void OnShutdown()
        {
            // Request that the queue processor does not restart.
            Stop();

            // It may have completed already since it ends when the queue is empty.
            try
            {
                // Waits up to 5 seconds for the current job during shutdown. Any exception from
                // waiting or disposing is swallowed.
                filingProcessor?.Wait(5000);
                filingProcessor?.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Request that the processor task end.
        /// </summary>
        public static void Stop()
        {
            // Only checked between jobs, so a running job is never interrupted.
            stopRequested = true;
        }

        // Continuously process the filing requests until they are exhausted.
        // We use a separate thread to ensure that the remainder of outlook is not kept waiting on.
        // Continue until there are no pending filing requests or until the thread is killed.
        private static void ProcessFilingRequestsLoop()
        {
            while (!stopRequested)
            {
                if(threadQueue.Count > 0)
                {
                    // The item stays at index 0 until its thread has joined. Count therefore
                    // includes the running job, and later adds append behind it.
                    IWThread threadToStart = threadQueue.Item(0);
                    if (threadToStart != null)
                    {
                        threadToStart.Start();
                        threadToStart.Join();
                        // A null entry is never removed, so the loop keeps spinning on it and the
                        // idle delay never runs.
                        threadQueue.RemoveAt(0);
                    }
                }

                // Fire off a task that delays to give other background processes a chance.
                // We must wait with "Task.Wait()" instead of "await Task.Delay" since ProcessFilingRequestsLoop() is not async and it is the
                // task itself that is doing the waiting.
                if (threadQueue.Count == 0)
                {
                    // The one-second idle poll runs only while the queue is empty.
                    var delayTask = System.Threading.Tasks.Task.Delay(1000);
                    try
                    {
                        delayTask.Wait();
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Implements a thread-safe queue of upload jobs. Any add or remove operation locks the queue until it is complete.
    /// </summary>
    public class LockedThreadQueue
    {
        private readonly List<IWThread> threadQueue = new List<IWThread>();
        private readonly object lockObject = new object();


        /// <summary>
        /// Add a new thread to the processor queue.
        /// </summary>
        /// <param name="newItem"></param>
        public void Add(IWThread newItem)
        {
            lock (lockObject)
            {
                threadQueue.Add(newItem);
            }
        }

        /// <summary>
        /// Get the number of items in the queue.
        /// </summary>
        public int Count
        {
            get
            {
                lock(lockObject)
                {
                    return threadQueue.Count;
                }
            }
        }

        public void RemoveAt(int index)
        {
            lock (lockObject)
            {
                threadQueue.RemoveAt(index);
            }
        }

        public IWThread Item(int index)
        {
            lock (lockObject)
            {
                return threadQueue[index];
            }
        }
    }
}
