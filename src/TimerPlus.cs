/*
 * Wraps a System.Timers.Timer so callers can ask how long remains until the next tick. Starting or
 * enabling the timer records the start time, and the inner timer's Elapsed is passed on through
 * this class's own event.
 */
using System;
using System.Timers;

namespace teldeRa
{
    public class TimerPlus : IDisposable
    {
        private bool bDisposed;
        private readonly Timer m_oTimer = new Timer();
        private DateTime startTime = DateTime.MinValue;

        public TimerPlus()
        {
            m_oTimer.Elapsed += OnElapsed;
        }

        public event ElapsedEventHandler Elapsed;

        public virtual bool Enabled
        {
            get => m_oTimer.Enabled;
            set
            {
                if (value)
                {
                    // Only enabling records a start time; disabling leaves the last start time
                    // unchanged.
                    startTime = DateTime.Now;
                }

                m_oTimer.Enabled = value;
            }
        }

        public virtual double Interval
        {
            get => m_oTimer.Interval;
            set => m_oTimer.Interval = value;
        }

        public virtual void Start()
        {
            startTime = DateTime.Now;
            m_oTimer.Start();
        }

        /// <summary>
        /// The due time is the start time plus Interval, minus now. For example, a start at
        /// 10:00:00.000 with Interval 1500 ms, read at 10:00:01.000, gives 500 ms.
        /// </summary>
        public virtual TimeSpan RemainingTime => new TimeSpan(startTime.AddMilliseconds(m_oTimer.Interval).Ticks - DateTime.Now.Ticks);

        private void OnElapsed(object sender, EventArgs e) => Elapsed?.Invoke(sender, e);

        public delegate void ElapsedEventHandler(object source, EventArgs e);

        #region Member : IDisposable

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // bDisposed makes repeated Dispose calls dispose the inner timer only once.
            if (disposing && !bDisposed)
            {
                m_oTimer.Dispose();

                bDisposed = true;
            }
        }

        #endregion Member : IDisposable
    }
}
