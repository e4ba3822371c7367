/*
 * Tests the retry-interval schedule, the linked-folder job queue and the filing thread serializer.
 * The constructor saves ConfigFileReader.RetryIntervals and Dispose restores it. Every job added
 * through AddJob is recorded in m_jobs, so Dispose removes it from the static LinkedFoldersList
 * even when an assertion fails partway through a test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using teldeRa;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>Rules behind the retry schedule, the folder-link job queue and the filing queue.</summary>
    public class RulesTests : IDisposable
    {
        private readonly string m_retryIntervals;
        private readonly List<LinkedFolderJobInfo> m_jobs = new List<LinkedFolderJobInfo>();

        public RulesTests()
        {
            TestEnvironment.Ensure();
            m_retryIntervals = ConfigFileReader.RetryIntervals;
        }

        public void Dispose()
        {
            ConfigFileReader.RetryIntervals = m_retryIntervals;
            foreach (var job in m_jobs)
                LinkedFoldersList.RemoveItem(job);
        }

        /// <summary>
        /// Sets the configured intervals and reads the wait in minutes for retries 0 to count-1, so
        /// each schedule is checked against one configuration string.
        /// </summary>
        private static int[] Schedule(string config, int count)
        {
            ConfigFileReader.RetryIntervals = config;
            var minutes = new int[count];
            for (int i = 0; i < count; i++)
                minutes[i] = RetryIntervals.GetIntervalInMinutesPerRetry(i);
            return minutes;
        }

        [Fact]
        public void RetryScheduleAccumulatesIntervalsThenRepeatsTheLastOne()
        {
            // Trace: 30m, 2h and 1d are 30, 120 and 1440 minutes. The running totals are 0, 30,
            // 150 and 1590, and the last step of 1440 then repeats to give 3030 and 4470.
            Assert.Equal(new[] { 0, 30, 150, 1590, 3030, 4470 }, Schedule("30m,2h,1d", 6));
        }

        /// <summary>
        /// The two valid entries are 15 and 10080 minutes, giving 0, 15, 10095 and 20175. The daily
        /// fallback adds 1440 per retry.
        /// </summary>
        [Fact]
        public void RetryScheduleSkipsBadEntriesAndUpperCaseUnits()
        {
            // Valid: 15m and 1w; "x", "2H", "1.5h" and "45" are skipped, so 1w stays the repeat step.
            Assert.Equal(new[] { 0, 15, 10095, 20175 }, Schedule("15m, x, 1w, 2H, 1.5h, 45", 4));
            // Nothing valid: run once at once, then daily.
            Assert.Equal(new[] { 0, 1440, 2880 }, Schedule("5M,H", 3));
        }

        private LinkedFolderJobInfo AddJob(string id, string folderId)
        {
            // Recorded in m_jobs before it is queued, so Dispose's RemoveItem covers every job
            // this test put into the shared list.
            var job = new LinkedFolderJobInfo { JobID = id, MAPIFolderID = folderId };
            m_jobs.Add(job);
            LinkedFoldersList.Add(job);
            return job;
        }

        [Fact]
        public void LinkedFolderQueuePrefersDueJobsThenShortIntervalsAndReportsSoonestWait()
        {
            var a = AddJob("A", "FA");
            var b = AddJob("B", "FB");
            // A new job starts with an interval of 3, the same value passed to GetNextItem as the
            // minimum interval.
            Assert.Equal(3, a.Interval);

            LinkedFolderJobInfo next;
            Assert.True(LinkedFoldersList.GetNextItem(3, out next));
            Assert.Same(b, next);                       // none due: last job within the minimum interval
            b.Interval = 6;
            LinkedFoldersList.GetNextItem(3, out next);
            Assert.Same(a, next);                       // a short interval beats a longer one
            a.Interval = 12;
            LinkedFoldersList.GetNextItem(3, out next);
            Assert.Same(b, next);                       // only longer ones left: the last of them

            DateTime now = DateTime.Now;
            a.StartTime = now.AddSeconds(-4.5);         // 12 s interval, 8 s left
            b.StartTime = now;                          // 6 s left
            // The soonest wait wins: b's 6 seconds against a's remaining 12 minus 4.5.
            Assert.Equal(6, LinkedFoldersList.GetTimerInterval());
            a.StartTime = now.AddSeconds(-20);          // due
            LinkedFoldersList.GetNextItem(3, out next);
            Assert.Same(a, next);
            // Once a job is due, the reported wait is 0.
            Assert.Equal(0, LinkedFoldersList.GetTimerInterval());

            LinkedFoldersList.RemoveItem(a);
            LinkedFoldersList.RemoveItem(b);
            // An empty queue reports -1 and GetNextItem returns false.
            Assert.Equal(-1, LinkedFoldersList.GetTimerInterval());
            Assert.False(LinkedFoldersList.GetNextItem(3, out next));
        }

        [Fact]
        public void LinkedFolderJobsMatchIgnoringCaseAndGiveUpAfterFourteenRetries()
        {
            // Job IDs and folder IDs are both compared ignoring case.
            var job = AddJob("Job-7", "00AbCd");
            job.RetryCount = 13;
            // 13 retries is still under the limit and 14 reaches it; an ID that matches no queued
            // job is never reported as exceeded.
            Assert.False(LinkedFoldersList.IsRetryExceeded(new LinkedFolderJobInfo { JobID = "JOB-7" }));
            job.RetryCount = 14;
            Assert.True(LinkedFoldersList.IsRetryExceeded(new LinkedFolderJobInfo { JobID = "JOB-7" }));
            Assert.False(LinkedFoldersList.IsRetryExceeded(new LinkedFolderJobInfo { JobID = "Job-8" }));

            // A job with no status query is never reported finished, so its folder stays busy.
            Assert.True(LinkedFoldersList.IsOutlookFolderInProcess("00ABCD"));
            Assert.True(LinkedFoldersList.IsOutlookFolderInProcess("00abcd"));
            Assert.False(LinkedFoldersList.IsOutlookFolderInProcess("00ABCE"));
        }

        [Fact]
        public void FilingQueueRunsThreadsOneAtATimeInTheOrderAdded()
        {
            var order = new List<int>();
            // running counts the jobs inside their bodies at the same moment, and maxRunning keeps
            // its peak, so any overlap between jobs shows as a value above 1.
            int running = 0, maxRunning = 0;
            var firstStarted = new ManualResetEventSlim();
            var releaseFirst = new ManualResetEventSlim();
            var done = new CountdownEvent(3);

            // Job 1 blocks until released, which gives jobs 2 and 3 the chance to start if the
            // serializer let them. The bounded waits keep a failing run from hanging.
            IWThread Job(int n) => ThreadWrapper.Create(() =>
            {
                int now = Interlocked.Increment(ref running);
                lock (order) { maxRunning = Math.Max(maxRunning, now); }
                if (n == 1)
                {
                    firstStarted.Set();
                    releaseFirst.Wait(5000);
                }
                // The short sleep widens the window in which overlapping jobs would be caught.
                Thread.Sleep(30);
                lock (order) { order.Add(n); }
                Interlocked.Decrement(ref running);
                done.Signal();
            });

            FilingThreadSerializer.Add(Job(1));
            FilingThreadSerializer.Add(Job(2));
            FilingThreadSerializer.Add(Job(3));

            Assert.True(firstStarted.Wait(5000));
            // The 300 ms pause is the time allowed for a wrongly started second job to show up in
            // running.
            Thread.Sleep(300);
            Assert.Equal(1, Volatile.Read(ref running));   // the others wait behind the first
            releaseFirst.Set();

            Assert.True(done.Wait(10000));
            // Completion order equals the order added, and the peak shows that no two jobs ever
            // ran together.
            Assert.Equal(new[] { 1, 2, 3 }, order);
            Assert.Equal(1, maxRunning);
        }
    }
}
