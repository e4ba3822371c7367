using System;

namespace teldeRa
{
    /// <summary>
    /// Dispose pattern for the panes: subclasses override Dispose(bool), check and set bDisposed,
    /// and dispose their parts with SafeDispose, which swallows failures so one part cannot stop
    /// the others.
    /// </summary>
    public abstract class BaseDisposable : IDisposable
    {
        protected bool bDisposed = false;

        ~BaseDisposable()
        {
            try
            {
                Dispose(false);
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            bDisposed = true;
        }

        protected void SafeDispose(IDisposable obj)
        {
            try
            {
                obj?.Dispose();
            }
            catch
            {
            }
        }
    }
}
