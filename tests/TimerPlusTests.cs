using System;
using System.Threading;
using teldeRa;
using Xunit;

namespace teldeRa.Tests
{
    public class TimerPlusTests
    {
        [Fact]
        public void RemainingTimeCountsFromStartAndElapsedFires()
        {
            using (var timer = new TimerPlus { Interval = 200 })
            {
                var fired = new ManualResetEventSlim();
                timer.Elapsed += (s, e) => fired.Set();
                timer.Start();
                TimeSpan left = timer.RemainingTime;
                Assert.InRange(left.TotalMilliseconds, 0, 200);
                Assert.True(fired.Wait(5000));
            }
        }
    }
}
